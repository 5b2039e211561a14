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
		public enum EnumWRaceType
		{
			beginner = 0,
			junior = 1,
			normal = 2,
			expert = 3,
			master = 4,
			champion = 5,
			WRACE_B = 6,
			WRACE_BP = 7,
			WRACE_P = 8,
			WRACE_PA = 9,
			WRACE_INFINITE = 10,
			WRACE1_ROOKIE = 11,
			WRACE2_INOOB = 12,
			WRACE3_LEGEND = 13,
			WRACE4_BEGIN_ADVENTURE = 14,
			WRACE5_CHALLENGE_WORLD = 15,
			WRACE6_CLEAR_ALL = 16,
		}
	}

	public sealed class Builder : PBBuilder<WRace, Builder>
	{
	}
}
