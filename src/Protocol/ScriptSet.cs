public sealed class ScriptSet : PBMessage<ScriptSet, ScriptSet.Builder>
{

	public sealed class Builder : PBBuilder<ScriptSet, Builder>
	{
	}
}
