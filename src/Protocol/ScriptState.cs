/// <summary>
/// Carries one optional bool, HideTopBar, with a presence test and no setters.
/// </summary>
public sealed class ScriptState : PBMessage<ScriptState, ScriptState.Builder>
{
	[PBField(1)] public bool HideTopBar => Get<bool>();
	public bool HasHideTopBar => Has();

	public sealed class Builder : PBBuilder<ScriptState, Builder>
	{
	}
}
