using System.Collections.Generic;

public sealed class WRace : PBMessage<WRace, WRace.Builder>
{
	[PBField(1)] public int Cnt => Get<int>();
	public bool HasCnt => Has();
	[PBField(2)] public int WRaceId => Get<int>();
	public bool HasWRaceId => Has();
	[PBField(3)] public TrackInfo Track => Get<TrackInfo>();
	[PBField(4)] public IList<WRank> RankList => Get<IList<WRank>>();
	public int RankCount => RankList.Count;
	public WRank GetRank(int i) => RankList[i];
	[PBField(5)] public int WSeasonId => Get<int>();
	[PBField(6)] public IList<int> WRaceChildList => Get<IList<int>>();

	public static class Types
	{
		// The league ids, from 1; the older names are aliases of a value after its first name, the one
		// ToString gives (the text keys "weeklyrace_1_rookie" ...)
		public enum EnumWRaceType
		{
			WRACE1_ROOKIE = 1,
			beginner = 1,
			WRACE_B = 1,
			WRACE2_INOOB = 2,
			junior = 2,
			WRACE_BP = 2,
			WRACE3_LEGEND = 3,
			normal = 3,
			WRACE_P = 3,
			WRACE4_BEGIN_ADVENTURE = 4,
			expert = 4,
			WRACE_PA = 4,
			WRACE5_CHALLENGE_WORLD = 5,
			master = 5,
			WRACE6_CLEAR_ALL = 6,
			champion = 6,
			WRACE_INFINITE = 6,
		}
	}

	public sealed class Builder : PBBuilder<WRace, Builder>
	{
	}
}
