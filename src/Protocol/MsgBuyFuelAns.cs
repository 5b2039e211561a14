/// <summary>
/// Returns an optional UserInfo after buying fuel, tested through HasUserInfo.
/// </summary>
public sealed class MsgBuyFuelAns : PBMessage<MsgBuyFuelAns, MsgBuyFuelAns.Builder>
{
	[PBField(1)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();

	public sealed class Builder : PBBuilder<MsgBuyFuelAns, Builder>
	{
	}
}
