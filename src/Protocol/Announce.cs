/// <summary>
/// Reads an announcement with four numbered fields: priority, place, duration and text. Place is a
/// plain int that is compared against Types.EnumPlace. Duration is the only field with a Has
/// member. The Builder declares no setters of its own.
/// </summary>
public sealed class Announce : PBMessage<Announce, Announce.Builder>
{
	[PBField(1)] public int Priority => Get<int>();
	[PBField(2)] public int Place => Get<int>();
	[PBField(3)] public float Duration => Get<float>();
	public bool HasDuration => Has();
	[PBField(4)] public string Text => Get<string>();

	public static class Types
	{
		/// <summary>
		/// Values run from 0 to 46 with no gaps. Some names differ only in case, such as MAIN at 5
		/// and Main at 43, or FIELD at 32 and Field at 14. They are still separate members with
		/// different numbers.
		/// </summary>
		public enum EnumPlace
		{
			NONE = 0,
			SCENE_NONE = 1,
			PLACE_TITLE = 2,
			ASOP_UI_TITLE_SCENE = 3,
			CARCUSTOMIZE = 4,
			MAIN = 5,
			FRIEND = 6,
			MainMenu = 7,
			EP_BATTLE = 8,
			PLACE_LOGIN = 9,
			MAIN_SCENE = 10,
			BEFORE_MAIN_SCENE = 11,
			PLACE_LOBBY_WORLDTOUR = 12,
			PLACE_LOBBY_MAIN = 13,
			Field = 14,
			SHOWROOM = 15,
			DEFAULT = 16,
			PlaceWorld = 17,
			PlaceIngame = 18,
			EP_SCENE_SS_SELECT = 19,
			EP_SCENE_MAINMENU = 20,
			PC_AUTO_SHOP = 21,
			PC_DEFAULT = 22,
			SCRIPT_TEST = 23,
			BACK = 24,
			SEARCH = 25,
			TOP = 26,
			SCENE_PARTSUGRADE = 27,
			GIRL_MAIN = 28,
			UNKNOWN = 29,
			GACHA = 30,
			SHOP = 31,
			FIELD = 32,
			MENTHOL_ROOM = 33,
			ALL = 34,
			kMainScene = 35,
			kNop = 36,
			EVENT = 37,
			NORMAL = 38,
			Minimum = 39,
			Weeklyrace = 40,
			DateDating = 41,
			Dating = 42,
			Main = 43,
			WEEKLY_MATCHING = 44,
			Tune = 45,
			All = 46,
		}
	}

	public sealed class Builder : PBBuilder<Announce, Builder>
	{
	}
}
