using System.Collections.Generic;

public sealed class S_BattleTable : PBMessage<S_BattleTable, S_BattleTable.Builder>
{
	[PBField(1)] public IList<S_BattleArea> BattleAreaList => Get<IList<S_BattleArea>>();
	public int BattleAreaCount => BattleAreaList.Count;
	public S_BattleArea GetBattleArea(int i) => BattleAreaList[i];
	[PBField(2)] public IList<S_EventRaceReward> EventRaceRewardList => Get<IList<S_EventRaceReward>>();
	public int EventRaceRewardCount => EventRaceRewardList.Count;
	public S_EventRaceReward GetEventRaceReward(int i) => EventRaceRewardList[i];

	public sealed class Builder : PBBuilder<S_BattleTable, Builder>
	{
	}
}
