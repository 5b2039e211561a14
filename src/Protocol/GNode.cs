/// <summary>
/// Holds a node: a State, a MyGirlInfo, a NodeId and an optional BadResultReason. State is a plain
/// int compared with EnumGNodeState, whose values run from 0 to 7. SetState is the Builder's only
/// setter.
/// </summary>
public sealed class GNode : PBMessage<GNode, GNode.Builder>
{
	[PBField(1)] public int State => Get<int>();
	[PBField(2)] public MyGirlInfo GirlInfo => Get<MyGirlInfo>();
	[PBField(3)] public int NodeId => Get<int>();
	[PBField(4)] public int BadResultReason => Get<int>();
	public bool HasBadResultReason => Has();

	public static class Types
	{
		public enum EnumGNodeState
		{
			Marry = 0,
			GNODE_CLOSED = 1,
			GNODE_LOCKED = 2,
			GNODE_UNLOCKED = 3,
			SomeStatus = 4,
			UnLockTalkCanUse = 5,
			UnLockTalkUsed = 6,
			Checked = 7,
		}
	}

	public sealed class Builder : PBBuilder<GNode, Builder>
	{
		public Builder SetState(int v) => Set(v);
	}
}
