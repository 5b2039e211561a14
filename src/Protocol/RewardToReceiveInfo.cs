/// <summary>
/// Declares no fields. It only names the EnumState values Received and PackageClear as 0 and 1.
/// </summary>
public sealed class RewardToReceiveInfo : PBMessage<RewardToReceiveInfo, RewardToReceiveInfo.Builder>
{

	public static class Types
	{
		public enum EnumState
		{
			RewardToReceive_Received = 0,
			RewardToReceive_PackageClear = 1,
		}
	}

	public sealed class Builder : PBBuilder<RewardToReceiveInfo, Builder>
	{
	}
}
