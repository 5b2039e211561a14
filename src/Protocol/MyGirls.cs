/*
 * Collection of MyGirlInfo entries in field 1, read by count and by index. The builder can append
 * an entry or replace the one at index i, and each method accepts either a message or a builder,
 * which it builds first.
 */
using System.Collections.Generic;

public sealed class MyGirls : PBMessage<MyGirls, MyGirls.Builder>
{
	[PBField(1)] public IList<MyGirlInfo> MyGirlInfoList => Get<IList<MyGirlInfo>>();
	public int MyGirlInfoCount => MyGirlInfoList.Count;
	public MyGirlInfo GetMyGirlInfo(int i) => MyGirlInfoList[i];

	public sealed class Builder : PBBuilder<MyGirls, Builder>
	{
		public Builder SetMyGirlInfo(int i, MyGirlInfo v) => SetAt(i, v);
		public Builder SetMyGirlInfo(int i, MyGirlInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddMyGirlInfo(MyGirlInfo v) => Add(v);
		public Builder AddMyGirlInfo(MyGirlInfo.Builder v) => Add(v.Build());
	}
}
