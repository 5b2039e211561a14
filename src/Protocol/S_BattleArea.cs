/*
 * Describes one battle area: its type and id, its races, car and girl limits, zone clear points,
 * display names and NeedTicket. Repeated fields come back as lists, most with count and index
 * helpers. The two car-limit flags carry Has companions. Types gives a name to battle type 2.
 */
using System.Collections.Generic;

public sealed class S_BattleArea : PBMessage<S_BattleArea, S_BattleArea.Builder>
{
	[PBField(1)] public int BattleType => Get<int>();
	[PBField(2)] public IList<S_Race> RaceList => Get<IList<S_Race>>();
	public int RaceCount => RaceList.Count;
	public S_Race GetRace(int i) => RaceList[i];
	[PBField(3)] public int Id => Get<int>();
	[PBField(4)] public IList<string> CarLimitModelList => Get<IList<string>>();
	public int CarLimitModelCount => CarLimitModelList.Count;
	public string GetCarLimitModel(int i) => CarLimitModelList[i];
	[PBField(5)] public int CarLimitAndFlag => Get<int>();
	public bool HasCarLimitAndFlag => Has();
	[PBField(6)] public int CarLimitOrFlag => Get<int>();
	public bool HasCarLimitOrFlag => Has();
	[PBField(7)] public string LimitDesc => Get<string>();
	[PBField(8)] public IList<int> LimitGirlIdList => Get<IList<int>>();
	public int LimitGirlIdCount => LimitGirlIdList.Count;
	public int GetLimitGirlId(int i) => LimitGirlIdList[i];
	/// <summary>
	/// LimitGirlFMLevelList has no count helper of its own. A loop that runs to LimitGirlIdCount
	/// and calls GetLimitGirlFMLevel relies on both lists having the same length: with 3 ids and 2
	/// levels, index 2 fails.
	/// </summary>
	[PBField(9)] public IList<int> LimitGirlFMLevelList => Get<IList<int>>();
	public int GetLimitGirlFMLevel(int i) => LimitGirlFMLevelList[i];
	[PBField(10)] public IList<int> ZoneClearPointList => Get<IList<int>>();
	public int ZoneClearPointCount => ZoneClearPointList.Count;
	public int GetZoneClearPoint(int i) => ZoneClearPointList[i];
	[PBField(11)] public string Name => Get<string>();
	[PBField(12)] public string MapBGName => Get<string>();
	[PBField(13)] public int NeedTicket => Get<int>();

	public static class Types
	{
		public enum EnumBattleType
		{
			/// <summary>
			/// EVENT and Event name the same value 2, so either one matches a BattleType of 2 once
			/// cast.
			/// </summary>
			EVENT = 2,
			Event = EVENT,
		}
	}

	public sealed class Builder : PBBuilder<S_BattleArea, Builder>
	{
	}
}
