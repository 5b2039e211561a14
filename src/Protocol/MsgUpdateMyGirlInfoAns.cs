/*
 * Reply listing updated MyGirlInfo entries, a GGraph patch and a list of GirlItemInfo in fields 1
 * to 3. Only the first list has an indexed getter, both lists have counts, and the patch has no
 * Has check.
 */
using System.Collections.Generic;

public sealed class MsgUpdateMyGirlInfoAns : PBMessage<MsgUpdateMyGirlInfoAns, MsgUpdateMyGirlInfoAns.Builder>
{
	[PBField(1)] public IList<MyGirlInfo> UpdateGirlInfoList => Get<IList<MyGirlInfo>>();
	public int UpdateGirlInfoCount => UpdateGirlInfoList.Count;
	public MyGirlInfo GetUpdateGirlInfo(int i) => UpdateGirlInfoList[i];
	[PBField(2)] public GGraph GgraphPatch => Get<GGraph>();
	[PBField(3)] public IList<GirlItemInfo> GirlItemInfoList => Get<IList<GirlItemInfo>>();
	public int GirlItemInfoCount => GirlItemInfoList.Count;

	public sealed class Builder : PBBuilder<MsgUpdateMyGirlInfoAns, Builder>
	{
	}
}
