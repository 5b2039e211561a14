/// <summary>
/// Holds a login request: member number, country and language codes, a Ticket string, a LoginType
/// int and a SocialMemberInfo. CountryCode here is a string property, not the CountryCode enum. The
/// Builder sets all six fields, and the SocialInfo overload that takes a builder builds it at call
/// time.
/// </summary>
public sealed class HspLogin : PBMessage<HspLogin, HspLogin.Builder>
{
	[PBField(1)] public string MemberNo => Get<string>();
	[PBField(2)] public string CountryCode => Get<string>();
	[PBField(3)] public string Ticket => Get<string>();
	[PBField(4)] public int LoginType => Get<int>();
	[PBField(5)] public SocialMemberInfo SocialInfo => Get<SocialMemberInfo>();
	[PBField(6)] public string LanguageCode => Get<string>();

	public sealed class Builder : PBBuilder<HspLogin, Builder>
	{
		public Builder SetMemberNo(string v) => Set(v);
		public Builder SetCountryCode(string v) => Set(v);
		public Builder SetTicket(string v) => Set(v);
		public Builder SetLoginType(int v) => Set(v);
		public Builder SetSocialInfo(SocialMemberInfo v) => Set(v);
		public Builder SetSocialInfo(SocialMemberInfo.Builder v) => Set(v.Build());
		public Builder SetLanguageCode(string v) => Set(v);
	}
}
