/// <summary>
/// State of one of the player's achievements (MyMemoryState.State): not reached, reached with the
/// reward waiting, reward taken and sharing offered, and reward taken with sharing still open.
/// </summary>
public enum E_MemoryState
{
	Get = 1,
	DisplayRewardButton = 2,
	DisplayShareButton = 3,
	GetRewardAndCanShare = 4,
}
