/// <summary>
/// Message carrying a ScriptState, with a Has flag, and a ScriptSet, without one; the builder
/// defines no setters.
/// </summary>
public sealed class MsgLoadScript : PBMessage<MsgLoadScript, MsgLoadScript.Builder>
{
	[PBField(1)] public ScriptState State => Get<ScriptState>();
	public bool HasState => Has();
	[PBField(2)] public ScriptSet Script => Get<ScriptSet>();

	public sealed class Builder : PBBuilder<MsgLoadScript, Builder>
	{
	}
}
