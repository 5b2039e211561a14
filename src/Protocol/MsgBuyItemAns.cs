/// <summary>
/// Answers an item purchase with an int Result plus an optional UserInfo and CarInfo, each with its
/// own Has check.
/// </summary>
public sealed class MsgBuyItemAns : PBMessage<MsgBuyItemAns, MsgBuyItemAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public UserInfo UserInfo => Get<UserInfo>();
	public bool HasUserInfo => Has();
	[PBField(3)] public CarInfo CarInfo => Get<CarInfo>();
	public bool HasCarInfo => Has();

	public sealed class Builder : PBBuilder<MsgBuyItemAns, Builder>
	{
	}
}
