/// <summary>
/// Holds one string Id, which the Builder can set through SetId.
/// </summary>
public sealed class SocialMemberInfo : PBMessage<SocialMemberInfo, SocialMemberInfo.Builder>
{
	[PBField(1)] public string Id => Get<string>();

	public sealed class Builder : PBBuilder<SocialMemberInfo, Builder>
	{
		public Builder SetId(string v) => Set(v);
	}
}
