/*
 * Sends the cars to customize as a repeated CarInfo list, filled through AddCarInfo with either a
 * built car or a builder.
 */
using System.Collections.Generic;

public sealed class MsgCustomizeCarReq : PBMessage<MsgCustomizeCarReq, MsgCustomizeCarReq.Builder>
{
	[PBField(1)] public IList<CarInfo> CarInfoList => Get<IList<CarInfo>>();

	public sealed class Builder : PBBuilder<MsgCustomizeCarReq, Builder>
	{
		public Builder AddCarInfo(CarInfo v) => Add(v);
		public Builder AddCarInfo(CarInfo.Builder v) => Add(v.Build());
	}
}
