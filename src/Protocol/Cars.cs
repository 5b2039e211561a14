/*
 * Wraps a single repeated field of CarInfo entries, with count and index helpers on both the
 * message and its Builder.
 */
using System.Collections.Generic;

public sealed class Cars : PBMessage<Cars, Cars.Builder>
{
	[PBField(1)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();
	public int CarInfoCount => CarInfoList.Count;
	public CarInfo GetCarInfo(int i) => CarInfoList[i];

	public sealed class Builder : PBBuilder<Cars, Builder>
	{
		/// <summary>
		/// The Builder's list helpers read through Msg, so their valid indexes are the same 0 to
		/// CarInfoCount minus one as on the built message.
		/// </summary>
		public IList<CarInfo> CarInfoList => Msg.CarInfoList;
		public int CarInfoCount => Msg.CarInfoList.Count;
		public CarInfo GetCarInfo(int i) => Msg.CarInfoList[i];
		/// <summary>
		/// SetCarInfo replaces by index through SetAt, and AddCarInfo goes through Add. Each has a
		/// CarInfo.Builder overload that builds its argument at call time.
		/// </summary>
		public Builder SetCarInfo(int i, CarInfo v) => SetAt(i, v);
		public Builder SetCarInfo(int i, CarInfo.Builder v) => SetAt(i, v.Build());
		public Builder AddCarInfo(CarInfo v) => Add(v);
		public Builder AddCarInfo(CarInfo.Builder v) => Add(v.Build());
	}
}
