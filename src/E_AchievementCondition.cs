/// <summary>
/// What an achievement counts (S_Achievement.Condition) where its cell shows a special text.
/// </summary>
public enum E_AchievementCondition
{
	TotalClearStageWorldType = 1,
	GetTrustGravureRankUpLevel,
	GetCarNum,
	GetCarPartsNum,
	DivineServiceCount,
	GetScheduleSatisfactionResult,
}
