/// <summary>
/// Holds one memory entry: reward state, FmFlag, date place, id and name. The nested State enum
/// runs LOCKED 0, GOT 1, COMPLETE 2. The Builder sets only FmFlag, Id and MemoryName.
/// </summary>
public sealed class MemoryState : PBMessage<MemoryState, MemoryState.Builder>
{
	[PBField(1)] public int RewardState => Get<int>();
	[PBField(2)] public int FmFlag => Get<int>();
	[PBField(3)] public int DatePlace => Get<int>();
	[PBField(4)] public int Id => Get<int>();
	[PBField(5)] public string MemoryName => Get<string>();

	public enum State
	{
		LOCKED = 0,
		GOT = 1,
		COMPLETE = 2,
	}

	public sealed class Builder : PBBuilder<MemoryState, Builder>
	{
		public Builder SetFmFlag(int v) => Set(v);
		public Builder SetId(int v) => Set(v);
		public Builder SetMemoryName(string v) => Set(v);
	}
}
