/// <summary>
/// Read-only entry naming a script by ScriptName, with its description, a ScenarioType string and
/// an int Category; it has no setters.
/// </summary>
public sealed class S_StoryCollection : PBMessage<S_StoryCollection, S_StoryCollection.Builder>
{
	[PBField(1)] public string ScenarioType => Get<string>();
	[PBField(2)] public int Category => Get<int>();
	[PBField(3)] public string ScriptName => Get<string>();
	[PBField(4)] public string ScriptDesc => Get<string>();

	public sealed class Builder : PBBuilder<S_StoryCollection, Builder>
	{
	}
}
