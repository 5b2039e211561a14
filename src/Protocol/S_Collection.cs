/// <summary>
/// Describes one collection entry by Category, Sort and Id. Its optional Resourcename and
/// Contentsid strings have Has companions.
/// </summary>
public sealed class S_Collection : PBMessage<S_Collection, S_Collection.Builder>
{
	[PBField(1)] public int Category => Get<int>();
	[PBField(2)] public int Sort => Get<int>();
	[PBField(3)] public int Id => Get<int>();
	[PBField(4)] public string Resourcename => Get<string>();
	public bool HasResourcename => Has();
	[PBField(5)] public string Contentsid => Get<string>();
	public bool HasContentsid => Has();

	public sealed class Builder : PBBuilder<S_Collection, Builder>
	{
	}
}
