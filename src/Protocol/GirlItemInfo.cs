/// <summary>
/// Holds an item entry: pattern name and color, item type, a long ItemId, a stack count, and four
/// attribute ints named like those in CarAttributes. Here the attributes are ordered Acc, Drift,
/// MaxSpd, Stability at fields 6 to 9. The Builder sets only the pattern name, pattern color and
/// item type.
/// </summary>
public sealed class GirlItemInfo : PBMessage<GirlItemInfo, GirlItemInfo.Builder>
{
	[PBField(1)] public string PatternName => Get<string>();
	public bool HasPatternName => Has();
	[PBField(2)] public int PatternColor => Get<int>();
	public bool HasPatternColor => Has();
	[PBField(3)] public int ItemType => Get<int>();
	[PBField(4)] public long ItemId => Get<long>();
	public bool HasItemId => Has();
	[PBField(5)] public int StackNum => Get<int>();
	public bool HasStackNum => Has();
	[PBField(6)] public int AttribAcc => Get<int>();
	[PBField(7)] public int AttribDrift => Get<int>();
	[PBField(8)] public int AttribMaxSpd => Get<int>();
	[PBField(9)] public int AttribStability => Get<int>();

	public sealed class Builder : PBBuilder<GirlItemInfo, Builder>
	{
		public Builder SetPatternName(string v) => Set(v);
		public Builder SetPatternColor(int v) => Set(v);
		public Builder SetItemType(int v) => Set(v);
	}
}
