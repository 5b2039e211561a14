/// <summary>
/// Reply to a car upgrade. Fields 1 to 5 are optional messages, each with its own Has check, and
/// fields 6 and 7 are two int experience deltas. BonusCarInfo and ResultCarInfo are both CarInfo
/// and differ only by field number, 2 versus 5.
/// </summary>
public sealed class MsgUpgradeCarAns : PBMessage<MsgUpgradeCarAns, MsgUpgradeCarAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(2)] public CarInfo BonusCarInfo => Get<CarInfo>();
	public bool HasBonusCarInfo => Has();
	[PBField(3)] public CharPropertySet PropertySet => Get<CharPropertySet>();
	public bool HasPropertySet => Has();
	[PBField(4)] public RacePresetSet RacePresetSet => Get<RacePresetSet>();
	public bool HasRacePresetSet => Has();
	[PBField(5)] public CarInfo ResultCarInfo => Get<CarInfo>();
	public bool HasResultCarInfo => Has();
	[PBField(6)] public int NormalDeltaExp => Get<int>();
	[PBField(7)] public int BonusDeltaExp => Get<int>();

	public sealed class Builder : PBBuilder<MsgUpgradeCarAns, Builder>
	{
	}
}
