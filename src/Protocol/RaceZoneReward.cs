// A race zone's reward entry, as the screens name it: the same record as EventRaceRewardInfo.
global using RaceZoneReward = EventRaceRewardInfo;
