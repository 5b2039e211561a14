/// <summary>
/// Holds the Face and Voice strings; unlike most messages here, its Builder can set both.
/// </summary>
public sealed class S_TouchAction : PBMessage<S_TouchAction, S_TouchAction.Builder>
{
	[PBField(1)] public string Face => Get<string>();
	[PBField(2)] public string Voice => Get<string>();

	public sealed class Builder : PBBuilder<S_TouchAction, Builder>
	{
		public Builder SetFace(string v) => Set(v);
		public Builder SetVoice(string v) => Set(v);
	}
}
