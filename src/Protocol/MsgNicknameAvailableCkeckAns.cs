/// <summary>
/// Answer carrying an int Result and a Name string; the builder has no setters.
/// </summary>
public sealed class MsgNicknameAvailableCkeckAns : PBMessage<MsgNicknameAvailableCkeckAns, MsgNicknameAvailableCkeckAns.Builder>
{
	[PBField(1)] public int Result => Get<int>();
	[PBField(2)] public string Name => Get<string>();

	public sealed class Builder : PBBuilder<MsgNicknameAvailableCkeckAns, Builder>
	{
	}
}
