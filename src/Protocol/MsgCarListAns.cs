/*
 * Returns the car list with a version number. CarInfoCount and GetCarInfo(i) read the repeated
 * list, and i is valid from 0 to CarInfoCount-1.
 */
using System.Collections.Generic;

public sealed class MsgCarListAns : PBMessage<MsgCarListAns, MsgCarListAns.Builder>
{
	[PBField(1)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	public CarInfo GetCarInfo(int i) => CarInfoList[i];
	[PBField(2)] public int Version => Get<int>();

	public sealed class Builder : PBBuilder<MsgCarListAns, Builder>
	{
		public Builder AddCarInfo(CarInfo v) => Add(v);
		public Builder AddCarInfo(CarInfo.Builder v) => Add(v.Build());
	}
}
