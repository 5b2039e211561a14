/// <summary>One text of S_TextTable, by its key.</summary>
public sealed class S_Text : PBMessage<S_Text, S_Text.Builder>
{
	[PBField(1)] public string Key => Get<string>();
	[PBField(2)] public string Text => Get<string>();

	public sealed class Builder : PBBuilder<S_Text, Builder>
	{
		public Builder SetKey(string v) => Set(v);
		public Builder SetText(string v) => Set(v);
	}
}
