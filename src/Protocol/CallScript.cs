/// <summary>
/// Read-only message holding a script Name with Girlid and FmLevel ints. Its Builder declares no
/// setters.
/// </summary>
public sealed class CallScript : PBMessage<CallScript, CallScript.Builder>
{
	[PBField(1)] public string Name => Get<string>();
	[PBField(2)] public int Girlid => Get<int>();
	[PBField(3)] public int FmLevel => Get<int>();

	public sealed class Builder : PBBuilder<CallScript, Builder>
	{
	}
}
