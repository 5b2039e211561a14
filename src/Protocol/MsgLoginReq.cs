/// <summary>
/// Login request with fifteen fields of ints, strings and nested messages, filled through a builder
/// whose setters all return the builder for chaining.
/// </summary>
public sealed class MsgLoginReq : PBMessage<MsgLoginReq, MsgLoginReq.Builder>
{
	[PBField(1)] public int ReleaseKind => Get<int>();
	[PBField(2)] public int OsPlatform => Get<int>();
	[PBField(3)] public VersionInfo VersionInfo => Get<VersionInfo>();
	[PBField(4)] public DeviceInfo Device => Get<DeviceInfo>();
	/// <summary>
	/// Host, Port (field 13), Shardid and HopCount are the same four values that
	/// MsgLoginRedirectAns carries.
	/// </summary>
	[PBField(5)] public string Host => Get<string>();
	[PBField(6)] public string Locale => Get<string>();
	[PBField(7)] public int TimeOffset => Get<int>();
	[PBField(8)] public string LocalTime => Get<string>();
	[PBField(9)] public int Shardid => Get<int>();
	[PBField(10)] public SessionInfo SessionInfo => Get<SessionInfo>();
	[PBField(11)] public HspLogin HspLogin => Get<HspLogin>();
	/// <summary>
	/// Accountid is a string here, the same type as the Accountid returned by MsgJoinInAns.
	/// </summary>
	[PBField(12)] public string Accountid => Get<string>();
	[PBField(13)] public int Port => Get<int>();
	[PBField(14)] public int AuthType => Get<int>();
	[PBField(15)] public int HopCount => Get<int>();

	public sealed class Builder : PBBuilder<MsgLoginReq, Builder>
	{
		public Builder SetReleaseKind(int v) => Set(v);
		public Builder SetOsPlatform(int v) => Set(v);
		public Builder SetVersionInfo(VersionInfo v) => Set(v);
		/// <summary>
		/// Overloads taking a nested builder call Build on it first, so the message always stores a
		/// finished VersionInfo, DeviceInfo, SessionInfo or HspLogin.
		/// </summary>
		public Builder SetVersionInfo(VersionInfo.Builder v) => Set(v.Build());
		public Builder SetDevice(DeviceInfo v) => Set(v);
		public Builder SetDevice(DeviceInfo.Builder v) => Set(v.Build());
		public Builder SetHost(string v) => Set(v);
		public Builder SetLocale(string v) => Set(v);
		/// <summary>
		/// TimeOffset is an int and LocalTime a string; they are separate fields, 7 and 8, set
		/// independently.
		/// </summary>
		public Builder SetTimeOffset(int v) => Set(v);
		public Builder SetLocalTime(string v) => Set(v);
		public Builder SetShardid(int v) => Set(v);
		public Builder SetSessionInfo(SessionInfo v) => Set(v);
		public Builder SetSessionInfo(SessionInfo.Builder v) => Set(v.Build());
		public Builder SetHspLogin(HspLogin v) => Set(v);
		public Builder SetHspLogin(HspLogin.Builder v) => Set(v.Build());
		public Builder SetAccountid(string v) => Set(v);
		public Builder SetPort(int v) => Set(v);
		public Builder SetAuthType(int v) => Set(v);
		public Builder SetHopCount(int v) => Set(v);
	}
}
