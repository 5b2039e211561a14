/*
 * Request that can carry one CarInfo, several in MultiCarInfoList, or both; SetCarInfo sets the
 * single one and AddMultiCarInfo adds to the list.
 */
using System.Collections.Generic;

public sealed class MsgSellCarReq : PBMessage<MsgSellCarReq, MsgSellCarReq.Builder>
{
	[PBField(1)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();
	[PBField(2)] public IList<CarInfo> MultiCarInfoList => Get<IList<CarInfo>>();

	public sealed class Builder : PBBuilder<MsgSellCarReq, Builder>
	{
		public Builder SetCarInfo(CarInfo v) => Set(v);
		public Builder AddMultiCarInfo(CarInfo v) => Add(v);
	}
}
