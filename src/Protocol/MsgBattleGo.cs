/// <summary>
/// Carries one double, StartTime, as field 1, and the Builder has no setters.
/// </summary>
public sealed class MsgBattleGo : PBMessage<MsgBattleGo, MsgBattleGo.Builder>
{
	[PBField(1)] public double StartTime => Get<double>();

	public sealed class Builder : PBBuilder<MsgBattleGo, Builder>
	{
	}
}
