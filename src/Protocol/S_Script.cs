/// <summary>
/// Describes one script line. Sound, the two parameters, Text and TextTag are each optional with a
/// Has companion. FamiliarityLv, Id and ScriptName have none, and the Builder sets exactly those
/// three fields.
/// </summary>
public sealed class S_Script : PBMessage<S_Script, S_Script.Builder>
{
	[PBField(1)] public string Sound => Get<string>();
	public bool HasSound => Has();
	[PBField(2)] public string Parameter1 => Get<string>();
	public bool HasParameter1 => Has();
	[PBField(3)] public int Parameter2 => Get<int>();
	public bool HasParameter2 => Has();
	[PBField(4)] public string Text => Get<string>();
	public bool HasText => Has();
	[PBField(5)] public int TextTag => Get<int>();
	public bool HasTextTag => Has();
	[PBField(6)] public int FamiliarityLv => Get<int>();
	[PBField(7)] public int Id => Get<int>();
	[PBField(8)] public string ScriptName => Get<string>();

	public sealed class Builder : PBBuilder<S_Script, Builder>
	{
		public Builder SetFamiliarityLv(int v) => Set(v);
		public Builder SetId(int v) => Set(v);
		public Builder SetScriptName(string v) => Set(v);
	}
}
