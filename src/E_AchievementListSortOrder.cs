/// <summary>
/// Order of the achievement list, lowest first: a reward to take, then sharing to do, then
/// unfinished, then finished.
/// </summary>
public enum E_AchievementListSortOrder
{
	AchievementCanGetReward,
	CanShared,
	NotGetAll,
	GetAll,
}
