/*
 * Gathers the battle static data into five lists: battle areas, event race rewards, battle
 * scripts, weekly race rewards and world tour rewards. All except BattleScriptList have count and
 * index helpers, and those helpers throw for an index past the end. BattleScriptList can only be
 * read as a whole list. Its Builder adds no setters.
 */
using System.Collections.Generic;

public sealed class S_BattleTable : PBMessage<S_BattleTable, S_BattleTable.Builder>
{
	[PBField(1)] public IList<S_BattleArea> BattleAreaList => Get<IList<S_BattleArea>>();
	public int BattleAreaCount => BattleAreaList.Count;
	public S_BattleArea GetBattleArea(int i) => BattleAreaList[i];
	[PBField(2)] public IList<S_EventRaceReward> EventRaceRewardList => Get<IList<S_EventRaceReward>>();
	public int EventRaceRewardCount => EventRaceRewardList.Count;
	public S_EventRaceReward GetEventRaceReward(int i) => EventRaceRewardList[i];
	[PBField(3)] public IList<S_BattleScript> BattleScriptList => Get<IList<S_BattleScript>>();
	[PBField(4)] public IList<S_WeeklyRaceReward> WeeklyRaceRewardList => Get<IList<S_WeeklyRaceReward>>();
	public int WeeklyRaceRewardCount => WeeklyRaceRewardList.Count;
	public S_WeeklyRaceReward GetWeeklyRaceReward(int i) => WeeklyRaceRewardList[i];
	[PBField(5)] public IList<S_WorldTourReward> WorldTourRewardList => Get<IList<S_WorldTourReward>>();
	public int WorldTourRewardCount => WorldTourRewardList.Count;
	public S_WorldTourReward GetWorldTourReward(int i) => WorldTourRewardList[i];

	public sealed class Builder : PBBuilder<S_BattleTable, Builder>
	{
	}
}
