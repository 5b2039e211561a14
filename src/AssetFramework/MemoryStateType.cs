namespace AssetFramework
{
	/// <summary>
	/// An achievement state as the store's share rewards read it: reached with the reward waiting
	/// (confirmed), and with the reward taken (stamped). Same values as E_MemoryState.
	/// </summary>
	public static class MemoryStateType
	{
		public const int MEMORY_STATE_CONFIRMED = (int)E_MemoryState.DisplayRewardButton;
		public const int MEMORY_STATE_STAMPED = (int)E_MemoryState.GetRewardAndCanShare;
	}
}
