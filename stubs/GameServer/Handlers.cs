// Stand-in for the game's server: the answer to each request the game sends, built from the state.
using System;
using System.Collections.Generic;
using System.Linq;
using Google.ProtocolBuffers;
using static GameServer.Msg;

namespace GameServer
{
	public static class Handlers
	{
		private const int OK = (int)Result.E_SUCCESS;
		/// <summary>Any answer that is neither success nor a named error.</summary>
		private const int Fail = (int)Result.E_NORMAL;

		private static object Opt(bool has, object v) => has ? v : null;
		private static T[] One<T>(T v) where T : class => v == null ? null : new[] { v };

		/// <summary>A copy of <paramref name="to"/> with those of the named fields that <paramref name="from"/> sets.</summary>
		private static T Take<T>(T to, T from, params string[] names) where T : IMessageLite
		{
			PBValues v = ((IPBMessage)from).Values;
			List<object> kv = new List<object>();
			foreach (string n in names)
				kv.AddRange(new[] { n, v.Has(v.Schema.Field(n)) ? v.Get(v.Schema.Field(n)) : null });
			return With(to, kv.ToArray());
		}

		private static MsgUpdateData Update(Account a) => New<MsgUpdateData>("UpdateData", New<UpdateData>("UserInfo", a.User));

		/// <summary>Fuel now: Fuelvalue is the tank, Fueltime the server time it is full again.</summary>
		private static int Fuel(World w, Account a)
		{
			double left = a.User.Fueltime - World.Now;
			return left > 0 ? Math.Max(0, a.User.Fuelvalue - (int)Math.Ceiling(left / Math.Max(1, w.Rule("FuelFillTime")))) : a.User.Fuelvalue + a.User.Fuelbonus;
		}

		/// <summary>Fuel over the tank (Fuelbonus, from fuel items, counted while the tank is full) goes first.</summary>
		private static void UseFuel(World w, Account a, int n)
		{
			int bonus = a.User.Fueltime > World.Now ? 0 : Math.Min(n, a.User.Fuelbonus);
			a.SetUser("Fuelbonus", a.User.Fuelbonus - bonus, "Fueltime", Math.Max(a.User.Fueltime, World.Now) + (n - bonus) * w.Rule("FuelFillTime"));
		}

		/// <summary>Adds n fuel: the tank fills first, the rest goes over it.</summary>
		private static void AddFuel(World w, Account a, int n)
		{
			double fill = Math.Max(1, w.Rule("FuelFillTime"));
			int missing = a.User.Fueltime > World.Now ? (int)Math.Ceiling((a.User.Fueltime - World.Now) / fill) : 0;
			a.SetUser("Fueltime", n >= missing ? 0.0 : a.User.Fueltime - n * fill, "Fuelbonus", a.User.Fuelbonus + Math.Max(0, n - missing));
		}

		/// <summary>Adds amount of an item type (a stack of it when one is owned); a new item takes the next place.</summary>
		private static ItemInfo Give(Account a, int itemtype, int amount)
		{
			ItemInfo it = a.Items.FirstOrDefault(x => x.Itemtype == itemtype && x.Equipcarid == 0);
			it = it == null ? New<ItemInfo>("Itemid", a.NewItemId(), "Itemtype", itemtype, "StackNum", amount, "DeltaNum", amount, "Pos", NewPos(a))
				: With(it, "StackNum", it.StackNum + amount, "DeltaNum", amount);
			a.Put(it);
			return it;
		}

		/// <summary>A new car of the type in the garage, in the colour and decal chosen (the type's colour when none is).</summary>
		private static CarInfo NewCar(Account a, S_Car s, CarInfo chosen)
		{
			CarInfo car = New<CarInfo>("Carid", a.NewCarId(), "Cartype", s.Id, "Grade", s.Grade, "SlotNum", s.Slot,
				"ColorTable", s.ColorTable, "ColorIndex", chosen != null && chosen.HasColorIndex ? chosen.ColorIndex : s.ColorIndex,
				"DecalIndex", IfSet(chosen, "DecalIndex"), "UpgradeLevel", 1, "FuelConsume", 1, "Attributes", Figures(s, 1), "MasteryCapacity", Capacity(s.Grade));
			a.Put(car);
			return car;
		}

		/// <summary>The game's own rules that its data holds (a grade's mastery capacity), on an instance no scene holds.</summary>
		private static readonly GameData Game = new GameData();

		/// <summary>The mastery a car of the grade holds, as the game computes it.</summary>
		private static int Capacity(int grade) => Game.GetMasteryCapacity(New<S_Car>("Grade", grade));

		/// <summary>A car type's figures at a level: each grows by the type's UpgradeFactor a level (the collection shows them nine levels up).</summary>
		private static CarAttributes Figures(S_Car s, int level)
		{
			return Each(s.Attributes, v => (int)(v + s.UpgradeFactor * (level - 1)));
		}

		/// <summary>The four figures, each turned by at.</summary>
		private static CarAttributes Each(CarAttributes c, Func<int, int> at) =>
			New<CarAttributes>("AttribMaxSpd", at(c.AttribMaxSpd), "AttribAcc", at(c.AttribAcc), "AttribStability", at(c.AttribStability), "AttribDrift", at(c.AttribDrift));

		/// <summary>A car type on sale: one with a price (the car store shows its PriceCash, else its PriceCoin).</summary>
		private static bool OnSale(S_Car s) => IfSet(s, "PriceCash") != null || IfSet(s, "PriceCoin") != null;

		private static readonly Random Draw = new Random();

		/// <summary>
		/// Adds count times what a store item holds: credit (item type 5) or gold (6) packs their amount, a
		/// gacha Amount prizes drawn from its table (the StoreItemGroup entries of its GachaId), a package also
		/// its group's entries, anything else the item. Item types below 20000 are cars: to the garage, by
		/// mail when it is full; a ticket item its tickets (Tickets). Credit, gold and tickets are listed as
		/// amounts (Amount), one entry a type.
		/// </summary>
		private static void Deliver(World w, Account a, S_StoreItem s, int count, List<CarInfo> cars, Dictionary<long, ItemInfo> items)
		{
			List<S_StoreItemGroup> table = w.Table<S_ItemTable>().StoreItemGroupList.Where(g => g.ItemGroupId == (s.HasGachaId ? s.GachaId : s.ItemGroupId)).ToList();
			List<KeyValuePair<int, int>> got = new List<KeyValuePair<int, int>>();
			for (int n = 0; n < count; n++) {
				if (s.HasGachaId) {
					for (int d = 0; d < s.Amount && table.Count > 0; d++) {
						S_StoreItemGroup prize = table[Draw.Next(table.Count)];
						got.Add(new KeyValuePair<int, int>(prize.ItemType, prize.Amount));
					}
					continue;
				}
				got.Add(new KeyValuePair<int, int>(s.ItemType, s.Amount));
				if (s.HasItemGroupId)
					got.AddRange(table.Select(g => new KeyValuePair<int, int>(g.ItemType, g.Amount)));
			}
			foreach (KeyValuePair<int, int> p in got) {
				S_Car car = p.Key < 20000 ? w.Table<S_Cars>().CarList.FirstOrDefault(x => x.Id == p.Key) : null;
				bool coin = p.Key == (int)InsideEnums.ITEM_CATEGORY.COIN;
				int listed = 0;
				if (coin || p.Key == (int)InsideEnums.ITEM_CATEGORY.CASH) {
					a.SetUser("Coin", a.User.Coin + (coin ? p.Value : 0), "Cash", a.User.Cash + (coin ? 0 : p.Value));
					listed = (int)(coin ? ITEM_ID_GENERATE_BASE.MONEY : ITEM_ID_GENERATE_BASE.JEWEL);
				}
				else if (Tickets(a, ItemType(w, p.Key), p.Value))
					listed = p.Key;
				else if (car != null && a.Cars.Count < a.User.GarageSize)
					cars.Add(NewCar(a, car, null));
				else if (car != null)
					a.Mails.Add(New<MailInfo>("MailId", a.Mails.Count == 0 ? 1 : a.Mails.Max(x => x.MailId) + 1, "Itemtype", car.Id, "Itemnum", 1,
						"Subject", car.Name, "SenderName", "Store"));
				else {
					foreach (ItemInfo it in Give(w, a, p.Key, p.Value)) {
						ItemInfo before;
						items[it.Itemid] = items.TryGetValue(it.Itemid, out before) ? With(it, "DeltaNum", before.DeltaNum + p.Value) : it;
					}
				}
				ItemInfo sum;
				if (listed != 0)
					items[-listed] = Amount(listed, p.Value + (items.TryGetValue(-listed, out sum) ? sum.DeltaNum : 0));
			}
		}

		/// <summary>
		/// A ticket item gives count times its Param: an event race ticket (category EVENT_RACE_ENTER) in
		/// tickets, a versus ticket (EVENT_BATTLE_ENTER) in fight tickets; false for any other item.
		/// </summary>
		private static bool Tickets(Account a, S_Item s, int count)
		{
			bool race = s != null && s.Category == (int)S_Item.Types.ITEM_CATEGORY.EVENT_RACE_ENTER;
			if (!race && (s == null || s.Category != (int)S_Item.Types.ITEM_CATEGORY.EVENT_BATTLE_ENTER))
				return false;
			a.SetUser(race ? "EventRaceTicket" : "FightTicket", (race ? a.User.EventRaceTicket : a.User.FightTicket) + count * Math.Max(1, s.Param));
			return true;
		}

		/// <summary>An amount given (credit 61001, gold 61002, a ticket item's tickets) as a reward lists it: its item type, the amount as DeltaNum, no item id (it goes in no inventory).</summary>
		private static ItemInfo Amount(int itemtype, int amount) => New<ItemInfo>("Itemtype", itemtype, "DeltaNum", amount);

		/// <summary>Credit and gold given, each listed as an amount (Amount), none for a zero.</summary>
		private static IEnumerable<ItemInfo> Money(long coin, long cash) =>
			new[] { Amount((int)ITEM_ID_GENERATE_BASE.MONEY, (int)coin), Amount((int)ITEM_ID_GENERATE_BASE.JEWEL, (int)cash) }.Where(x => x.DeltaNum != 0);

		/// <summary>Adds the money and exp of a reward (a coupon's, "coupon.CODE", or the daily quest's).</summary>
		private static RewardInfo Grant(Account a, UserInfo add)
		{
			if (add == null)
				return null;
			a.SetUser("Cash", a.User.Cash + add.Cash, "Coin", a.User.Coin + add.Coin, "Charexp", a.User.Charexp + add.Charexp,
				"SocialPoint", a.User.SocialPoint + add.SocialPoint, "EventRaceTicket", a.User.EventRaceTicket + add.EventRaceTicket);
			return New<RewardInfo>("UserInfo", a.User, "Charexp", add.Charexp);
		}

		/// <summary>Takes one item of a type; null when none is owned.</summary>
		private static ItemInfo TakeOne(Account a, int itemtype)
		{
			ItemInfo it = a.Items.FirstOrDefault(x => x.Itemtype == itemtype && x.StackNum > 0);
			if (it == null)
				return null;
			it = With(it, "StackNum", it.StackNum - 1, "DeltaNum", -1);
			if (it.StackNum == 0)
				a.Items.RemoveAll(x => x.Itemid == it.Itemid);
			else
				a.Put(it);
			return it;
		}

		/// <summary>The girl's script of that name, as the set a script message calls; null when the table has none.</summary>
		private static ScriptSet Scripts(World w, int girlid, string name) =>
			w.Table<S_ScriptTable>().ScriptList.Any(x => x.Id == girlid && x.ScriptName == name)
				? New<ScriptSet>("CallScript", new[] { New<CallScript>("Name", name, "Girlid", girlid, "FmLevel", -1) }) : null;


		/// <summary>A memory's or achievement's reward: coin (61001), cash (61002), exp (61003) or an item; coin and cash listed as amounts.</summary>
		private static void Reward(Account a, int kind, int amount, List<ItemInfo> items)
		{
			if (kind == 61001 || kind == 61002 || kind == 61003)
				a.SetUser("Coin", a.User.Coin + (kind == 61001 ? amount : 0), "Cash", a.User.Cash + (kind == 61002 ? amount : 0),
					"Charexp", a.User.Charexp + (kind == 61003 ? amount : 0));
			else if (kind != 0)
				items.Add(Give(a, kind, Math.Max(1, amount)));
			if (kind == 61001 || kind == 61002)
				items.Add(Amount(kind, amount));
		}

		private static S_GirlInfo SGirl(World w, int id) => w.Table<S_GirlTable>().GirlInfoList.FirstOrDefault(x => x.Id == id);

		/// <summary>The conditions of a girl's expansion to the next rarity (none when the table has no set).</summary>
		private static S_GirlExpansionCritSet ExpansionSet(World w, MyGirlInfo g) =>
			SGirl(w, g.Girlid)?.SGirlExpansionCritSetList.FirstOrDefault(x => x.TargetRarity == g.Rarity + 1);

		/// <summary>Whether the item is one of the girl's items that the account owns.</summary>
		private static bool GirlOwns(World w, Account a, int girlid, long itemid)
		{
			GirlItemInfo gi = a.GirlItems.FirstOrDefault(x => x.ItemId == itemid);
			return gi != null && w.Table<S_GirlTable>().GirlItemInfoList.Any(x => x.Id == gi.ItemType && x.GirlId == girlid);
		}


		/// <summary>Grant, then the level its exp reaches in S_PlayerLevelTable (a bigger tank and cash a level); the LevelUp to answer, null without one.</summary>
		private static LevelUpInfo Gain(World w, Account a, UserInfo add)
		{
			Grant(a, add);
			int up = w.Table<S_PlayerLevelTable>().LevelList.Count(l => l.Level > a.User.Charlevel && l.Exp <= a.User.Charexp);
			if (up == 0)
				return null;
			// A level reached also fills the tank
			a.SetUser("Charlevel", a.User.Charlevel + up, "Fuelvalue", a.User.Fuelvalue + up * (int)w.Rule("LevelUpFuel"), "Cash", a.User.Cash + up * (long)w.Rule("LevelUpCash"), "Fueltime", 0.0);
			return New<LevelUpInfo>("Level", a.User.Charlevel, "FuelMax", a.User.Fuelvalue, "Cash", up * (int)w.Rule("LevelUpCash"));
		}

		// The main screen's own state of an account: properties (daily quest, attendance) and quests, in its user data
		private static readonly string[] DailySteps = { "DQUEST_RACE", "DQUEST_DATE", "DQUEST_PARTSUP" };

		private static CharProperty Prop(Account a, string name) =>
			a.Rest.PropertySet.PropertyList.FirstOrDefault(p => p.PropertyName == name) ?? New<CharProperty>("PropertyName", name);

		private static void SetProp(Account a, CharProperty p) =>
			a.Rest = With(a.Rest, "PropertySet", New<CharPropertySet>("Property", a.Rest.PropertySet.PropertyList.Where(x => x.PropertyName != p.PropertyName).Append(p)));

		private static QuestInfo Quest(Account a, QuestInfo q) =>
			a.Rest.QuestSet.QuestList.FirstOrDefault(x => x.Girlid == q.Girlid && x.Questtype == q.Questtype);

		/// <summary>Puts quest q in the place of old (null takes old out).</summary>
		private static void PutQuest(Account a, QuestInfo old, QuestInfo q) =>
			a.Rest = With(a.Rest, "QuestSet", New<QuestSet>("Quest", a.Rest.QuestSet.QuestList.SelectMany(x => x == old ? (q == null ? new QuestInfo[0] : new[] { q }) : new[] { x })));

		/// <summary>Opens (state bit 0 cleared) the account's locked date places whose UnlockCond, a player level, it has reached.</summary>
		private static void OpenPlaces(Account a) =>
			a.Rest = With(a.Rest, "DateZone", With(a.Rest.DateZone, "Place", a.Rest.DateZone.PlaceList.Select(p =>
				(p.State & 1) != 0 && p.UnlockCond <= a.User.Charlevel ? With(p, "State", p.State & ~1) : p)));

		/// <summary>What an achievement's Condition counts on the account: 101 the races won (a clear record), 201 the cars owned.</summary>
		private static readonly Dictionary<int, Func<Account, int>> AchievementCounts = new Dictionary<int, Func<Account, int>> {
			[101] = a => a.Zones.Sum(z => z.RaceList.Count(r => r.ClearRec.Flag > 0)),
			[201] = a => a.Cars.Count,
		};

		/// <summary>
		/// The progress of the achievements not reached yet (State 1, or none) whose condition is counted: the count
		/// (up to the goal, Value1), reached (State 2, its reward waiting) at the goal. The states that changed.
		/// </summary>
		private static List<MyMemoryState> Achievements(World w, Account a)
		{
			List<MyMemoryState> changed = new List<MyMemoryState>();
			foreach (S_Achievement s in w.Table<S_AchievementTable>().AchievementList) {
				MyMemoryState st = a.Rest.MyMemorySet.MemoryList.FirstOrDefault(x => x.Id == s.Index);
				Func<Account, int> count;
				if (!AchievementCounts.TryGetValue(s.Condition, out count) || (st != null && st.State != (int)E_MemoryState.Get))
					continue;
				int n = Math.Min(count(a), s.Value1);
				if (st != null && st.Count == n && n < s.Value1)
					continue;
				changed.Add(New<MyMemoryState>("Id", s.Index, "Count", n, "State", (int)(n < s.Value1 ? E_MemoryState.Get : E_MemoryState.DisplayRewardButton)));
				a.Rest = With(a.Rest, "MyMemorySet", New<MyMemorySet>("Memory", a.Rest.MyMemorySet.MemoryList.Where(x => x.Id != s.Index).Append(changed.Last()).OrderBy(x => x.Id)));
			}
			return changed;
		}

		/// <summary>
		/// At login: on a new day the daily quest starts again (DQUEST 1, its steps 0, Tvalue the end of the
		/// day) and the event buffs run to the end of the day; the attendance counts the day (ATTEND: days in the round of AttendDays, Tvalue the day)
		/// and gives AttendItemNum of the item AttendItem, and the day's free fight tickets up to their number
		/// (VConst fightRaceDailyFreeTicket); the DayGifts of that day, else null.
		/// </summary>
		private static DayGifts NewDay(World w, Account a)
		{
			double day = Math.Floor(World.Now / 86400);
			if (Prop(a, "DQUEST").Tvalue <= World.Now) {
				SetProp(a, With(Prop(a, "DQUEST"), "Nvalue", 1, "Tvalue", (day + 1) * 86400));
				foreach (string n in DailySteps)
					SetProp(a, With(Prop(a, n), "Nvalue", 0));
				// The event races' tries of the day start again
				foreach (RaceZoneInfo z in w.NewUser.RaceZones.RaceZoneList.Where(z => z.LeftTryCount > 0 && a.Zone(z.ZoneId) != null))
					a.Put(With(a.Zone(z.ZoneId), "LeftTryCount", z.LeftTryCount));
				if (a.Rest.HasEventdata)
					a.Rest = With(a.Rest, "Eventdata", New<EventDatas>("EventData", a.Rest.Eventdata.EventDataList.Select(e => With(e, "EventTime", (day + 1) * 86400))));
			}
			CharProperty at = Prop(a, "ATTEND");
			if (at.Tvalue >= day)
				return null;
			SetProp(a, at = With(at, "Nvalue", at.Nvalue % Math.Max(1, (int)w.Rule("AttendDays")) + 1, "Tvalue", day));
			a.SetUser("FightTicket", Math.Max(a.User.FightTicket, (int)VConst(w, "fightRaceDailyFreeTicket")));
			int item = (int)w.Rule("AttendItem");
			return New<DayGifts>("DayCount", at.Nvalue, "ItemInfo", item == 0 ? null : new[] { With(Give(a, item, Math.Max(1, (int)w.Rule("AttendItemNum"))), "StackNum", Math.Max(1, (int)w.Rule("AttendItemNum"))) });
		}

		/// <summary>One more step of the daily quest (DailySteps); all at their VConst NAME_MAX, as its popup reads them, make it completable (DQUEST 2).</summary>
		private static void DailyStep(World w, Account a, string name)
		{
			if (Prop(a, "DQUEST").Nvalue != 1)
				return;
			SetProp(a, With(Prop(a, name), "Nvalue", Prop(a, name).Nvalue + 1));
			if (DailySteps.All(n => Prop(a, n).Nvalue >= VConst(w, n + "_MAX")))
				SetProp(a, With(Prop(a, "DQUEST"), "Nvalue", 2));
		}

		/// <summary>Coin for one: a part by its grade and level, an item by its own price.</summary>
		private static int SellPrice(World w, ItemInfo it)
		{
			S_Part p = Part(w, it.Itemtype);
			return p != null ? PartLevel(w, p, it.ItemLevel)?.SellPrice ?? 0 : ItemType(w, it.Itemtype)?.SellPrice ?? 0;
		}

		private static int UnequipCost(World w, ItemInfo it) => (int)w.Rule("UnequipCoin") * (Part(w, it.Itemtype)?.Grade ?? 0);

		private static int FreePartSlots(World w, Account a) => a.User.PartsSlotNum - a.Items.Count(x => x.Equipindex <= 0 && Part(w, x.Itemtype) != null);

		// The game's table look-ups keep the last entry of an id
		private static S_Part Part(World w, int itemtype) => w.Table<S_ItemTable>().PartList.LastOrDefault(x => x.Id == itemtype);
		private static S_Item ItemType(World w, int itemtype) => w.Table<S_ItemTable>().ItemList.LastOrDefault(x => x.Id == itemtype);
		private static S_PartLevel PartLevel(World w, S_Part p, int level) => w.Table<S_ItemTable>().PartLevelList.FirstOrDefault(x => x.Grade == p.Grade && x.Level == level);

		/// <summary>A part's figures at a level, as the parts screen works them out (its constants 0.13 and 0.172).</summary>
		private static CarAttributes PartAttributes(S_Part p, int level)
		{
			float f = 0.13f * (level - 1) * (1f - (p.Grade - 1) * 0.172f);
			return Each(p.Attributes, v => (int)Math.Floor(v + v * f));
		}

		/// <summary>The car with the bonuses (effect type 4) of the part sets on it: a set's total for that many pieces, split by its type's ratios.</summary>
		private static CarInfo SetEffects(World w, Account a, CarInfo car)
		{
			S_Cars t = w.Table<S_Cars>();
			List<CarEffect> effects = car.CarEffectList.Where(e => e.EType != 4).ToList();
			foreach (IGrouping<int, S_Part> set in a.Items.Where(x => x.Equipcarid == car.Carid && x.Equipindex > 0).Select(x => Part(w, x.Itemtype))
				.Where(p => p != null && p.HasSetid).GroupBy(p => p.Setid)) {
				S_SetEffect s = t.SetEffectList.FirstOrDefault(x => x.Id == set.Key);
				S_SetEffectType r = t.SetEffectTypeList.FirstOrDefault(x => x.Id == set.Key);
				int n = set.Count(), total = s == null || n < 2 ? 0 : n == 2 ? s.SetEffectValue2 : n == 3 ? s.SetEffectValue3 : s.SetEffectValue4;
				if (total > 0 && r != null)
					effects.Add(New<CarEffect>("EId", set.Key, "EType", 4, "ESet", n, "EAttr", New<CarAttributes>("AttribMaxSpd", (int)(total * r.AttribMaxSpd),
						"AttribAcc", (int)(total * r.AttribAcc), "AttribStability", (int)(total * r.AttribStability), "AttribDrift", (int)(total * r.AttribDrift))));
			}
			a.Put(car = With(car, "CarEffect", effects));
			return car;
		}

		/// <summary>Adds amount of an item type, a part each at level 1 (parts don't stack).</summary>
		private static ItemInfo[] Give(World w, Account a, int itemtype, int amount)
		{
			S_Part p = Part(w, itemtype);
			if (p == null)
				return new[] { Give(a, itemtype, amount) };
			ItemInfo[] given = new ItemInfo[amount];
			for (int i = 0; i < amount; i++)
				a.Put(given[i] = New<ItemInfo>("Itemid", a.NewItemId(), "Itemtype", itemtype, "Pos", NewPos(a), "ItemLevel", 1, "Attributes", PartAttributes(p, 1)));
			return given;
		}

		/// <summary>The game keeps one item a place (ItemInfo.Pos).</summary>
		private static int NewPos(Account a) => a.Items.Count == 0 ? 1 : a.Items.Max(x => x.Pos) + 1;

		private static Cost SlotCost(World w, CarInfo car) => New<Cost>("Coin", (int)w.Rule("SlotCoin") * (car.SlotNum + 1));

		private static double VConst(World w, string name) =>
			w.Table<VConstTable>().VconstList.Where(v => v.Name == name && v.ValueCount > 0).Select(v => v.GetValue(0)).FirstOrDefault();

		private static int Grade(World w, CarInfo car) => car.HasGrade ? car.Grade : w.Table<S_Cars>().CarList.First(s => s.Id == car.Cartype).Grade;

		/// <summary>The exp a car's level takes (0 past the table's end).</summary>
		private static int LevelExp(World w, CarInfo car) =>
			w.Table<S_Cars>().CarLevelList.Where(l => l.Grade == Grade(w, car) && l.Level == car.UpgradeLevel).Select(l => l.CarExp).FirstOrDefault();

		/// <summary>Exp a source car gives an upgrade: UpgradeExp a grade, half again for the same model.</summary>
		private static int[] UpgradeExp(World w, CarInfo car, CarInfo src)
		{
			int exp = (int)w.Rule("UpgradeExp") * Grade(w, src);
			return new[] { exp, car.Cartype == src.Cartype ? exp / 2 : 0 };
		}

		/// <summary>A car that may go: owned, not the one in use, not locked.</summary>
		private static bool Spare(Account a, CarInfo car) => car != null && car.Carid != a.User.Currentcar && !car.IsLocked;

		/// <summary>Takes the cars away, and the parts they wear off them; gives the parts back.</summary>
		private static List<ItemInfo> Remove(Account a, IEnumerable<CarInfo> cars)
		{
			List<ItemInfo> off = new List<ItemInfo>();
			foreach (CarInfo car in cars) {
				a.Cars.RemoveAll(x => x.Carid == car.Carid);
				foreach (ItemInfo it in a.Items.Where(x => x.Equipcarid == car.Carid).ToList()) {
					a.Put(With(it, "Equipcarid", 0, "Equipindex", 0));
					off.Add(a.Item(it.Itemid));
				}
			}
			return off;
		}

		/// <summary>The track of a match's race: MatchTrack in the theme MatchTheme.</summary>
		private static TrackInfo MatchTrack(World w) => New<TrackInfo>("TrackId", (int)w.Rule("MatchTrack"), "Thema", (int)w.Rule("MatchTheme"));

		private static RaceInfo Race(Account a, int zoneid, int raceid)
		{
			RaceZoneInfo z = a.Zone(zoneid);
			return z == null ? null : z.RaceList.FirstOrDefault(r => r.RaceId == raceid);
		}

		/// <summary>Keeps tutorial steps done (bits of Completion) that the game leaves to the server: the step of
		/// the tutorial whose last action the request is.</summary>
		private static void Step(Account a, long steps) => a.SetUser("Completion", a.User.Completion | steps);

		/// <summary>The tutorial race is a story race once its step is done.</summary>
		private static void EndTutorialRace(Account a)
		{
			if ((a.User.Completion & (long)EnumCompletion.TUTORIAL_RACESTART) != 0)
				a.Zones = a.Zones.Select(z => With(z, "Race", z.RaceList.Select(r => With(r, "IsTutorialRace", false)))).ToList();
		}

		/// <summary>
		/// Counts a won race in its zone: the race after it opens; the zone's progress is the share of
		/// its races won, and a story zone done (progress 100, which the game reads as startable; not an
		/// event zone, which has its time) opens the next locked zone (given in opened, else null).
		/// </summary>
		private static RaceZoneInfo Clear(Account a, int zoneid, RaceInfo race, out RaceZoneInfo opened)
		{
			opened = null;
			RaceZoneInfo z = a.Zone(zoneid);
			if (z == null || race == null)
				return z;
			// State bit 2: cleared, as the race cells read it; the race of the next RaceIndex loses its
			// lock (bit 8, whose notice asks to win this one: "Win race 1-3 first" on 1-4)
			race = With(race, "ClearRec", New<ClearInfo>("Flag", 1, "Grade", race.ClearRec.Grade + 1), "State", race.State | 2);
			List<RaceInfo> races = z.RaceList.Select(r => r.RaceId == race.RaceId ? race : r.RaceIndex != race.RaceIndex + 1 ? r
				: With(r, "State", r.State & ~(int)RaceInfo.Types.EnumRaceState.RACE_LOCKED)).ToList();
			z = With(z, "Race", races, "ClearCount", z.ClearCount + 1, "CurrentPoint", z.CurrentPoint + race.WinPoint, "DeltaProgress", race.WinPoint,
				"Progress", 100 * races.Count(r => r.ClearRec.Flag > 0) / races.Count);
			a.Put(z);
			opened = z.Progress < 100 || z.HasExpireTime ? null : a.Zones.SkipWhile(x => x.ZoneId != zoneid).FirstOrDefault(x => x.Locked);
			if (opened != null)
				a.Put(opened = With(opened, "Locked", false));
			return z;
		}

		/// <summary>
		/// The event zones on the server's clock: each one's rewards by its points (the S_EventRaceReward
		/// of its area, state 1 when reached); a zone whose time has passed closes (time 0, "ready" to the
		/// game) with the rewards it reached waiting to be received.
		/// </summary>
		private static void Events(World w, Account a)
		{
			foreach (RaceZoneInfo z in a.Zones.Where(x => x.HasExpireTime).ToList()) {
				RaceZoneInfo e = With(z, "RewardInfo", w.Table<S_BattleTable>().EventRaceRewardList.Where(r => r.ZoneId == z.ZoneId + 50000)
					.Select(r => New<EventRaceRewardInfo>("RewardId", r.RewardId, "State", r.Point <= z.CurrentPoint ? 1 : 0)));
				if (z.ExpireTime > 0 && z.ExpireTime <= World.Now)
					e = With(e, "ExpireTime", 0.0, "RewardToReceive", e.RewardInfoList.Where(r => r.State == 1));
				a.Put(e);
			}
		}

		// The weekly race: this week's leagues and their rounds are the seed's (user.WraceSet), each
		// account's records its own (MyWRaceRec: the best time of a race id), ranked over the accounts

		/// <summary>
		/// The week now (a week the rule WRaceWeek, in seconds): once one has ended, the ranking of its
		/// records becomes each racer's result, its reward waiting, and the records start again.
		/// </summary>
		private static void Week(World w)
		{
			if (w.WRaceEnd > World.Now)
				return;
			if (w.WRaceEnd > 0) {
				WRaceSet last = Ranking(w);
				Dictionary<Account, MyWRaceRec> places = w.Accounts.Values.Where(x => x.Rest.MyWRaceRec.MyRankCount > 0).ToDictionary(a => a, a => Mine(w, a));
				foreach (KeyValuePair<Account, MyWRaceRec> p in places)
					p.Key.Rest = With(p.Key.Rest, "WraceResult", last, "MyWRaceResult", p.Value, "MyWRaceRec", new MyWRaceRec());
			}
			double week = Math.Max(1, w.Rule("WRaceWeek"));
			w.WSeason = (int)Math.Floor(World.Now / week);
			w.WRaceEnd = (w.WSeason + 1) * week;
		}

		/// <summary>The records of a race id, the fastest first.</summary>
		private static List<KeyValuePair<Account, float>> Times(World w, int id) =>
			w.Accounts.Values.SelectMany(a => a.Rest.MyWRaceRec.MyRankList.Where(r => r.WRaceId == id).Select(r => new KeyValuePair<Account, float>(a, r.TimeRecord)))
				.OrderBy(t => t.Value).ToList();

		/// <summary>This week's races, each with its ranking.</summary>
		private static WRaceSet Ranking(World w) =>
			New<WRaceSet>("EndDate", w.WRaceEnd, "WSeasonId", w.WSeason, "WRace", w.NewUser.WraceSet.WRaceList.Select(r => With(r, "WSeasonId", w.WSeason,
				"Rank", Times(w, r.WRaceId).Select((t, i) => New<WRank>("UserName", t.Key.User.Charname, "TimeRecord", t.Value, "Rank", i + 1, "Visit", Visit(t.Key))))));

		/// <summary>An account's place in each race of the week (a race it has no record of: the race id alone).</summary>
		private static MyWRaceRec Mine(World w, Account a) =>
			New<MyWRaceRec>("MyRank", w.NewUser.WraceSet.WRaceList.Select(r => {
				List<KeyValuePair<Account, float>> times = Times(w, r.WRaceId);
				int i = times.FindIndex(t => t.Key == a);
				return i < 0 ? New<MyWRank>("WRaceId", r.WRaceId)
					: New<MyWRank>("WRaceId", r.WRaceId, "TimeRecord", times[i].Value, "Rank", i + 1, "RankPercent", (i + 1f) / times.Count);
			}));

		/// <summary>Keeps a better time of a race id; once every round of a league (id league*10+round) has a
		/// time, the league's record is their sum.</summary>
		private static void Record(World w, Account a, int id, float time)
		{
			List<MyWRank> recs = a.Rest.MyWRaceRec.MyRankList.ToList();
			MyWRank old = recs.FirstOrDefault(r => r.WRaceId == id);
			if (old != null && old.TimeRecord <= time)
				return;
			recs.Remove(old);
			recs.Add(New<MyWRank>("WRaceId", id, "TimeRecord", time));
			WRace league = w.NewUser.WraceSet.WRaceList.FirstOrDefault(r => r.WRaceChildList.Contains(id));
			if (league != null) {
				List<MyWRank> rounds = recs.Where(r => league.WRaceChildList.Contains(r.WRaceId)).ToList();
				recs.RemoveAll(r => r.WRaceId == league.WRaceId);
				if (rounds.Count == league.Cnt)
					recs.Add(New<MyWRank>("WRaceId", league.WRaceId, "TimeRecord", rounds.Sum(r => r.TimeRecord)));
			}
			a.Rest = With(a.Rest, "MyWRaceRec", New<MyWRaceRec>("MyRank", recs));
		}

		private static VisitInfo Visit(Account b) => New<VisitInfo>("UserInfo", New<UserInfo>("Charname", b.User.Charname));

		private static Account Find(World w, FriendInfo f)
		{
			Account b;
			return w.Accounts.TryGetValue(f.UserId.Charid, out b) ? b : null;
		}

		private static FriendInfo Friend(Account b, Account me)
		{
			double t;
			return New<FriendInfo>("UserId", New<UserId>("Charid", b.Id), "Charlevel", b.User.Charlevel, "Charname", b.User.Charname,
				"CarInfo", b.Car(b.User.Currentcar), "MainGirl", b.User.MainGirl, "LastLoginTime", b.LastLogin,
				"TotalFamiliarity", b.Girls.Sum(g => g.Familiarity), "GiftCoolTime", me.GiftTime.TryGetValue(b.Id, out t) ? t : 0.0,
				"State", b.Online != null ? 1 : 0, "Visit", Visit(b));
		}

		/// <summary>The gifts given today: the count starts again each day.</summary>
		private static int GiveCount(Account a)
		{
			int day = (int)(World.Now / 86400);
			if (a.GiveDay != day)
				a.SetUser("GiveCount", 0);
			a.GiveDay = day;
			return a.User.GiveCount;
		}

		private static IEnumerable<FriendInfo> Friends(World w, Account me, IEnumerable<string> ids) =>
			ids.Where(w.Accounts.ContainsKey).Select(id => Friend(w.Accounts[id], me));

		private static bool NameFree(World w, string name) => name.Length > 0 && !w.Accounts.Values.Any(x => x.User.Charname == name);

		// World tour: a season is a calendar month of the server clock (SeasonId counts the months); tiers go
		// from 5 up to 1 by rank points, 6 is unranked until the placement races (WorldTourPlacement) are run.

		/// <summary>
		/// The account's world tour of this season: a record of an earlier season with races becomes the
		/// result whose reward waits (WorldTourResult, MyWorldTourResult) and a new record starts unranked
		/// (a seeded racer's record, of no season yet, is kept).
		/// </summary>
		private static void Tour(World w, Account a)
		{
			DateTime now = DateTime.UtcNow, month = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc);
			WorldTourInfo season = New<WorldTourInfo>("IsPreSeason", w.Rule("WorldTourPreSeason") > 0 ? (object)true : null, "Month", now.Month,
				"Year", now.Year, "Season", 1, "SeasonId", now.Year * 12 + now.Month - 1, "EndDate", (int)(World.Now + (month.AddMonths(1) - now).TotalSeconds));
			WorldTourRecord r = a.Rest.MyWorldTour;
			if (!a.Rest.HasMyWorldTour || a.Rest.WorldTour.SeasonId != 0 && a.Rest.WorldTour.SeasonId != season.SeasonId) {
				WorldTourInfo old = a.Rest.WorldTour;
				if (r.WinCount + r.LoseCount > 0)
					a.Rest = With(a.Rest, "MyWorldTourResult", r, "WorldTourResult", New<WorldTourResult>("IsPreSeason", Opt(old.HasIsPreSeason, old.IsPreSeason),
						"Month", old.Month, "Year", old.Year, "Season", old.Season));
				r = New<WorldTourRecord>("RankTier", 6, "RankTierGrade", (int)w.Rule("WorldTourPlacement"));
			}
			a.Rest = With(a.Rest, "WorldTour", season, "MyWorldTour", Ranked(w, a, r));
		}

		/// <summary>
		/// The record's rank points besides the races' (appeal: the passenger's familiarity, performance: the
		/// car's figures, each over WorldTourPointDiv), its tier once placed (WorldTourTierStep points a tier up
		/// from 5) and grade in the tier (WorldTourGradePoint points a grade), the tries its tickets leave and
		/// the cash of a try's tickets.
		/// </summary>
		private static WorldTourRecord Ranked(World w, Account a, WorldTourRecord r)
		{
			CarAttributes car = a.Car(a.User.Currentcar)?.Attributes ?? new CarAttributes();
			int div = Math.Max(1, (int)w.Rule("WorldTourPointDiv")), need = Math.Max(1, (int)VConst(w, "fightRaceNeededTicket"));
			r = With(r, "CharmPoint", (a.Girl(a.User.PassengerGirl)?.Familiarity ?? 0) / div,
				"CarPoint", (car.AttribMaxSpd + car.AttribAcc + car.AttribStability + car.AttribDrift) / div,
				"LeftTry", a.User.FightTicket / need, "TryCost", New<Cost>("Cash", (long)w.Rule("FightTicketCash") * need));
			if (r.RankTier == 6)
				return r;
			int points = r.PvpPoint + r.CharmPoint + r.CarPoint, step = Math.Max(1, (int)w.Rule("WorldTourTierStep")), up = Math.Min(4, points / step);
			return With(r, "RankTier", 5 - up, "RankTierGrade", 1 + (points - up * step) / Math.Max(1, (int)w.Rule("WorldTourGradePoint")));
		}

		/// <summary>The drifts among a race's actions (graded miss to perfect), in order.</summary>
		private static List<RaceAction> Shifts(RaceActionList actions) =>
			actions.ActionList.Where(x => x.Action >= (int)RaceActionType.RAT_MISS_SHIFT && x.Action <= (int)RaceActionType.RAT_PERFECT_SHIFT).ToList();

		/// <summary>A car's figures as its race runs them (FinalAttr): its own, its mastery's, its part sets' and its parts'.</summary>
		private static CarAttributes Final(Account a, CarInfo car)
		{
			List<CarAttributes> all = new[] { car.Attributes, car.MasteryAttr }.Concat(car.CarEffectList.Select(e => e.EAttr))
				.Concat(a.Items.Where(x => x.Equipcarid == car.Carid && x.Equipindex > 0).Select(x => x.Attributes)).ToList();
			return New<CarAttributes>("AttribMaxSpd", all.Sum(x => x.AttribMaxSpd), "AttribAcc", all.Sum(x => x.AttribAcc),
				"AttribStability", all.Sum(x => x.AttribStability), "AttribDrift", all.Sum(x => x.AttribDrift), "AttribCommon", all.Sum(x => x.AttribCommon));
		}

		/// <summary>
		/// An opponent's top speed in a race, in m/s: the limit the game's race model puts on it for his
		/// figure (his top speed on the straights, his stability in the drifts), a share of 2500 of the way
		/// between the model's limits in km/h.
		/// </summary>
		private static float TopSpeed(int figure, double from, double to) => (float)((from + (to - from) * figure / 2500d) / 3.6);

		/// <summary>The count of each grade of the drifts.</summary>
		private static IEnumerable<RaceAction> Counts(List<RaceAction> shifts) =>
			shifts.GroupBy(x => x.Action).Select(g => New<RaceAction>("Action", g.Key, "Count", g.Count()));

		/// <summary>
		/// A world tour race run against the match's opponent: won or lost by the times (a withdrawal loses),
		/// the match's rank points won or lost, its sponsor bonus paid on a win, the racer's start and drift
		/// counts, a placement race counted, the race kept in the history.
		/// </summary>
		private static WorldTourRecord TourRace(World w, Account a, MsgBattleMatchResult match, RaceActionList opponent, MsgBattleResultReq m, bool win, RaceActionList record)
		{
			WorldTourRecord r = a.Rest.MyWorldTour;
			RacerStat s = r.BackupRacerStat;
			IList<RaceAction> acts = m.RaceAction.ActionList;
			Func<RaceActionType, int> count = t => acts.Count(x => x.Action == (int)t);
			CarAttributes opp = match.OpponentCarInfo.Attributes;
			int bonus = win ? match.MatchReward.SponsorBonus : 0, points = win ? match.MatchReward.WinRacePoint : -Math.Min(r.PvpPoint, match.MatchReward.LoseRacePoint);
			a.SetUser("Coin", a.User.Coin + bonus);
			TourResult race = New<TourResult>("Result", win ? 1 : 2, "TourType", match.MatchTourType, "DeltaSponsorBonus", bonus, "DeltaPvpPoint", points,
				"OppUserId", match.OpponentUserInfo, "OpponentRankTier", match.OpponentRecord.RankTier,
				"OpponentCarInfo", With(match.OpponentCarInfo, "Attributes", With(opp, "Total", opp.AttribMaxSpd + opp.AttribAcc + opp.AttribStability + opp.AttribDrift)),
				"Visit", New<VisitInfo>("UserInfo", New<UserInfo>("Charname", match.OpponentUserInfo.Charname)),
				"TourDate", World.Now, "MyCarInfo", a.Car(a.User.Currentcar), "MyActionlist", record, "MyTimeRecord", m.TimeRecord,
				"OppActionlist", New<RaceActionList>("Action", Counts(Shifts(opponent))), "OppTimeRecord", m.OpponentTimeRecord);
			bool placed = r.RankTier == 6 && r.RankTierGrade <= 1;
			r = With(r, "PvpPoint", r.PvpPoint + points, "SponsorBonus", r.SponsorBonus + bonus, "WinCount", r.WinCount + (win ? 1 : 0),
				"LoseCount", r.LoseCount + (win ? 0 : 1), "RankTier", placed ? 5 : r.RankTier, "RankTierGrade", r.RankTier == 6 ? r.RankTierGrade - 1 : r.RankTierGrade,
				"BackupRacerStat", New<RacerStat>("StartCnt", s.StartCnt + 1, "PerfectStartCnt", s.PerfectStartCnt + Math.Min(1, count(RaceActionType.RAT_START_BOOST)),
					"DriftActionCnt", s.DriftActionCnt + record.ActionList.Sum(x => x.Count), "MissCnt", s.MissCnt + count(RaceActionType.RAT_MISS_SHIFT),
					"BadCnt", s.BadCnt + count(RaceActionType.RAT_BAD_SHIFT), "GoodCnt", s.GoodCnt + count(RaceActionType.RAT_GOOD_SHIFT),
					"GreatCnt", s.GreatCnt + count(RaceActionType.RAT_GREAT_SHIFT), "PerfectCnt", s.PerfectCnt + count(RaceActionType.RAT_PERFECT_SHIFT)),
				"TourHistory", New<TourHistory>("TourResult", new[] { race }.Concat(r.TourHistory.TourResultList), "Version", r.TourHistory.Version + 1));
			a.Rest = With(a.Rest, "MyWorldTour", r = Ranked(w, a, r));
			return r;
		}

		private static readonly HashSet<Type> beforeLogin = new HashSet<Type> {
			typeof(MsgSyncTime), typeof(MsgJoinInReq), typeof(MsgSignInReq), typeof(MsgAuthReq), typeof(MsgLoginReq),
			typeof(MsgReconnectReq), typeof(MsgReloginReq), typeof(MsgPrevLoginInfoReq), typeof(MsgPingAns) };

		/// <summary>The messages that answer msg, in order.</summary>
		public static List<IMessageLite> Answer(World w, Connection c, IMessageLite msg)
		{
			List<IMessageLite> o = new List<IMessageLite>();
			Account a = c.Account;
			if (a == null && !beforeLogin.Contains(msg.GetType())) {
				o.Add(New<MsgError>("ErrorCode", 1, "ErrorText", "not logged in"));
				return o;
			}
			switch (msg) {
			// Hand-shake and accounts
			case MsgSyncTime m:
				o.Add(New<MsgSyncTime>("LocalTime", m.LocalTime, "GlobalTime", World.Now, "Index", m.Index));
				break;
			case MsgJoinInReq m:
				if (m.Accountid.Length == 0 || m.Passwd.Length == 0)
					o.Add(New<MsgJoinInAns>("Result", Fail));
				else if (w.Accounts.ContainsKey(m.Accountid))
					o.Add(New<MsgJoinInAns>("Result", (int)Result.E_DUPLICATED_ID));
				else {
					Account n = w.Join(m.Accountid, m.Passwd, m.Username);
					o.Add(New<MsgJoinInAns>("Result", OK, "AuthString", n.AuthString, "Accountid", n.Id));
				}
				break;
			case MsgSignInReq m: {
				Account n;
				if (w.Accounts.TryGetValue(m.Accountid, out n) && n.Passwd == m.Passwd) {
					n.AuthString = World.NewToken();
					o.Add(New<MsgSignInAns>("Result", OK, "AuthString", n.AuthString, "Accountid", n.Id));
				} else {
					// The game keeps whatever id comes back: an empty one leaves it signed out.
					o.Add(New<MsgSignInAns>("Result", Fail, "AuthString", "", "Accountid", ""));
				}
				break;
			}
			case MsgAuthReq m: {
				Account n;
				bool ok = w.Accounts.TryGetValue(m.Accountid, out n) && n.AuthString == m.AuthString;
				o.Add(New<MsgAuthAns>("Result", ok ? OK : Fail, "Accountid", ok ? n.Id : ""));
				break;
			}
			case MsgLoginReq m: {
				Account n = null;
				if (m.AuthType == 3) {
					// Platform login: the member number is the account, made on first sight.
					string no = m.HspLogin.MemberNo;
					n = w.Accounts.Values.FirstOrDefault(x => x.MemberNo == no) ?? w.Join("member" + no, null, "Guest" + no);
					n.MemberNo = no;
				} else {
					w.Accounts.TryGetValue(m.Accountid, out n);
				}
				if (n == null) {
					o.Add(New<MsgLoginAns>("Result", Fail));
					break;
				}
				c.Account = n;
				n.Online = c;
				n.LastLogin = World.Now;
				EndTutorialRace(n);
				GiveCount(n);
				// The game takes result 0 as a good login.
				o.Add(New<MsgLoginAns>("Result", 0, "SessionInfo", New<SessionInfo>("Accountid", n.Id), "DeviceSetting", w.Device));
				DayGifts gift = NewDay(w, n);
				Achievements(w, n);
				OpenPlaces(n);
				Events(w, n);
				Week(w);
				Tour(w, n);
				o.Add(With(n.UserData(), "Daygift", gift, "WraceSet", Ranking(w), "MyWRaceRec", Mine(w, n)));
				break;
			}
			case MsgReconnectReq m: {
				Account n;
				if (w.Accounts.TryGetValue(m.SessionInfo.Accountid, out n)) {
					c.Account = n;
					n.Online = c;
					o.Add(New<MsgReconnectAns>("Result", 0, "SessionInfo", m.SessionInfo));
				} else {
					o.Add(New<MsgReconnectAns>("Result", 1));
				}
				break;
			}
			case MsgReloginReq m:
				o.Add(new MsgReloginAns());
				break;
			case MsgPrevLoginInfoReq m:
				o.Add(New<MsgPrevLoginInfoAns>("UserInfo", w.Accounts.Values.FirstOrDefault(x => x.MemberNo == m.HspLogin.MemberNo)?.User));
				break;
			case MsgPingAns m:
				break;

			// User settings
			case MsgSetOptionReq m:
				a.SetUser("OptionFlag", m.UserInfo.OptionFlag);
				o.Add(New<MsgSetOptionAns>("UserInfo", a.User));
				break;
			case MsgUpdateCompletionReq m:
				a.SetUser("Completion", a.User.Completion | m.UserInfo.Completion);
				o.Add(New<MsgUpdateCompletionAns>("UserInfo", a.User));
				break;
			case MsgNicknameAvailableCkeckReq m:
				o.Add(New<MsgNicknameAvailableCkeckAns>("Result", NameFree(w, m.Name) ? OK : (int)Result.E_DUPLICATED_ID, "Name", m.Name));
				break;
			case MsgSetNicknameReq m: {
				// A nickname changed once: its completion bit hides the option's button
				bool ok = NameFree(w, m.Name);
				if (ok)
					a.SetUser("Charname", m.Name, "Completion", a.User.Completion | (long)EnumCompletion.Nickname);
				o.Add(New<MsgSetNicknameAns>("Result", ok ? OK : (int)Result.E_DUPLICATED_ID, "UserInfo", a.User));
				break;
			}
			case MsgSelectPassengerReq m:
				if (m.Passenger == 0 || a.Girl(m.Passenger) != null)
					a.SetUser("PassengerGirl", m.Passenger);
				// A passenger chosen ends the passenger tutorial (its opening on race 12, then the choice)
				if (a.Girl(m.Passenger) != null)
					Step(a, (long)EnumCompletion.GIRL_SELECT_TUTORIAL | (long)EnumCompletion.CHECK_PASSANGER);
				o.Add(New<MsgSelectPassengerAns>("UserInfo", a.User));
				break;
			case MsgNotifyReq m: {
				// With the achievements whose progress changed (those reached show their banner)
				List<MyMemoryState> done = Achievements(w, a);
				o.Add(New<MsgNotifyEvent>("UserInfo", a.User, "NotifyInfo", New<NotifyInfo>("InvitationCount", a.Invitations.Count), "MailBox", a.Box(), "PropertySet", a.Rest.PropertySet,
					"Memoryset", done.Count == 0 ? null : New<MyMemorySet>("Memory", done)));
				break;
			}
			case MsgCheatReq m:
				// Developer commands: INITDB starts the account afresh from the seed.
				if (m.Cmd == "INITDB") {
					Account n = w.Join(a.Id, a.Passwd, a.User.Charname);
					n.MemberNo = a.MemberNo;
					c.Account = a = n;
				}
				o.Add(New<MsgCheatAns>("Cmd", m.Cmd, "UserInfo", a.User, "CarInfo", a.Cars, "ItemInfo", a.Items, "GirlMemorySet", a.Rest.GirlMemorySet));
				break;

			// Cars
			case MsgCarListReq m:
				o.Add(New<MsgCarListAns>("Version", m.Version, "CarInfo", w.Table<S_Cars>().CarList.Where(OnSale).Select(s =>
					New<CarInfo>("Cartype", s.Id, "Grade", s.Grade, "SlotNum", s.Slot, "ColorTable", s.ColorTable, "ColorIndex", s.ColorIndex))));
				break;
			case MsgBuyCarReq m: {
				S_Car s = w.Table<S_Cars>().CarList.FirstOrDefault(x => x.Id == m.CarInfo.Cartype);
				if (s == null || !OnSale(s) || a.Cars.Count >= a.User.GarageSize) {
					o.Add(New<MsgBuyCarAns>("Result", Fail));
				} else if (!a.Pay(s.PriceCash, s.PriceCoin)) {
					o.Add(New<MsgBuyCarAns>("Result", (int)(a.User.Cash < s.PriceCash ? Result.E_INSUFFICIENT_CASH : Result.E_INSUFFICIENT_COIN)));
				} else {
					o.Add(New<MsgBuyCarAns>("Result", OK, "CarInfo", NewCar(a, s, m.CarInfo)));
					o.Add(Update(a));
				}
				break;
			}
			case MsgSetCurrentCarReq m: {
				CarInfo car = a.Car(m.CarInfo.Carid);
				if (car != null)
					a.SetUser("Currentcar", car.Carid);
				o.Add(New<MsgSetCurrentCarAns>("Result", car != null ? OK : Fail, "UserInfo", a.User, "CarInfo", One(car)));
				break;
			}
			case MsgExhibitCarReq m: {
				CarInfo car = a.Car(m.CarInfo.Carid);
				if (car != null)
					a.Put(car = With(car, "IsExhibited", m.CarInfo.IsExhibited));
				o.Add(New<MsgExhibitCarAns>("Result", car != null ? OK : Fail, "CarInfo", car));
				break;
			}
			case MsgCustomizeCarReq m: {
				// A new plate costs grade x grade x 200 coin of the car type, as the customize screen
				// shows; the screen takes 1 as done.
				List<CarInfo> done = new List<CarInfo>();
				int r = Fail;
				foreach (CarInfo ci in m.CarInfoList) {
					CarInfo car = a.Car(ci.Carid);
					if (car == null)
						continue;
					int grade = w.Table<S_Cars>().CarList.First(s => s.Id == car.Cartype).Grade;
					if (ci.HasPlateName && !a.Pay(0, grade * grade * 200)) {
						r = (int)Result.E_INSUFFICIENT_COIN;
						continue;
					}
					a.Put(car = Take(car, ci, "ColorIndex", "DecalIndex", "PlateName", "ColorTable"));
					done.Add(car);
				}
				o.Add(New<MsgCustomizeCarAns>("Result", done.Count > 0 ? 1 : r, "UserInfo", a.User, "CarInfo", done));
				break;
			}
			case MsgCarSlotCostReq m: {
				CarInfo car = a.Car(m.CarInfo.Carid);
				o.Add(car == null ? New<MsgCarSlotCostAns>("Result", Fail) : New<MsgCarSlotCostAns>("Result", OK, "Cost", SlotCost(w, car), "CarInfo", car));
				break;
			}
			case MsgCarSlotOpenReq m: {
				CarInfo car = a.Car(m.CarInfo.Carid);
				Cost cost = car == null ? null : SlotCost(w, car);
				if (car == null || !a.Pay(cost.Cash, cost.Coin)) {
					o.Add(New<MsgCarSlotOpenAns>("Result", car == null ? Fail : (int)Result.E_INSUFFICIENT_COIN, "UserInfo", a.User));
				} else {
					a.Put(car = With(car, "SlotNum", car.SlotNum + 1));
					o.Add(New<MsgCarSlotOpenAns>("Result", OK, "CarInfo", car, "UserInfo", a.User));
				}
				break;
			}
			case MsgLockCarReq m: {
				CarInfo car = a.Car(m.CarInfo.Carid);
				if (car != null)
					a.Put(car = With(car, "IsLocked", m.CarInfo.IsLocked));
				o.Add(New<MsgLockCarAns>("Result", car != null ? OK : Fail, "CarInfo", car));
				break;
			}
			case MsgUpgradeInfoReq m: {
				// The chance shown: the share of the exp the target's level still takes that the source gives.
				CarInfo car = a.Car(m.TargetCarid), src = a.Car(m.SourceCarid);
				int need = car == null || src == null ? 0 : LevelExp(w, car) - car.CarExp;
				o.Add(New<MsgUpgradeInfoAns>("SuccessChance", need <= 0 ? 0 : Math.Min(100, 100 * UpgradeExp(w, car, src).Sum() / need)));
				break;
			}
			case MsgUpgradeCarReq m: {
				// The source car goes into the target's exp, levels taken from S_CarLevel up to maxUpgradeLevel; the figures of the level.
				CarInfo car = a.Car(m.TargetCarid), src = a.Car(m.SourceCarid);
				int max = (int)VConst(w, "maxUpgradeLevel");
				if (car == null || !Spare(a, src) || car.Carid == src.Carid || car.UpgradeLevel >= max
					|| !a.Pay(0, (int)VConst(w, "carUpgradeCoin") * Grade(w, car))) {
					o.Add(New<MsgUpgradeCarAns>("UserInfo", a.User));
					break;
				}
				int[] exp = UpgradeExp(w, car, src);
				int level = car.UpgradeLevel, have = car.CarExp + exp.Sum();
				for (int need; level < max && (need = LevelExp(w, With(car, "UpgradeLevel", level))) > 0 && have >= need; level++)
					have -= need;
				a.Put(car = With(car, "UpgradeLevel", level, "CarExp", level < max ? have : 0,
					"Attributes", Figures(w.Table<S_Cars>().CarList.First(s => s.Id == car.Cartype), level)));
				Remove(a, new[] { src });
				Step(a, (long)EnumCompletion.INTRCSHOWROOMBIDCARSHOP);
				o.Add(New<MsgUpgradeCarAns>("UserInfo", a.User, "ResultCarInfo", car, "NormalDeltaExp", exp[0], "BonusDeltaExp", exp[1]));
				break;
			}
			case MsgCombineCarReq m: {
				// Two cars of one grade make the target a grade higher, its level back to the first.
				CarInfo car = a.Car(m.TargetCarid), src = a.Car(m.SourceCarid);
				if (car == null || !Spare(a, src) || car.Carid == src.Carid || Grade(w, car) != Grade(w, src)
					|| !a.Pay(0, (int)VConst(w, "carCombineCoin") * Grade(w, car))) {
					o.Add(New<MsgCombineCarAns>("UserInfo", a.User));
					break;
				}
				a.Put(car = With(car, "Grade", Grade(w, car) + 1, "ExpansionLevel", car.ExpansionLevel + 1, "UpgradeLevel", 1, "CarExp", 0,
					"MasteryCapacity", Capacity(Grade(w, car) + 1)));
				Remove(a, new[] { src });
				o.Add(New<MsgCombineCarAns>("ResultCarInfo", car, "UserInfo", a.User));
				break;
			}
			case MsgSellCarReq m: {
				// Sold for the SellPrice of the car type's item; all or none.
				List<CarInfo> cars = (m.HasCarInfo ? new[] { m.CarInfo } : m.MultiCarInfoList).Select(x => a.Car(x.Carid)).ToList();
				if (cars.Count == 0 || !cars.All(x => Spare(a, x))) {
					o.Add(New<MsgSellCarAns>("Result", Fail));
					break;
				}
				Remove(a, cars);
				a.SetUser("Coin", a.User.Coin + cars.Sum(x => w.Table<S_ItemTable>().ItemList.Where(i => i.Id == x.Cartype).Select(i => i.SellPrice).FirstOrDefault()));
				o.Add(New<MsgSellCarAns>("Result", OK, "CarInfo", m.HasCarInfo ? cars[0] : null, "MultiCarInfo", m.HasCarInfo ? null : cars, "UserInfo", a.User));
				break;
			}
			case MsgDisassembleCarReq m: {
				// Each car gives its type's CoreCount in cores (item 61006).
				List<CarInfo> cars = m.CarIDList.Select(a.Car).ToList();
				if (cars.Count == 0 || !cars.All(x => Spare(a, x))) {
					o.Add(new MsgDisassembleCarAns());
					break;
				}
				List<ItemInfo> items = Remove(a, cars);
				items.Add(Give(a, 61006, cars.Sum(x => w.Table<S_Cars>().CarList.First(s => s.Id == x.Cartype).CoreCount)));
				o.Add(New<MsgDisassembleCarAns>("RemovedCarID", m.CarIDList, "ItemInfo", items));
				break;
			}
			case MsgChangeRacePresetReq m: {
				// The presets sent take the places of those of their types (the game keeps the others)
				HashSet<int> types = new HashSet<int>(m.RacePresetSet.RacePresetList.Select(p => p.PresetType));
				a.Rest = With(a.Rest, "RacePresetSet", Take(With(a.Rest.RacePresetSet, "RacePreset", a.Rest.RacePresetSet.RacePresetList.Where(p => !types.Contains(p.PresetType))
					.Concat(m.RacePresetSet.RacePresetList)), m.RacePresetSet, "RacePresetNormal1Name", "RacePresetNormal2Name", "RacePresetNormal3Name"));
				o.Add(New<MsgChangeRacePresetAns>("RacePresetSet", a.Rest.RacePresetSet));
				break;
			}

			// Parts and items
			case MsgEquipPartsReq m: {
				// On a car slot (from 1) or off (car 0); the part that comes off pays its unequip price.
				ItemInfo it = a.Item(m.Itemid);
				S_Part p = it == null ? null : Part(w, it.Itemtype);
				CarInfo car = a.Car(m.Equipcarid);
				S_Car type = car == null ? null : w.Table<S_Cars>().CarList.FirstOrDefault(x => x.Id == car.Cartype);
				ItemInfo off = m.Equipcarid == 0 ? it : a.Items.FirstOrDefault(x => x.Equipcarid == m.Equipcarid && x.Equipindex == m.Equipindex && x.Itemid != m.Itemid);
				bool ok = p != null && (m.Equipcarid == 0 ? it.Equipindex > 0 && FreePartSlots(w, a) > 0
					: type != null && p.Grade <= type.Grade && m.Equipindex >= 1 && m.Equipindex <= car.SlotNum)
					&& a.Pay(0, off == null ? 0 : UnequipCost(w, off));
				car = a.Car(m.Equipcarid == 0 && it != null ? it.Equipcarid : m.Equipcarid);
				List<ItemInfo> changed = new List<ItemInfo>();
				if (ok) {
					if (off != null && off != it)
						changed.Add(With(off, "Equipcarid", 0, "Equipindex", 0));
					changed.Add(With(it, "Equipcarid", m.Equipcarid, "Equipindex", m.Equipcarid == 0 ? 0 : m.Equipindex));
					changed.ForEach(a.Put);
					if (car != null)
						car = SetEffects(w, a, car);
				}
				o.Add(New<MsgChangeParts>("ItemInfo", changed, "UserInfo", a.User, "CarInfo", car));
				break;
			}
			case MsgSellPartsReq m: {
				// A part on a car is not sold.
				List<ItemInfo> sold = new List<ItemInfo>();
				for (int i = 0; i < m.ItemidList.Count; i++) {
					ItemInfo it = a.Item(m.ItemidList[i]);
					if (it == null || it.Equipindex > 0)
						continue;
					int have = Math.Max(1, it.StackNum);
					int n = Math.Min(have, i < m.ItemcntList.Count && m.ItemcntList[i] > 0 ? m.ItemcntList[i] : have);
					a.SetUser("Coin", a.User.Coin + n * SellPrice(w, it));
					it = With(it, "StackNum", have - n);
					if (it.StackNum == 0)
						a.Items.RemoveAll(x => x.Itemid == it.Itemid);
					else
						a.Put(it);
					sold.Add(it);
				}
				o.Add(New<MsgDeleteParts>("ItemInfo", sold, "UserInfo", a.User));
				break;
			}
			case MsgGetPriceReq m: {
				ItemInfo it = a.Item(m.ItemInfo.Itemid);
				o.Add(New<MsgGetPriceAns>("Cost", New<Cost>("Coin", it == null ? 0 : UnequipCost(w, it))));
				break;
			}
			case MsgCombinePartsReq m: {
				// The materials' exp (their level's MixExp) goes into the part, up to its top level; it
				// costs twice that exp in coin, rounded up to tens, as the parts screen shows.
				ItemInfo it = a.Item(m.Itemid);
				S_Part p = it == null ? null : Part(w, it.Itemtype);
				List<ItemInfo> used = m.ConsumePartsList.Distinct().Where(id => id != m.Itemid).Select(a.Item)
					.Where(x => x != null && x.Equipindex <= 0 && Part(w, x.Itemtype) != null).ToList();
				int exp = used.Sum(x => PartLevel(w, Part(w, x.Itemtype), x.ItemLevel)?.MixExp ?? 0);
				int cost = (exp * 2 + 9) / 10 * 10;
				if (p == null || used.Count == 0 || !a.Pay(0, cost)) {
					o.Add(New<MsgCombinePartsAns>("Result", p == null || used.Count == 0 ? Fail : (int)Result.E_INSUFFICIENT_COIN, "UserInfo", a.User));
					break;
				}
				used.ForEach(x => a.Items.Remove(x));
				int level = it.ItemLevel;
				exp += it.ItemExp;
				for (S_PartLevel l; level < p.LevelMax && (l = PartLevel(w, p, level)) != null && exp >= l.Exp; level++)
					exp -= l.Exp;
				a.Put(it = With(it, "PrevItemLevel", it.ItemLevel, "ItemLevel", level, "ItemExp", level < p.LevelMax ? exp : 0, "Attributes", PartAttributes(p, level)));
				DailyStep(w, a, "DQUEST_PARTSUP");
				// The car without its set bonuses: the game adds those sent to the ones it holds, and a level changes none
				o.Add(New<MsgCombinePartsAns>("Result", OK, "Consumed", used.Select(x => With(x, "StackNum", 0)), "Upgraded", it, "UserInfo", a.User,
					"CarInfo", a.Car(it.Equipcarid)?.ToBuilder().ClearCarEffect().Build(), "PropertySet", a.Rest.PropertySet));
				break;
			}
			case MsgExpandSlotReq m: {
				// Slot type 0 items, 1 parts, 2 the garage, 3 a girl's wardrobe.
				int add = (int)w.Rule("SlotExpand");
				MyGirlInfo g = m.SlotType == 3 ? a.Girl(m.GirlInfo.Girlid) : null;
				if (a.Pay((long)w.Rule("SlotExpandCash"), 0)) {
					if (m.SlotType == 0) a.SetUser("ItemSlotNum", a.User.ItemSlotNum + add);
					else if (m.SlotType == 1) a.SetUser("PartsSlotNum", a.User.PartsSlotNum + add);
					else if (m.SlotType == 2) a.SetUser("GarageSize", a.User.GarageSize + add);
					else if (g != null) a.Put(g = With(g, "GirlItemSlotNum", g.GirlItemSlotNum + add));
				}
				o.Add(New<MsgExpandSlotAns>("UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgUseItemReq m when m.CarInfoList.Count > 0: {
				// Paint or a decal on a car: one of the item is used, or with none left its price paid
				// (coin, else cash); no item takes the decal off. The screen takes 1 as done.
				CarInfo car = a.Car(m.CarInfoList[0].Carid);
				ItemInfo it = a.Item(m.Item.Itemid);
				S_Item s = it == null ? null : w.Table<S_ItemTable>().ItemList.FirstOrDefault(x => x.Id == it.Itemtype);
				if (car == null || m.Item.Itemid != 0 && (it == null || it.StackNum <= 0
					&& (s == null || !(s.HasUseCoin || s.HasUseCash) || !a.Pay(s.HasUseCoin ? 0 : s.UseCash, s.HasUseCoin ? s.UseCoin : 0)))) {
					o.Add(New<MsgUseItemAns>("Result", Fail, "RequestedItem", m.Item));
					break;
				}
				if (it != null && it.StackNum > 0) {
					a.Put(it = With(it, "StackNum", it.StackNum - 1, "DeltaNum", -1));
					// Decals stay owned at none left.
					if (it.StackNum == 0 && !(s != null && s.Category >= 621 && s.Category <= 625))
						a.Items.Remove(a.Item(it.Itemid));
				}
				a.Put(car = Take(car, m.CarInfoList[0], "ColorIndex", "DecalIndex", "ColorTable"));
				o.Add(New<MsgUseItemAns>("Result", 1, "RequestedItem", m.Item, "ItemInfo", One(it), "CarInfo", new[] { car }, "UserInfo", a.User));
				break;
			}
			case MsgUseItemReq m: {
				ItemInfo it = a.Item(m.Item.Itemid);
				int n = Math.Max(1, m.ItemAmount);
				S_Item s = it == null ? null : ItemType(w, it.Itemtype);
				S_StoreItem box = s == null || s.Category != (int)S_Item.Types.ITEM_CATEGORY.IC_GACHA ? null
					: w.Table<S_ItemTable>().StoreItemList.FirstOrDefault(x => x.Id.ToString() == s.Resources);
				// A gift goes to the girl asked, a familiarity gift (no girl asked) to the main girl
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid) ?? (s != null && s.Category == (int)S_Item.Types.ITEM_CATEGORY.IC_GIFT_NORMAL ? a.Girl(a.User.MainGirl) : null);
				// A box needs the free part slots its store item names, as the inventory checks; an
				// upgrade gift a girl whose limit is expanded, as the girl list shows them
				if (it == null || Math.Max(1, it.StackNum) < n || box != null && box.PartSlotNeed > FreePartSlots(w, a)
					|| s != null && s.Category == (int)S_Item.Types.ITEM_CATEGORY.IC_GIFT_GIRL_UPGRADE && (g == null || g.Rarity <= SGirl(w, g.Girlid).Rarity)) {
					o.Add(New<MsgUseItemAns>("Result", Fail, "RequestedItem", m.Item));
					break;
				}
				// What it does, as its static data says: a gift to a girl raises her familiarity, fuel
				// (category 605) fills Param a use, a box gives the item group of its store item, a ticket
				// item its tickets.
				RewardInfo reward = null;
				object rating = null;
				if (g != null) {
					a.Put(g = With(g, "Familiarity", g.Familiarity + n * (int)w.Rule("GiftFamiliarity"), "DeltaFamiliarity", n * (int)w.Rule("GiftFamiliarity")));
					// Her reaction (3 normal): the girl item its Resources names made for her 5, for
					// anyone (GirlId 0, or none named) 3, for another girl 1
					int made;
					IMessageLite gi = int.TryParse(s?.Resources, out made) ? w.Entry("S_GirlTable", "GirlItemInfo", "Id", made) : null;
					made = gi == null ? 0 : (int)Get(gi, "GirlId");
					rating = made == 0 ? 3 : made == g.Girlid ? 5 : 1;
				}
				else if (s != null && s.Category == 605)
					AddFuel(w, a, n * s.Param);
				else if (box != null) {
					IEnumerable<S_StoreItemGroup> inside = !box.HasItemGroupId ? new[] { New<S_StoreItemGroup>("ItemType", box.ItemType, "Amount", box.Amount) }
						: w.Table<S_ItemTable>().StoreItemGroupList.Where(x => x.ItemGroupId == box.ItemGroupId);
					reward = New<RewardInfo>("ItemInfo", inside.SelectMany(x => Give(w, a, x.ItemType, x.Amount * n)).ToList(), "UserInfo", a.User);
				}
				else
					Tickets(a, s, n);
				// Used after what it gives is in, so that nothing new takes its id
				ItemInfo asked = it;
				it = With(it, "StackNum", Math.Max(1, it.StackNum) - n, "DeltaNum", -n);
				if (it.StackNum == 0)
					a.Items.RemoveAll(x => x.Itemid == it.Itemid);
				else
					a.Put(it);
				o.Add(New<MsgUseItemAns>("Result", OK, "RequestedItem", asked, "ItemInfo", new[] { it }, "UserInfo", a.User, "GirlInfo", g, "RewardInfo", reward, "Rating", rating));
				break;
			}
			case MsgSellGirlItemReq m: {
				// An unsellable costume (SellPrice -1) stays; one sold comes off the girl who wears it (slots -1).
				List<GirlItemInfo> sold = new List<GirlItemInfo>();
				MyGirlInfo worn = null;
				string[] slots = { "DressSlot", "SpecialDressSlot", "AccessorySlot1", "AccessorySlot2", "AccessorySlot3", "AccessorySlot4" };
				foreach (long id in m.ItemidList) {
					GirlItemInfo gi = a.GirlItems.FirstOrDefault(x => x.ItemId == id);
					IMessageLite s = gi == null ? null : w.Entry("S_GirlTable", "GirlItemInfo", "Id", gi.ItemType);
					if (gi == null || (s != null && (int)Get(s, "SellPrice") < 0))
						continue;
					a.GirlItems.Remove(gi);
					a.SetUser("Coin", a.User.Coin + (s == null ? 0 : (int)Get(s, "SellPrice")));
					sold.Add(With(gi, "StackNum", 0));
					foreach (MyGirlInfo g in a.Girls.Where(g => slots.Any(n => (long)Get(g, n) == id)).ToList())
						a.Put(worn = With(g, slots.Where(n => (long)Get(g, n) == id).SelectMany(n => new object[] { n, -1L }).ToArray()));
				}
				o.Add(New<MsgDeleteGirlItemAns>("GirlItemInfo", sold, "UserInfo", a.User, "GirlInfo", worn));
				break;
			}

			// Money
			case MsgBuyFuelReq m: {
				int missing = a.User.Fuelvalue - Fuel(w, a);
				if (missing > 0 && a.Pay((long)(missing * w.Rule("FuelUnitPrice")), 0))
					a.SetUser("Fueltime", 0.0);
				o.Add(New<MsgBuyFuelAns>("UserInfo", a.User));
				break;
			}
			case MsgBuyEventRaceTicketReq m:
				if (m.Ticket > 0 && a.Pay((long)(m.Ticket * w.Rule("TicketCash")), 0))
					a.SetUser("EventRaceTicket", a.User.EventRaceTicket + m.Ticket);
				o.Add(New<MsgBuyEventRaceTicketAns>("UserInfo", a.User));
				break;
			case MsgBuyProductReq m: {
				S_ItemTable t = w.Table<S_ItemTable>();
				S_StoreItem s = t.StoreItemList.FirstOrDefault(x => x.Id == m.StoreItemId);
				int count = Math.Max(1, m.Buycount);
				int r = OK;
				List<CarInfo> cars = new List<CarInfo>();
				Dictionary<long, ItemInfo> items = new Dictionary<long, ItemInfo>();
				if (m.HspItemInfoList.Count > 0 || s != null && (s.PriceRealMoney > 0 || s.PriceRealMoneyInt > 0))
					r = (int)Result.E_INSUFFICIENT_CASH;	// bought with real money (its delivery too): paid through the platform, never here
				else if (s == null)
					r = Fail;
				else if (!a.Pay((long)s.PriceCash * count, s.PriceCoin * count))
					r = (int)(a.User.Cash < (long)s.PriceCash * count ? Result.E_INSUFFICIENT_CASH : Result.E_INSUFFICIENT_COIN);
				else {
					Deliver(w, a, s, count, cars, items);
					// The store tutorial ends with its purchase
					Step(a, (long)EnumCompletion.OPEN_SHOP);
				}
				RewardInfo reward = r != OK ? null : New<RewardInfo>("CarInfo", cars, "ItemInfo", items.Values, "UserInfo", a.User);
				o.Add(New<MsgBuyProductAns>("Result", r, "StoreItemId", m.StoreItemId, "Buycount", count, "UserInfo", a.User, "RewardInfo", reward));
				break;
			}
			case MsgUseCouponReq m: {
				// Code 0 taken, 84 unknown; result and code 72 used before (OptionPopup.OnUseCouponAns)
				UserInfo add;
				bool known = w.Coupons.TryGetValue(m.CouponString, out add);
				bool ok = known && a.Coupons.Add(m.CouponString);
				o.Add(New<MsgUseCouponAns>("Result", ok ? OK : known ? 72 : Fail, "Code", ok ? 0 : known ? 72 : 84, "RewardInfo", ok ? Grant(a, add) : null));
				break;
			}

			// Mail and rewards
			case MsgCheckMailBoxReq m:
				o.Add(New<MsgCheckMailBoxAns>("MailBox", a.Box(), "OpenPopup", m.OpenPopup ? (object)1 : null));
				break;
			case MsgGetMailItemReq m: {
				// One mail by its id; without an id, every mail of the box (0 mail, 1 social)
				List<ItemInfo> items = new List<ItemInfo>();
				List<CarInfo> cars = new List<CarInfo>();
				LevelUpInfo up = null;
				foreach (MailInfo mail in a.Mails.Where(x => m.Mail.MailId != 0 ? x.MailId == m.Mail.MailId : x.BoxType == m.Mail.BoxType).ToList()) {
					a.Mails.Remove(mail);
					int n = Math.Max(1, mail.Itemnum);
					S_Car s = w.Table<S_Cars>().CarList.FirstOrDefault(x => x.Id == mail.Itemtype);
					// Coin, cash, exp and social point are amounts (ITEM_ID_GENERATE_BASE)
					if (mail.Itemtype >= (int)ITEM_ID_GENERATE_BASE.MONEY && mail.Itemtype <= 61004)
						up = Gain(w, a, New<UserInfo>(new[] { "Coin", "Cash", "Charexp", "SocialPoint" }[mail.Itemtype - (int)ITEM_ID_GENERATE_BASE.MONEY], n)) ?? up;
					else if (s != null)
						cars.Add(NewCar(a, s, null));
					else
						items.Add(Give(a, mail.Itemtype, n));
				}
				o.Add(New<MsgGetMailItemAns>("UserInfo", With(a.User, "LevelUp", up), "MailBox", a.Box(), "ItemInfo", items, "CarInfo", cars));
				break;
			}
			case MsgGetDailyQuestRewardReq m: {
				// Once every step of the day is done (DQUEST 2); then DQUEST 3 until the next day
				CharProperty dq = Prop(a, "DQUEST");
				RewardInfo r = null;
				if (dq.Nvalue == 2) {
					SetProp(a, With(dq, "Nvalue", 3));
					// The money its popup shows (VConst DQUEST_REWARD_*), also as items (no item id: nothing goes
					// to the inventory), which the result popup lists
					UserInfo add = New<UserInfo>("Coin", VConst(w, "DQUEST_REWARD_COIN"), "Cash", VConst(w, "DQUEST_REWARD_CASH"));
					r = With(Grant(a, add), "ItemInfo", Money(add.Coin, add.Cash));
				}
				o.Add(New<MsgGetDailyQuestRewardAns>("RewardInfo", r, "PropertySet", a.Rest.PropertySet));
				break;
			}
			case MsgSetQuestStateReq m: {
				// A new quest seen (1 to 2); the rest of the quest is the server's
				QuestInfo q = Quest(a, m.QuestInfo);
				if (q != null && q.State == (int)QuestInfo.Types.QuestState.PROCEEDING && m.QuestInfo.State == 2)
					PutQuest(a, q, q = With(q, "State", 2));
				o.Add(New<MsgSetQuestStateAns>("QuestInfo", q ?? m.QuestInfo));
				break;
			}
			case MsgGetQuestRewardReq m: {
				// A done quest's reward, once: the quest leaves the account
				QuestInfo q = Quest(a, m.QuestInfo);
				LevelUpInfo up = null;
				MyGirlInfo g = null;
				if (q != null && q.State == (int)QuestInfo.Types.QuestState.SUCCESS) {
					PutQuest(a, q, null);
					up = Gain(w, a, New<UserInfo>("Charexp", q.RewardXP, "Coin", q.RewardCr, "Cash", q.RewardCash));
					g = a.Girl(q.Girlid);
					if (g != null && q.RewardFamiliarity > 0)
						a.Put(g = With(g, "Familiarity", g.Familiarity + q.RewardFamiliarity, "DeltaFamiliarity", q.RewardFamiliarity));
				}
				o.Add(New<MsgGetQuestRewardAns>("QuestInfo", q ?? m.QuestInfo, "UserInfo", With(a.User, "LevelUp", up), "GirlInfo", g));
				break;
			}
			case MsgGetMemoryRewardReq m: {
				// An achievement whose reward waits gives it once, then offers sharing.
				List<ItemInfo> items = new List<ItemInfo>();
				List<MyMemoryState> done = new List<MyMemoryState>();
				foreach (MyMemoryState req in m.MyMemorySet.MemoryList) {
					MyMemoryState st = a.Rest.MyMemorySet.MemoryList.FirstOrDefault(x => x.Id == req.Id);
					IMessageLite s = w.Entry("S_AchievementTable", "Achievement", "Index", req.Id);
					if (st == null || s == null || st.State != (int)E_MemoryState.DisplayRewardButton)
						continue;
					done.Add(st = With(st, "State", (int)E_MemoryState.DisplayShareButton));
					a.Rest = With(a.Rest, "MyMemorySet", With(a.Rest.MyMemorySet, "Memory", a.Rest.MyMemorySet.MemoryList.Select(x => x.Id == st.Id ? st : x)));
					Reward(a, (int)Get(s, "RewardIndex"), (int)Get(s, "RewardValue"), items);
				}
				o.Add(New<MsgGetMemoryRewardAns>("MyMemorySet", New<MyMemorySet>("Memory", done), "UserInfo", a.User, "ItemInfo", items));
				break;
			}

			// Girls
			case MsgSetMainGirlReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				if (g != null && g.State == (int)MyGirlInfo.Types.EnumGirlState.ENABLED)
					a.SetUser("MainGirl", g.Girlid);
				o.Add(New<MsgSetMainGirlAns>("UserInfo", a.User, "GirlInfo", One(g)));
				break;
			}
			case MsgCollectFamiliarityReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				// Not while she is annoyed or bad, nor before her time
				if (g != null && g.NextFamiliarityTime <= World.Now && g.Emotion != (int)EnumEmotion.EMOTION_ANNOYED && g.Emotion != (int)EnumEmotion.EMOTION_BAD) {
					a.SetUser("Coin", a.User.Coin + g.NextCoin);
					a.Put(g = With(g, "NextFamiliarityTime", World.Now + w.Rule("CollectTime")));
				}
				o.Add(New<MsgCollectFamiliarityAns>("GirlInfo", g, "UserInfo", a.User));
				break;
			}
			case MsgUpdateMyGirlInfoReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				// A slot takes one of her items the account owns (an id below 1 empties it).
				string[] slots = { "DressSlot", "SpecialDressSlot", "AccessorySlot1", "AccessorySlot2", "AccessorySlot3", "AccessorySlot4" };
				if (g != null && slots.All(n => !(IfSet(m.GirlInfo, n) is long id) || id < 1 || GirlOwns(w, a, g.Girlid, id)))
					a.Put(g = Take(g, m.GirlInfo, "Dress", "DressSlot", "SpecialDressSlot", "SpecialDressVisibleCheck", "AccessaryFlag",
						"AccessorySlot1", "AccessorySlot2", "AccessorySlot3", "AccessorySlot4"));
				o.Add(New<MsgUpdateMyGirlInfoAns>("UpdateGirlInfo", One(g)));
				break;
			}
			case MsgUpdateGirlMemoryReq m: {
				// A memory of her table opened by a script joins her others, its reward waiting (COMPLETE), at the
				// place of the date under way (its replay's background); one she has keeps its state and adds the
				// scenes (FmFlag bits) sent. The answer is the whole set.
				GirlMemorySet set = a.Rest.GirlMemorySet;
				foreach (GirlMemory req in m.GirlMemorySet.GirlMemoryList) {
					GirlMemory gm = set.GirlMemoryList.FirstOrDefault(x => x.Girlid == req.Girlid) ?? New<GirlMemory>("Girlid", req.Girlid);
					foreach (MemoryState want in req.MemoryList) {
						IMessageLite s = w.Entry("S_GirlMemoryTable", "GirlMemory", "Id", want.Id);
						if (a.Girl(req.Girlid) == null || s == null || (int)Get(s, "GirlId") != req.Girlid)
							continue;
						MemoryState st = gm.MemoryList.FirstOrDefault(x => x.Id == want.Id);
						gm = With(gm, "Memory", st == null ? gm.MemoryList.Append(With(want, "RewardState", (int)MemoryState.State.COMPLETE,
							"DatePlace", c.DatePlace != 0 ? (object)c.DatePlace : null))
							: gm.MemoryList.Select(x => x == st ? With(st, "FmFlag", st.FmFlag | want.FmFlag) : x));
					}
					set = With(set, "GirlMemory", set.GirlMemoryList.Any(x => x.Girlid == gm.Girlid)
						? set.GirlMemoryList.Select(x => x.Girlid == gm.Girlid ? gm : x) : set.GirlMemoryList.Append(gm));
				}
				a.Rest = With(a.Rest, "GirlMemorySet", set);
				o.Add(New<MsgUpdateGirlMemoryAns>("UserInfo", a.User, "GirlMemorySet", set));
				break;
			}
			case MsgGetGirlMemoryRewardReq m: {
				// A girl's memory whose reward waits (COMPLETE) gives it once and is marked taken (GOT); the
				// memory tutorial ends with it.
				List<ItemInfo> items = new List<ItemInfo>();
				Step(a, (long)EnumCompletion.CMP_READY_MEMORIAL);
				foreach (GirlMemory req in m.GirlMemorySet.GirlMemoryList)
					foreach (MemoryState want in req.MemoryList) {
						GirlMemory gm = a.Rest.GirlMemorySet.GirlMemoryList.FirstOrDefault(x => x.Girlid == req.Girlid);
						MemoryState st = gm?.MemoryList.FirstOrDefault(x => x.Id == want.Id);
						IMessageLite s = w.Entry("S_GirlMemoryTable", "GirlMemory", "Id", want.Id);
						if (st == null || s == null || st.RewardState != (int)MemoryState.State.COMPLETE)
							continue;
						gm = With(gm, "Memory", gm.MemoryList.Select(x => x.Id == st.Id ? With(x, "RewardState", (int)MemoryState.State.GOT) : x));
						a.Rest = With(a.Rest, "GirlMemorySet", With(a.Rest.GirlMemorySet, "GirlMemory", a.Rest.GirlMemorySet.GirlMemoryList.Select(x => x.Girlid == gm.Girlid ? gm : x)));
						Reward(a, (int)Get(s, "Rewarditem"), (int)Get(s, "Rewardvalue"), items);
					}
				o.Add(New<MsgGetGirlMemoryRewardAns>("GirlMemorySet", a.Rest.GirlMemorySet, "UserInfo", a.User, "ItemInfo", items));
				break;
			}
			case MsgGirlExpansionInfoReq m:
				o.Add(New<MsgGirlExpansionInfoAns>("GirlInfo", a.Girl(m.GirlInfo.Girlid)));
				break;
			case MsgGirlExpansionCritClearReq m: {
				// A condition of the next expansion met at once for its price in cash
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				S_GirlExpansionCrit crit = g == null ? null : ExpansionSet(w, g)?.SGirlExpansionCritList.FirstOrDefault(x => x.Critid == m.Critid);
				GirlExpansionCritInfo info = g?.GirlExpansionCritInfoList.FirstOrDefault(x => x.Critid == m.Critid);
				int cash = info != null ? info.ClearCash : crit == null ? 0 : crit.ClearCash;
				if (crit != null && cash > 0 && (info == null || info.CurrentValue < crit.Param1) && a.Pay(cash, 0))
					a.Put(g = With(g, "GirlExpansionCritInfo", g.GirlExpansionCritInfoList.Where(x => x.Critid != m.Critid)
						.Append(New<GirlExpansionCritInfo>("Critid", m.Critid, "CurrentValue", crit.Param1, "ClearCash", 0))));
				o.Add(New<MsgGirlExpansionCritClearAns>("UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgGirlRarityExpandReq m: {
				// The game's conditions: familiarity level 4, happy, her swimsuit owned, each condition of the
				// set met, the next rarity in the table, and its price in coin. The game takes result 1 as done.
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				S_GirlInfo basic = g == null ? null : SGirl(w, g.Girlid);
				S_GirlInfo now = basic == null ? null : g.Rarity == basic.Rarity ? basic : SGirl(w, g.Girlid * 10 + g.Rarity);
				S_GirlExpansionCritSet set = basic == null ? null : ExpansionSet(w, g);
				bool ok = now != null && SGirl(w, g.Girlid * 10 + g.Rarity + 1) != null
					&& g.Familiarity >= now.FamiliaritySection1 + now.FamiliaritySection2 + now.FamiliaritySection3
					&& g.Emotion == (int)EnumEmotion.HAPPY
					&& a.GirlItems.Any(gi => w.Table<S_GirlTable>().GirlItemInfoList.Any(x => x.Id == gi.ItemType && x.GirlId == g.Girlid && x.Slot == 3 && x.SellPrice < 0))
					&& (set == null || set.SGirlExpansionCritList.All(c => c.Param1 <= 0 || g.GirlExpansionCritInfoList.Any(x => x.Critid == c.Critid && x.CurrentValue >= c.Param1)))
					&& a.Pay(0, set == null ? 0 : set.ExpansionCoin);
				if (ok)
					a.Put(g = With(g, "Rarity", g.Rarity + 1, "GirlExpansionCritInfo", new GirlExpansionCritInfo[0]));
				o.Add(New<MsgGirlRarityExpandAns>("Result", ok ? 1 : Fail, "UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgFMBoostInfoReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				o.Add(New<MsgFMBoostInfoAns>("Result", g != null ? OK : Fail, "DateCount", g == null ? 0 : g.DatingStateCount, "NeedCash", (int)w.Rule("BoostCash")));
				break;
			}
			case MsgFMBoostReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				int r = g == null ? Fail : a.Pay((long)w.Rule("BoostCash"), 0) ? OK : (int)Result.E_INSUFFICIENT_CASH;
				int add = (int)w.Rule("BoostFamiliarity");
				if (r == OK)
					a.Put(g = With(g, "Familiarity", g.Familiarity + add, "DeltaFamiliarity", add));
				o.Add(New<MsgFMBoostAns>("Result", r, "GirlInfo", g, "UserInfo", a.User));
				break;
			}
			// Dating: the date map reads result 1 as done and 3 as short of money.
			case MsgDateProposeReq m: {
				// A girl still cooling down is asked out only by paying to skip the wait: cash for each
				// started 15 minutes left, or one item of the type offered.
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				ItemInfo used = null;
				bool ok = g != null && (g.DateCoolTime <= World.Now
					|| (m.Cost.HasCash ? a.Pay(g.DateCoolTimeResetCost * (long)Math.Ceiling((g.DateCoolTime - World.Now) / 900), 0)
						: (used = TakeOne(a, m.Cost.Item.Itemtype)) != null));
				if (ok && g.DateCoolTime > World.Now)
					a.Put(g = With(g, "DateCoolTime", 0.0));
				// Her first date opens with her proposal script.
				bool first = ok && g.DatingStateCount == 0 && Scripts(w, g.Girlid, "Date_Propose") != null;
				o.Add(New<MsgDateProposeAns>("Result", ok ? 1 : Fail, "UserInfo", a.User, "GirlInfo", g,
					"Script", first ? Scripts(w, g.Girlid, "Date_Propose") : null, "ItemInfo", One(used)));
				break;
			}
			case MsgDateStartReq m: {
				// A girl not cooling down, at a place of the account's date map, open (state bit 0 clear),
				// paid with its ticket or the date's coin price (a date without a place costs nothing);
				// a place's date plays her script named after it.
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				DatingPlaceInfo place = a.Rest.DateZone.PlaceList.FirstOrDefault(p => p.Placeid == m.DatePlace);
				S_DatingPlace s = w.Table<S_GirlTable>().DatingPlaceList.FirstOrDefault(p => p.Id == m.DatePlace);
				VConst price = w.Table<VConstTable>().VconstList.FirstOrDefault(v => v.Name == "dateCoinCost");
				ItemInfo ticket = null;
				int r = g == null || g.DateCoolTime > World.Now || (m.DatePlace != 0 && (place == null || s == null || (place.State & 1) != 0)) ? Fail
					: m.DatePlace == 0 ? 1
					: s.HasTicketid ? ((ticket = TakeOne(a, s.Ticketid)) != null ? 1 : Fail)
					: a.Pay(0, price == null || price.ValueCount == 0 ? 0 : (long)price.GetValue(0)) ? 1 : 3;
				// A date started ends the date tutorials (the main screen's date button, the first date)
				if (r == 1)
					Step(a, (long)EnumCompletion.MAINGIRL_DATE_MEMORY | (long)EnumCompletion.CS_TEXT_TUTORIAL_1);
				o.Add(New<MsgDateStartAns>("Result", r, "UserInfo", a.User, "DatePlace", m.DatePlace != 0 ? (object)m.DatePlace : null,
					"StartOption", 0, "ItemInfo", One(ticket)));
				if (r == 1) {
					c.DateGirl = g.Girlid;
					c.DatePlace = m.DatePlace;
					ScriptSet set = s == null ? null : Scripts(w, g.Girlid, s.Name);
					if (set != null)
						o.Add(New<MsgLoadScript>("Script", set, "State", New<ScriptState>("HideTopBar", true)));
				}
				break;
			}
			case MsgDateStopReq m: {
				// The date's end: familiarity, the cool-down, the place among her dates, her closing script, the
				// date places the player's level opens.
				MyGirlInfo g = a.Girl(c.DateGirl);
				int add = (int)w.Rule("DateFamiliarity");
				if (g != null) {
					List<DatingState> dates = g.DatingStateList.ToList();
					if (c.DatePlace != 0 && !dates.Any(d => d.Placeid == c.DatePlace))
						dates.Add(New<DatingState>("Placeid", c.DatePlace));
					a.Put(g = With(g, "Familiarity", g.Familiarity + add, "DeltaFamiliarity", add,
						"DateCoolTime", World.Now + w.Rule("DateCoolTime"), "DateCoolTimeResetCost", (int)w.Rule("DateSkipCash"), "DatingState", dates));
				}
				ScriptSet end = g == null ? null : Scripts(w, g.Girlid, "Date_End");
				// Her scenes of the collection (category 2) open.
				int[] scenes = g == null ? new int[0] : w.Table<S_GirlMemoryTable>().CollectionList
					.Where(x => x.Category == 2 && x.Contentsid == g.Girlid.ToString()).Select(x => x.Id).ToArray();
				a.Rest = With(a.Rest, "Collections", New<Collections>("Collection", a.Rest.Collections.CollectionList.Union(scenes)));
				c.DateGirl = c.DatePlace = 0;
				DailyStep(w, a, "DQUEST_DATE");
				OpenPlaces(a);
				o.Add(New<MsgDateResultAns>("UserInfo", a.User, "GirlInfo", g, "CallScript", end?.CallScriptList,
					"NewCollections", New<Collections>("Collection", scenes), "PropertySet", a.Rest.PropertySet, "DateZone", a.Rest.DateZone));
				break;
			}

			// Races
			case MsgBattleStartReq m when m.RaceType == (int)EnumRaceType.WEEKLY_CHALLENGE: {
				// A weekly race: its round's track against the clock (race mode 2), in the car and with the
				// girl of its league's setting (preset league*10+1, a round's its own id); it takes the versus
				// tickets and the coin of the buffs chosen (flag bits 1, 2, 4)
				Week(w);
				WRace r = w.NewUser.WraceSet.WRaceList.FirstOrDefault(x => x.WRaceId == m.WRaceId);
				RacePreset p = a.Rest.RacePresetSet.RacePresetList.LastOrDefault(x => x.PresetType == (m.WRaceId < 10 ? m.WRaceId * 10 + 1 : m.WRaceId));
				CarInfo car = p == null ? null : a.Car(p.Carid);
				int tickets = (int)VConst(w, "fightRaceNeededTicket");
				long coin = new[] { "raceBuffPreventMissCoin", "raceBuffGoodUpgradeCoin", "raceBuffGoodChainBoostCoin" }.Where((n, i) => (m.BuffFlag & 1 << i) != 0).Sum(n => (long)VConst(w, n));
				if (r == null || car == null || a.User.FightTicket < tickets || !a.Pay(0, coin)) {
					o.Add(New<MsgError>("ErrorCode", Fail, "ErrorText", "The weekly race can't start"));
					break;
				}
				a.SetUser("FightTicket", a.User.FightTicket - tickets);
				o.Add(New<MsgBattleStartAns>("Result", OK, "RaceType", m.RaceType, "WRaceId", m.WRaceId, "BuffFlag", m.BuffFlag, "UserInfo", a.User, "MyCarInfo", car,
					"RaceInfo", New<RaceInfo>("RaceMode", (int)RaceInfo.Types.EnumRaceMode.TIME_ATTACK, "TimeLimit", w.Rule("WRaceTimeLimit"), "Track", r.Track),
					"Track", r.Track, "Passenger", p.Girlid > 0 ? (object)p.Girlid : null, "NitroReadyNum", (int)w.Rule("RaceBoosters")));
				break;
			}
			case MsgBattleStartReq m: {
				// The prologue (race type 7, sent at the login of an account whose Completion is 1) runs on the
				// first story race's track against its opponent; a race not in the zone named, or locked
				// (state bit 8, or its zone), doesn't start
				RaceInfo race = m.RaceType == 7 ? a.Zones.SelectMany(z => z.RaceList).FirstOrDefault() : Race(a, m.ZoneId, m.BattleId);
				if (race == null || (race.State & (int)RaceInfo.Types.EnumRaceState.RACE_LOCKED) != 0 || a.Zone(m.ZoneId)?.Locked == true) {
					o.Add(New<MsgError>("ErrorCode", Fail, "ErrorText", "No such race open"));
					break;
				}
				// The race takes the fuel the car burns (CarInfo.FuelConsume, one at least).
				CarInfo mine = a.Car(a.User.Currentcar);
				int need = Math.Max(1, mine == null ? 0 : mine.FuelConsume);
				if (Fuel(w, a) < need) {
					o.Add(New<MsgBattleStartAns>("Result", (int)Result.E_NO_OIL));
					break;
				}
				// An event race: its zone open, a try left today and its tickets, all taken at the start
				RaceZoneInfo ez = m.RaceType == (int)EnumRaceType.EVENT_CHALLENGE ? a.Zone(m.ZoneId) : null;
				int tickets = ez == null ? 0 : ((S_BattleArea)w.Entry("S_BattleTable", "BattleArea", "Id", m.ZoneId + 50000))?.NeedTicket ?? 0;
				if (ez != null && (ez.ExpireTime <= World.Now || ez.LeftTryCount <= 0 || a.User.EventRaceTicket < tickets)) {
					o.Add(New<MsgBattleStartAns>("Result", (int)(a.User.EventRaceTicket < tickets ? EnumResult.EVENT_RACE_NOT_ENOUGH_TICKET : EnumResult.EVENT_RACE_TODAY_END)));
					break;
				}
				if (ez != null) {
					a.SetUser("EventRaceTicket", a.User.EventRaceTicket - tickets);
					a.Put(With(ez, "LeftTryCount", ez.LeftTryCount - 1));
				}
				UseFuel(w, a, need);
				o.Add(New<MsgBattleStartAns>("Result", OK, "RaceType", m.RaceType, "ZoneId", m.ZoneId, "BattleId", m.BattleId,
					"WRaceId", m.WRaceId, "BuffFlag", m.BuffFlag, "UserInfo", a.User, "MyCarInfo", a.Car(a.User.Currentcar),
					"RaceInfo", race, "Track", IfSet(race, "Track"), "OpponentCarInfo", IfSet(race, "OpponentCarInfo"), "Passenger", Opt(a.User.HasPassengerGirl, a.User.PassengerGirl),
					"RaceZoneList", One(a.Zone(m.ZoneId)), "NitroReadyNum", (int)w.Rule("RaceBoosters")));
				break;
			}
			case MsgBattleResultReq m: {
				// The tutorial race run to its end is its step done (the game sends no step for it)
				if (m.RaceType == (int)EnumRaceType.TUTORIAL_RACE && !m.Withdraw) {
					Step(a, (long)EnumCompletion.TUTORIAL_RACESTART);
					EndTutorialRace(a);
				}
				// The prologue's end is the intro battle done; its closing script plays then
				if (m.RaceType == 7)
					Step(a, (long)UserComplete.CompleteIntroBattle);
				RaceInfo race = Race(a, m.ZoneId, m.BattleId);
				RaceZoneInfo z = a.Zone(m.ZoneId);
				// A match's race (the world race's) is against the opponent of the match
				MsgBattleMatchResult match = m.RaceType == (int)EnumRaceType.WORLD_CHALLENGE ? c.Match : null;
				// A weekly race is one of this week's (its time a record)
				bool weekly = m.RaceType == (int)EnumRaceType.WEEKLY_CHALLENGE && w.NewUser.WraceSet.WRaceList.Any(r => r.WRaceId == m.WRaceId);
				// Won by the records: the player finished, before the opponent or with the opponent
				// still on the track (no time); a hired driver's race is won as sent.
				bool win = m.IsSubDriver ? m.IsPlayerWin : !m.Withdraw && (race != null || match != null || weekly) && m.TimeRecord > 0
					&& (m.OpponentTimeRecord <= 0 || m.TimeRecord < m.OpponentTimeRecord);
				if (weekly && win) {
					Week(w);
					Record(w, a, m.WRaceId, (float)m.TimeRecord);
				}
				// The drift record: the count of each grade, the longest run of good or better, and the
				// clear grade (SSS 0 .. B 4) from the share of great and perfect drifts.
				List<RaceAction> shifts = Shifts(m.RaceAction);
				int combo = 0, run = 0;
				foreach (RaceAction x in shifts)
					combo = Math.Max(combo, run = x.Action >= (int)RaceActionType.RAT_GOOD_SHIFT ? run + 1 : 0);
				double best = shifts.Count(x => x.Action >= (int)RaceActionType.RAT_GREAT_SHIFT) / (double)Math.Max(1, shifts.Count);
				int grade = best >= 0.9 ? 0 : best >= 0.7 ? 1 : best >= 0.5 ? 2 : best >= 0.3 ? 3 : 4;
				RaceActionList record = New<RaceActionList>("Action", Counts(shifts), "ComboCount", combo);
				RewardInfo reward = null;
				DeltaInfo delta = New<DeltaInfo>("Coin", 0, "Charexp", 0);
				int compensation = 0;
				UserInfo user = a.User;
				MyGirlInfo unlocked = null;
				RaceZoneInfo opened = null;
				if (win && race != null) {
					// The race's credit, the boosters left turned to credit, its win points as
					// experience; a level reached fills the tank
					compensation = m.LeftBoost * (int)w.Rule("BoosterCoin");
					delta = New<DeltaInfo>("Coin", race.RewardCoin + compensation, "Charexp", race.WinPoint);
					LevelUpInfo up = Gain(w, a, New<UserInfo>("Coin", delta.Coin, "Charexp", delta.Charexp));
					user = up == null ? a.User : With(a.User, "LevelUp", up);
					DailyStep(w, a, "DQUEST_RACE");
					// The race is cleared (its reward waits on the map), its record the best grade
					// it was won with (a bit each, SSS first)
					int bestGrade = race.ClearRec.Flag > 0 ? Math.Min(grade, (int)Math.Log(race.ClearRec.Flag, 2)) : grade;
					z = Clear(a, m.ZoneId, race, out opened);
					race = With(Race(a, m.ZoneId, m.BattleId), "State", race.State | (int)RaceInfo.Types.EnumRaceState.CLEAR, "ClearRec", New<ClearInfo>("Flag", 1 << bestGrade, "Grade", bestGrade));
					a.Put(z = With(z, "Race", z.RaceList.Select(r => r.RaceId == race.RaceId ? race : r)));
					Events(w, a);
					z = a.Zone(m.ZoneId);
					reward = New<RewardInfo>("UserInfo", a.User, "Charexp", delta.Charexp);
					// A race for a girl unlocks her: she joins (state 7, unlocked) and her node is
					// checked
					if (race.HasUnlockGirlInfo && a.Girl(race.UnlockGirlInfo.Girlid) == null) {
						unlocked = With(race.UnlockGirlInfo, "State", 7, "GirlItemSlotNum", 10);
						a.Put(unlocked);
						GNode node = New<GNode>("State", (int)GNode.Types.EnumGNodeState.Checked, "GirlInfo", unlocked);
						a.Rest = With(a.Rest, "Ggraph", With(a.Rest.Ggraph, "Gnode", a.Rest.Ggraph.GnodeList.Select(n => n.GirlInfo.Girlid == unlocked.Girlid ? node : n)));
					}
				}
				WorldTourRecord tour = null;
				if (match != null) {
					// Counted once (see TourRace); a win's sponsor bonus paid in credit
					tour = TourRace(w, a, match, c.Opponent.Record, m, win, record);
					int bonus = tour.TourHistory.GetTourResult(0).DeltaSponsorBonus;
					delta = New<DeltaInfo>("Coin", bonus, "SponsorBonus", bonus);
					user = a.User;
					c.Match = null;
				}
				// The race run to its end is the record the account's car replays as an opponent
				if (!m.Withdraw)
					a.Record = m.RaceAction;
				// A win trains the car: WinMastery mastery, up to its capacity
				CarInfo car = a.Car(a.User.Currentcar);
				int mastery = win && car != null ? Math.Max(0, Math.Min((int)w.Rule("WinMastery"), car.MasteryCapacity - car.Mastery)) : 0;
				if (mastery > 0)
					a.Put(car = With(car, "Mastery", car.Mastery + mastery));
				CarInfo opponent = match != null ? match.OpponentCarInfo : (CarInfo)IfSet(race, "OpponentCarInfo");
				o.Add(New<MsgBattleResultAns>("RaceType", m.RaceType, "IsPlayerWin", win, "Withdraw", m.Withdraw ? (object)true : null,
					"IsSubDriver", m.IsSubDriver, "UserInfo", user, "Race", race, "RaceZoneList", new[] { z, opened }.Where(x => x != null), "RewardInfo", reward,
					"MyWorldTour", tour, "MyCarInfo", car == null ? null : With(car, "FinalAttr", Final(a, car), "DeltaMastery", mastery), "OpponentCarInfo", opponent,
					"OppMaxSpeed", opponent == null ? null : (object)TopSpeed(opponent.Attributes.AttribMaxSpd, RaceSimulator.maxSpeedLimitBegin, RaceSimulator.maxSpeedLimitEnd),
					"OppMaxDriftSpeed", opponent == null ? null : (object)TopSpeed(opponent.Attributes.AttribStability, RaceSimulator.maxDriftSpeedLimitBegin, RaceSimulator.maxDriftSpeedLimitEnd),
					"OpponentUserInfo", match?.OpponentUserInfo, "Track", match != null ? MatchTrack(w) : IfSet(race, "Track"),
					"ClearRec", win ? New<ClearInfo>("Grade", grade) : null, "DeltaInfo", delta, "BoostCompensation", compensation,
					"MyTimeRecord", m.TimeRecord, "OpponentTimeRecord", m.OpponentTimeRecord, "MyMaxSpeed", m.LinearMaxSpeed,
					"MyMaxDriftSpeed", m.CornerMaxSpeed, "LeftBoost", m.LeftBoost, "RaceAction", record,
					"RetryFuel", Math.Max(1, car == null ? 0 : car.FuelConsume),
					"NewGirl", unlocked == null ? null : (object)unlocked.Girlid, "UnlockGirlInfo", unlocked,
					"GgraphPatch", unlocked == null ? null : New<GGraph>("Gnode", One(New<GNode>("State", (int)GNode.Types.EnumGNodeState.Checked, "GirlInfo", unlocked))),
					"PropertySet", a.Rest.PropertySet, "WraceSet", weekly ? Ranking(w) : null, "MyWRaceRec", weekly ? Mine(w, a) : null,
					"CallScript", m.RaceType == 7 ? Scripts(w, 0, "Race_Prologue_End")?.CallScriptList : null));
				break;
			}
			case MsgRaceRewardReq m: {
				// The first-play reward of a race, once.
				RaceInfo race = Race(a, m.ZoneId, m.RaceId);
				RewardInfo reward = null;
				// The first race's reward taken ends the tutorial of its information (the race cell tapped)
				if (race != null && race.ZoneId == 1 && race.RaceIndex == 11)
					Step(a, (long)EnumCompletion.TUTORIAL_INFORMATIONRACE);
				if (race != null && race.FirstPlayReward) {
					reward = New<RewardInfo>("ItemInfo", One(race.ItemInfo.Itemtype != 0 ? Give(a, race.ItemInfo.Itemtype, Math.Max(1, race.ItemInfo.StackNum)) : null), "UserInfo", a.User);
					race = With(race, "FirstPlayReward", false);
				}
				if (race != null) {
					// The claimed clear is complete: the race can be raced again (RACE_REMATCH, which shows its
					// start); it has been played (bit 16, which the tutorials read)
					race = With(race, "State", race.State & ~(int)RaceInfo.Types.EnumRaceState.CLEAR | (int)RaceInfo.Types.EnumRaceState.COMPLETE | 16
						| (int)RaceInfo.Types.EnumRaceState.RACE_REMATCH);
					RaceZoneInfo z = a.Zone(m.ZoneId);
					a.Put(With(z, "Race", z.RaceList.Select(r => r.RaceId == race.RaceId ? race : r)));
				}
				o.Add(New<MsgRaceRewardAns>("UserInfo", a.User, "Race", race, "RewardInfo", reward, "RaceZoneList", One(a.Zone(m.ZoneId))));
				break;
			}
			case MsgBattleClearReq m: {
				RaceZoneInfo opened;
				Clear(a, m.ZoneId, Race(a, m.ZoneId, m.RaceId), out opened);
				Events(w, a);
				o.Add(New<MsgBattleClearAns>("UserInfo", a.User, "RaceZoneList", new[] { a.Zone(m.ZoneId), opened }.Where(x => x != null)));
				break;
			}
			case MsgRefreshEventRaceReq m:
				Events(w, a);
				o.Add(New<MsgRefreshEventRaceAns>("UpdateData", New<UpdateData>("UserInfo", a.User, "RaceZone", a.Zones)));
				break;
			case MsgEventRaceRewardReq m: {
				// The rewards waiting in a closed zone, each given once: their items and amounts in the table
				RaceZoneInfo z = a.Zone(m.ZoneId);
				RewardInfo r = null;
				if (z != null && z.RewardToReceiveCount > 0) {
					List<ItemInfo> items = new List<ItemInfo>();
					foreach (S_EventRaceReward t in z.RewardToReceiveList.Select(x => w.Table<S_BattleTable>().EventRaceRewardList.FirstOrDefault(t => t.ZoneId == m.ZoneId + 50000 && t.RewardId == x.RewardId)))
						for (int i = 0; t != null && i < t.ItemIdList.Count; i++)
							Reward(a, t.ItemIdList[i], t.AmountList[i], items);
					a.Put(z = With(z, "RewardToReceive", new EventRaceRewardInfo[0]));
					r = New<RewardInfo>("ItemInfo", items, "UserInfo", a.User);
				}
				o.Add(New<MsgEventRaceRewardAns>("UserInfo", a.User, "RewardInfo", r, "RaceZoneList", One(z)));
				break;
			}
			case MsgBattleMatchReq m: {
				// A search takes the fight tickets the world race asks for, a new opponent while the race
				// waits for its start MatchRetryCoin credit. The opponent: the account with a race record
				// nearest my tier, then my level (the one last shown after the others); with none the match
				// runs out at its end time. The race starts MatchCountdown seconds after the match.
				bool again = c.Waiting;
				Tour(w, a);
				int tickets = (int)VConst(w, "fightRaceNeededTicket"), coin = (int)w.Rule("MatchRetryCoin");
				Result r = again ? (a.User.Coin < coin ? Result.E_INSUFFICIENT_COIN : Result.E_SUCCESS) : a.User.FightTicket < tickets ? Result.E_NORMAL : Result.E_SUCCESS;
				if (r != Result.E_SUCCESS) {
					o.Add(New<MsgBattleMatchAns>("Result", (int)r, "UserInfo", a.User));
					break;
				}
				a.SetUser("Coin", a.User.Coin - (again ? coin : 0), "FightTicket", a.User.FightTicket - (again ? 0 : tickets));
				a.Rest = With(a.Rest, "MyWorldTour", Ranked(w, a, a.Rest.MyWorldTour));
				o.Add(New<MsgBattleMatchAns>("Result", OK, "MatchEndTime", World.Now + w.Rule("MatchTime"), "RetryCost", New<Cost>("Coin", coin),
					"UserInfo", a.User, "Track", MatchTrack(w)));
				List<Account> racers = w.Accounts.Values.Where(x => x != a && x.Record != null && x.Cars.Count > 0).ToList();
				racers.ForEach(x => Tour(w, x));
				Account b = racers.OrderBy(x => x == c.Opponent).ThenBy(x => Math.Abs(x.Rest.MyWorldTour.RankTier - a.Rest.MyWorldTour.RankTier))
					.ThenBy(x => Math.Abs(x.User.Charlevel - a.User.Charlevel)).ThenBy(x => x.Id, StringComparer.Ordinal).FirstOrDefault();
				c.Cancel();
				c.Match = null;
				if (b == null)
					break;
				// The reward: a win pays MatchBonus credit a level of the opponent and MatchWinPoint rank
				// points, a loss takes MatchLosePoint of those I have
				c.Opponent = b;
				c.Match = New<MsgBattleMatchResult>("OpponentUserInfo", b.User, "OpponentCarInfo", b.Car(b.User.Currentcar) ?? b.Cars[0],
					"OpponentRecord", b.Rest.MyWorldTour, "MatchReward", New<MatchReward>("SponsorBonus", (int)w.Rule("MatchBonus") * b.User.Charlevel,
						"WinRacePoint", (int)w.Rule("MatchWinPoint"), "LoseRacePoint", Math.Min((int)w.Rule("MatchLosePoint"), a.Rest.MyWorldTour.PvpPoint)),
					"BattleStartTime", World.Now + w.Rule("MatchCountdown"));
				o.Add(c.Match);
				c.Later(w.Rule("MatchCountdown"), () => new List<IMessageLite> { New<MsgBattleStartAns>("Result", OK, "RaceType", (int)EnumRaceType.WORLD_CHALLENGE,
					"UserInfo", a.User, "MyCarInfo", a.Car(a.User.Currentcar), "Track", MatchTrack(w), "OpponentCarInfo", c.Match.OpponentCarInfo,
					"OpponentUserInfo", c.Match.OpponentUserInfo, "OpponentName", c.Match.OpponentUserInfo.Charname, "OpponentAction", c.Opponent.Record,
					"Passenger", Opt(a.User.HasPassengerGirl, a.User.PassengerGirl), "NitroReadyNum", (int)w.Rule("RaceBoosters")) });
				break;
			}
			case MsgStopMatchReq m:
				c.Cancel();
				c.Match = null;
				o.Add(New<MsgStopMatchAns>("UserInfo", a.User, "MyWorldTour", Opt(a.Rest.HasMyWorldTour, a.Rest.MyWorldTour)));
				break;
			case MsgOpenWorldTourReq m:
				Tour(w, a);
				o.Add(New<MsgOpenWorldTourAns>("WorldTour", a.Rest.WorldTour, "MyWorldTour", a.Rest.MyWorldTour,
					"MyWorldTourResult", Opt(a.Rest.HasMyWorldTourResult, a.Rest.MyWorldTourResult), "WorldTourResult", Opt(a.Rest.HasMyWorldTourResult, a.Rest.WorldTourResult)));
				break;
			case MsgWorldTourRewardReq m: {
				// The last season's reward, once: a pre-season's free cash and coin (VConst FreeWorldTourReward*),
				// else the rewards of S_BattleTable for the season (in their cycle) and the tier reached
				RewardInfo r = null;
				if (a.Rest.HasMyWorldTourResult) {
					WorldTourResult season = a.Rest.WorldTourResult;
					List<S_WorldTourReward> table = w.Table<S_BattleTable>().WorldTourRewardList.ToList();
					int cycle = (season.Year * 12 + season.Month - 1) % Math.Max(1, table.Select(x => x.Season).DefaultIfEmpty(1).Max()) + 1;
					List<CarInfo> cars = new List<CarInfo>();
					List<ItemInfo> items = new List<ItemInfo>();
					if (season.IsPreSeason) {
						a.SetUser("Cash", a.User.Cash + (long)VConst(w, "FreeWorldTourRewardCash"), "Coin", a.User.Coin + (long)VConst(w, "FreeWorldTourRewardCoin"));
						items.AddRange(Money((long)VConst(w, "FreeWorldTourRewardCoin"), (long)VConst(w, "FreeWorldTourRewardCash")));
					}
					else foreach (S_WorldTourReward x in table.Where(x => x.Season == cycle && x.Rank == a.Rest.MyWorldTourResult.RankTier)) {
						S_Car car = w.Table<S_Cars>().CarList.FirstOrDefault(s => s.Id == x.Reward);
						if (x.Rid == 2 || x.Rid == 3) {
							a.SetUser("Cash", a.User.Cash + (x.Rid == 2 ? x.Amount : 0), "Coin", a.User.Coin + (x.Rid == 3 ? x.Amount : 0));
							items.Add(Amount((int)(x.Rid == 2 ? ITEM_ID_GENERATE_BASE.JEWEL : ITEM_ID_GENERATE_BASE.MONEY), x.Amount));
						}
						else if (car != null)
							cars.Add(NewCar(a, car, null));
						else
							items.AddRange(Give(w, a, x.Reward, x.Amount));
					}
					a.Rest = a.Rest.ToBuilder().ClearMyWorldTourResult().ClearWorldTourResult().Build();
					r = New<RewardInfo>("UserInfo", a.User, "CarInfo", cars, "ItemInfo", items);
				}
				o.Add(New<MsgWorldTourRewardAns>("UserInfo", a.User, "RewardInfo", r));
				break;
			}
			case MsgGetWRaceInfoReq m:
				Week(w);
				o.Add(New<MsgGetWRaceInfoAns>("WraceSet", Ranking(w), "MyWRaceRec", Mine(w, a)));
				break;
			case MsgWRaceRewardReq m: {
				// Last week's reward, once: for each race of the result, the rewards of the table for that
				// week (the season's place in the table's weeks), the race and the rank reached (the entries
				// of the highest rank not below it)
				RewardInfo reward = null;
				if (a.Rest.HasWraceResult && a.Rest.WraceResult.WSeasonId == m.WSeasonId) {
					List<S_WeeklyRaceReward> table = w.Table<S_BattleTable>().WeeklyRaceRewardList.ToList();
					int week = m.WSeasonId % table.Select(x => x.Week).DefaultIfEmpty(1).Max() + 1;
					List<ItemInfo> items = new List<ItemInfo>();
					foreach (MyWRank mine in a.Rest.MyWRaceResult.MyRankList.Where(x => x.HasRank)) {
						List<S_WeeklyRaceReward> rows = table.Where(x => x.Week == week && x.WRaceId == mine.WRaceId && x.Rank <= mine.Rank).ToList();
						foreach (S_WeeklyRaceReward x in rows.Where(x => x.Rank == rows.Max(y => y.Rank)))
							Reward(a, x.Reward, x.Amount, items);
					}
					a.Rest = a.Rest.ToBuilder().ClearWraceResult().ClearMyWRaceResult().Build();
					reward = New<RewardInfo>("UserInfo", a.User, "ItemInfo", items);
				}
				o.Add(New<MsgWRaceRewardAns>("UserInfo", a.User, "RewardInfo", reward));
				break;
			}
			case MsgUploadTrackReq m:
				w.Tracks[m.Track.TrackId] = m.Track;
				o.Add(new MsgUploadTrackAns());
				break;
			case MsgDownloadTrackReq m: {
				TrackInfo t;
				o.Add(New<MsgDownloadTrackAns>("Track", w.Tracks.TryGetValue(m.Track.TrackId, out t) ? t : m.Track));
				break;
			}

			// Friends: invitations, friendship both ways, gifts of social points
			case MsgFriendListReq m:
				o.Add(New<MsgFriendListAns>("Friends", Friends(w, a, a.Friends), "Invitations", Friends(w, a, a.Invitations), "MaxFriend", (int)w.Rule("MaxFriend")));
				break;
			case MsgFriendCandidateListReq m:
				o.Add(New<MsgFriendCandidateListAns>("Friends", Friends(w, a, w.Accounts.Values.Where(x => x != a && !a.Friends.Contains(x.Id))
					.OrderByDescending(x => x.LastLogin).Select(x => x.Id).Take(20))));
				break;
			case MsgSearchFriendReq m:
				o.Add(New<MsgSearchFriendAns>("Friends", Friends(w, a, w.Accounts.Values.Where(x => x != a && m.Charname.Length > 0 && x.User.Charname.Contains(m.Charname)).Select(x => x.Id))));
				break;
			case MsgListSocialFriendsReq m:
				o.Add(New<MsgListSocialFriendsAns>("Friend", Friends(w, a, w.Accounts.Values.Where(x => x != a && m.MemberList.Any(s => s.Id == x.MemberNo)).Select(x => x.Id))));
				break;
			case MsgInviteFriendReq m:
			case MsgAddFriendReq _: {
				FriendInfo f = msg is MsgInviteFriendReq ? ((MsgInviteFriendReq)msg).Friend : ((MsgAddFriendReq)msg).Friend;
				Account b = Find(w, f);
				int max = (int)w.Rule("MaxFriend");
				Result r = b == null || b == a || a.Friends.Contains(b.Id) ? Result.E_NORMAL : a.Friends.Count >= max ? Result.E_FRIEND_COUNT_OVER_MY
					: b.Friends.Count >= max ? Result.E_FRIEND_COUNT_OVER_YOU : Result.E_SUCCESS;
				if (r == Result.E_SUCCESS)
					b.Invitations.Add(a.Id);
				o.Add(msg is MsgInviteFriendReq ? (IMessageLite)New<MsgInviteFriendAns>("Friend", f, "Result", r) : New<MsgAddFriendAns>("Friend", f, "Result", r));
				break;
			}
			case MsgAcceptFriendReq m: {
				Account b = Find(w, m.Friend);
				int max = (int)w.Rule("MaxFriend");
				Result r = b == null || !a.Invitations.Contains(b.Id) ? Result.E_NORMAL : a.Friends.Count >= max ? Result.E_FRIEND_COUNT_OVER_MY
					: b.Friends.Count >= max ? Result.E_FRIEND_COUNT_OVER_YOU : Result.E_SUCCESS;
				if (r == Result.E_SUCCESS) {
					a.Invitations.Remove(b.Id);
					a.Friends.Add(b.Id);
					b.Friends.Add(a.Id);
				}
				o.Add(New<MsgAcceptFriendAns>("Result", (int)r, "Friend", b == null ? m.Friend : Friend(b, a)));
				break;
			}
			case MsgDelFriendReq m: {
				Account b = Find(w, m.Friend);
				if (b != null) {
					a.Friends.Remove(b.Id);
					b.Friends.Remove(a.Id);
				}
				o.Add(New<MsgDelFriendAns>("Friend", m.Friend));
				break;
			}
			case MsgDelInvitationReq m:
				a.Invitations.Remove(m.Friend.UserId.Charid);
				o.Add(New<MsgDelInvitationAns>("Friend", m.Friend));
				break;
			case MsgGiveToFriendReq m: {
				Account b = Find(w, m.Friend);
				double t;
				VConst max = (VConst)w.Entry("VConstTable", "Vconst", "Name", "maxGiveCount");
				if (b != null && a.Friends.Contains(b.Id) && (!a.GiftTime.TryGetValue(b.Id, out t) || t <= World.Now)
					&& GiveCount(a) < (max == null ? double.MaxValue : max.GetValue(0))) {
					a.GiftTime[b.Id] = World.Now + w.Rule("GiftCoolTime");
					b.SetUser("SocialPoint", b.User.SocialPoint + w.Rule("GiftPoint"));
					a.SetUser("GiveCount", a.User.GiveCount + 1);
				}
				o.Add(New<MsgGiveToFriendAns>("UserInfo", a.User, "Friend", b == null ? m.Friend : Friend(b, a)));
				break;
			}
			case MsgRecommendFriendReq m: {
				Account b = w.Accounts.Values.FirstOrDefault(x => x != a && x.User.Charname == m.Charname);
				// The popup reads 13 as done (the user exists), 14 as recommended before, any other as no such user
				int r = a.Recommended ? 14 : b != null ? 13 : (int)Result.E_NORMAL;
				if (r == 13) {
					a.Recommended = true;
					b.SetUser("RecommendedCount", b.User.RecommendedCount + 1);
				}
				o.Add(New<MsgRecommendFriendAns>("UserInfo", a.User, "Result", r));
				break;
			}
			case MsgVisitReq m: {
				Account b = w.Accounts.Values.FirstOrDefault(x => x.User.Charname == m.Visit.UserInfo.Charname);
				o.Add(New<MsgVisitAns>("Visit", b == null ? m.Visit : New<VisitInfo>("Version", 1, "UserInfo", b.User, "CarInfo", b.Cars,
					"MainGirl", b.Girl(b.User.MainGirl), "PassengerGirl", b.Girl(b.User.PassengerGirl), "WorldTourRec", Opt(b.Rest.HasMyWorldTour, b.Rest.MyWorldTour))));
				break;
			}

			default:
				// MsgRTMatchReq (a real-time match through the platform) has no answer in the protocol.
				Console.Error.WriteLine("no answer for " + msg.GetType().Name);
				break;
			}
			return o;
		}
	}
}
