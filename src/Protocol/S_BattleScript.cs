/// <summary>
/// Links a ZoneId and RaceIndex to start, win and defeat script numbers. Each script field has a
/// Has companion, so an unsent script can be told apart from a zero.
/// </summary>
public sealed class S_BattleScript : PBMessage<S_BattleScript, S_BattleScript.Builder>
{
	[PBField(1)] public int StartScript => Get<int>();
	public bool HasStartScript => Has();
	[PBField(2)] public int WinScript => Get<int>();
	public bool HasWinScript => Has();
	[PBField(3)] public int DefeatScript => Get<int>();
	public bool HasDefeatScript => Has();
	[PBField(4)] public int ZoneId => Get<int>();
	[PBField(5)] public int RaceIndex => Get<int>();

	public sealed class Builder : PBBuilder<S_BattleScript, Builder>
	{
	}
}
