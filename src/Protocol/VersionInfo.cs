/// <summary>
/// Three int parts, Major, Minor and Revision, each settable through the Builder; no comparison
/// between versions is made here.
/// </summary>
public sealed class VersionInfo : PBMessage<VersionInfo, VersionInfo.Builder>
{
	[PBField(1)] public int Major => Get<int>();
	[PBField(2)] public int Minor => Get<int>();
	[PBField(3)] public int Revision => Get<int>();

	public sealed class Builder : PBBuilder<VersionInfo, Builder>
	{
		public Builder SetMajor(int v) => Set(v);
		public Builder SetMinor(int v) => Set(v);
		public Builder SetRevision(int v) => Set(v);
	}
}
