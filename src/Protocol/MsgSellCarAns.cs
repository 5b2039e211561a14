/*
 * Answer with an int Result, a CarInfo, user info, a RacePresetSet and a MultiCarInfoList,
 * matching the single and multi car fields of MsgSellCarReq.
 */
using System.Collections.Generic;

public sealed class MsgSellCarAns : PBMessage<MsgSellCarAns, MsgSellCarAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();
	[PBField(3)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(4)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();
	public bool HasRacePresetSet => Has();
	[PBField(5)] public IList<CarInfo> MultiCarInfoList => Get<IList<CarInfo>>();
	public int MultiCarInfoCount => MultiCarInfoList.Count;

	public sealed class Builder : PBBuilder<MsgSellCarAns, Builder>
	{
	}
}
