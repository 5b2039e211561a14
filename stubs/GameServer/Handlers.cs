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

		private static void UseFuel(World w, Account a, int n)
		{
			a.SetUser("Fueltime", Math.Max(a.User.Fueltime, World.Now) + n * w.Rule("FuelFillTime"));
		}

		/// <summary>Adds amount of an item type (a stack of it when one is owned).</summary>
		private static ItemInfo Give(Account a, int itemtype, int amount)
		{
			ItemInfo it = a.Items.FirstOrDefault(x => x.Itemtype == itemtype && x.Equipcarid == 0);
			it = it == null ? New<ItemInfo>("Itemid", a.NewItemId(), "Itemtype", itemtype, "StackNum", amount, "DeltaNum", amount)
				: With(it, "StackNum", it.StackNum + amount, "DeltaNum", amount);
			a.Put(it);
			return it;
		}

		/// <summary>Adds the money and exp of a seed reward ("reward.NAME" or "coupon.CODE").</summary>
		private static RewardInfo Grant(Account a, UserInfo add)
		{
			if (add == null)
				return null;
			a.SetUser("Cash", a.User.Cash + add.Cash, "Coin", a.User.Coin + add.Coin, "Charexp", a.User.Charexp + add.Charexp,
				"SocialPoint", a.User.SocialPoint + add.SocialPoint, "EventRaceTicket", a.User.EventRaceTicket + add.EventRaceTicket);
			return New<RewardInfo>("UserInfo", a.User, "Charexp", add.Charexp);
		}

		private static int SellPrice(World w, int itemtype)
		{
			S_StoreItem s = w.Table<S_ItemTable>().StoreItemList.FirstOrDefault(x => x.ItemType == itemtype);
			return s == null ? 0 : (int)(s.PriceCoin / 2);
		}

		private static Cost SlotCost(World w, CarInfo car) => New<Cost>("Coin", (int)w.Rule("SlotCoin") * (car.SlotNum + 1));

		private static RaceInfo Race(Account a, int zoneid, int raceid)
		{
			RaceZoneInfo z = a.Zone(zoneid);
			return z == null ? null : z.RaceList.FirstOrDefault(r => r.RaceId == raceid);
		}

		/// <summary>Counts a won race in its zone.</summary>
		private static RaceZoneInfo Clear(Account a, int zoneid, RaceInfo race)
		{
			RaceZoneInfo z = a.Zone(zoneid);
			if (z == null || race == null)
				return z;
			race = With(race, "ClearRec", New<ClearInfo>("Flag", 1, "Grade", race.ClearRec.Grade + 1));
			z = With(z, "Race", z.RaceList.Select(r => r.RaceId == race.RaceId ? race : r), "ClearCount", z.ClearCount + 1,
				"CurrentPoint", z.CurrentPoint + race.WinPoint, "DeltaProgress", race.WinPoint);
			a.Put(z);
			return z;
		}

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
				"State", me.Friends.Contains(b.Id) ? 1 : 0);
		}

		private static IEnumerable<FriendInfo> Friends(World w, Account me, IEnumerable<string> ids) =>
			ids.Where(w.Accounts.ContainsKey).Select(id => Friend(w.Accounts[id], me));

		private static bool NameFree(World w, string name) => name.Length > 0 && !w.Accounts.Values.Any(x => x.User.Charname == name);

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
				n.LastLogin = World.Now;
				// The game takes result 0 as a good login.
				o.Add(New<MsgLoginAns>("Result", 0, "SessionInfo", New<SessionInfo>("Accountid", n.Id), "DeviceSetting", w.Device));
				o.Add(n.UserData());
				break;
			}
			case MsgReconnectReq m: {
				Account n;
				if (w.Accounts.TryGetValue(m.SessionInfo.Accountid, out n)) {
					c.Account = n;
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
				bool ok = NameFree(w, m.Name);
				if (ok)
					a.SetUser("Charname", m.Name);
				o.Add(New<MsgSetNicknameAns>("Result", ok ? OK : (int)Result.E_DUPLICATED_ID, "UserInfo", a.User));
				break;
			}
			case MsgSelectPassengerReq m:
				if (m.Passenger == 0 || a.Girl(m.Passenger) != null)
					a.SetUser("PassengerGirl", m.Passenger);
				o.Add(New<MsgSelectPassengerAns>("UserInfo", a.User));
				break;
			case MsgNotifyReq m:
				o.Add(New<MsgNotifyEvent>("UserInfo", a.User, "NotifyInfo", New<NotifyInfo>("InvitationCount", a.Invitations.Count), "MailBox", a.Box()));
				break;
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
				o.Add(New<MsgCarListAns>("Version", m.Version, "CarInfo", w.Table<S_Cars>().CarList.Select(s =>
					New<CarInfo>("Cartype", s.Id, "Grade", s.Grade, "SlotNum", s.Slot, "ColorTable", s.ColorTable, "ColorIndex", s.ColorIndex))));
				break;
			case MsgBuyCarReq m: {
				S_Car s = w.Table<S_Cars>().CarList.FirstOrDefault(x => x.Id == m.CarInfo.Cartype);
				if (s == null || a.Cars.Count >= a.User.GarageSize) {
					o.Add(New<MsgBuyCarAns>("Result", Fail));
				} else if (!a.Pay(s.PriceCash, s.PriceCoin)) {
					o.Add(New<MsgBuyCarAns>("Result", (int)(a.User.Cash < s.PriceCash ? Result.E_INSUFFICIENT_CASH : Result.E_INSUFFICIENT_COIN)));
				} else {
					CarInfo car = New<CarInfo>("Carid", a.NewCarId(), "Cartype", s.Id, "Grade", s.Grade, "SlotNum", s.Slot,
						"ColorTable", s.ColorTable, "ColorIndex", m.CarInfo.HasColorIndex ? m.CarInfo.ColorIndex : s.ColorIndex);
					a.Put(car);
					o.Add(New<MsgBuyCarAns>("Result", OK, "CarInfo", car));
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
				List<CarInfo> done = new List<CarInfo>();
				foreach (CarInfo ci in m.CarInfoList) {
					CarInfo car = a.Car(ci.Carid);
					if (car == null)
						continue;
					a.Put(car = Take(car, ci, "ColorIndex", "DecalIndex", "PlateName", "ColorTable"));
					done.Add(car);
				}
				o.Add(New<MsgCustomizeCarAns>("Result", done.Count > 0 ? OK : Fail, "UserInfo", a.User, "CarInfo", done));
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
			case MsgChangeRacePresetReq m:
				a.Rest = With(a.Rest, "RacePresetSet", m.RacePresetSet);
				o.Add(New<MsgChangeRacePresetAns>("RacePresetSet", m.RacePresetSet));
				break;

			// Parts and items
			case MsgEquipPartsReq m: {
				ItemInfo it = a.Item(m.Itemid);
				if (it == null)
					break;
				List<ItemInfo> changed = new List<ItemInfo>();
				if (m.Equipcarid != 0) {
					foreach (ItemInfo old in a.Items.Where(x => x.Equipcarid == m.Equipcarid && x.Equipindex == m.Equipindex && x.Itemid != m.Itemid).ToList()) {
						ItemInfo off = With(old, "Equipcarid", 0, "Equipindex", 0);
						a.Put(off);
						changed.Add(off);
					}
				}
				a.Put(it = With(it, "Equipcarid", m.Equipcarid, "Equipindex", m.Equipindex));
				changed.Add(it);
				o.Add(New<MsgChangeParts>("ItemInfo", changed, "UserInfo", a.User, "CarInfo", a.Car(m.Equipcarid)));
				break;
			}
			case MsgSellPartsReq m: {
				List<ItemInfo> sold = new List<ItemInfo>();
				for (int i = 0; i < m.ItemidList.Count; i++) {
					ItemInfo it = a.Item(m.ItemidList[i]);
					if (it == null)
						continue;
					int have = Math.Max(1, it.StackNum);
					int n = Math.Min(have, i < m.ItemcntList.Count && m.ItemcntList[i] > 0 ? m.ItemcntList[i] : have);
					a.SetUser("Coin", a.User.Coin + n * SellPrice(w, it.Itemtype));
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
			case MsgGetPriceReq m:
				o.Add(New<MsgGetPriceAns>("Cost", New<Cost>("Coin", SellPrice(w, m.ItemInfo.Itemtype))));
				break;
			case MsgCombinePartsReq m: {
				ItemInfo it = a.Item(m.Itemid);
				if (it == null) {
					o.Add(New<MsgCombinePartsAns>("Result", Fail));
					break;
				}
				List<ItemInfo> used = new List<ItemInfo>();
				foreach (long id in m.ConsumePartsList) {
					ItemInfo p = a.Item(id);
					if (p == null || id == m.Itemid)
						continue;
					a.Items.Remove(p);
					used.Add(With(p, "StackNum", 0));
				}
				a.Put(it = With(it, "PrevItemLevel", it.ItemLevel, "ItemLevel", it.ItemLevel + used.Count));
				o.Add(New<MsgCombinePartsAns>("Result", OK, "Consumed", used, "Upgraded", it, "UserInfo", a.User, "CarInfo", a.Car(it.Equipcarid)));
				break;
			}
			case MsgExpandSlotReq m: {
				// Slot type 0 items, 1 parts, 3 a girl's wardrobe.
				int add = (int)w.Rule("SlotExpand");
				MyGirlInfo g = m.SlotType == 3 ? a.Girl(m.GirlInfo.Girlid) : null;
				if (a.Pay((long)w.Rule("SlotExpandCash"), 0)) {
					if (m.SlotType == 0) a.SetUser("ItemSlotNum", a.User.ItemSlotNum + add);
					else if (m.SlotType == 1) a.SetUser("PartsSlotNum", a.User.PartsSlotNum + add);
					else if (g != null) a.Put(g = With(g, "GirlItemSlotNum", g.GirlItemSlotNum + add));
				}
				o.Add(New<MsgExpandSlotAns>("UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgUseItemReq m: {
				ItemInfo it = a.Item(m.Item.Itemid);
				int n = Math.Max(1, m.ItemAmount);
				if (it == null || Math.Max(1, it.StackNum) < n) {
					o.Add(New<MsgUseItemAns>("Result", Fail, "RequestedItem", m.Item));
					break;
				}
				// A fuel item (category 605) fills the tank by its Param a piece.
				IMessageLite kind = w.Entry("S_ItemTable", "Item", "Id", it.Itemtype);
				if (kind != null && (int)Get(kind, "Category") == 605)
					a.SetUser("Fueltime", Math.Max(World.Now, a.User.Fueltime - n * (int)Get(kind, "Param") * w.Rule("FuelFillTime")));
				it = With(it, "StackNum", Math.Max(1, it.StackNum) - n, "DeltaNum", -n);
				if (it.StackNum == 0)
					a.Items.RemoveAll(x => x.Itemid == it.Itemid);
				else
					a.Put(it);
				// A gift to a girl raises her familiarity.
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				if (g != null)
					a.Put(g = With(g, "Familiarity", g.Familiarity + n * (int)w.Rule("GiftFamiliarity"), "DeltaFamiliarity", n * (int)w.Rule("GiftFamiliarity")));
				o.Add(New<MsgUseItemAns>("Result", OK, "RequestedItem", m.Item, "ItemInfo", new[] { it }, "UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgSellGirlItemReq m: {
				List<GirlItemInfo> sold = new List<GirlItemInfo>();
				foreach (long id in m.ItemidList) {
					GirlItemInfo gi = a.GirlItems.FirstOrDefault(x => x.ItemId == id);
					if (gi == null)
						continue;
					a.GirlItems.Remove(gi);
					IMessageLite s = w.Entry("S_GirlTable", "GirlItemInfo", "Id", gi.ItemType);
					a.SetUser("Coin", a.User.Coin + (s == null ? 0 : (int)Get(s, "SellPrice")));
					sold.Add(With(gi, "StackNum", 0));
				}
				o.Add(New<MsgDeleteGirlItemAns>("GirlItemInfo", sold, "UserInfo", a.User));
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
				S_StoreItem s = w.Table<S_ItemTable>().StoreItemList.FirstOrDefault(x => x.Id == m.StoreItemId);
				int count = Math.Max(1, m.Buycount);
				int r;
				RewardInfo reward = null;
				if (s == null)
					r = Fail;
				else if (s.PriceRealMoney > 0 || s.PriceRealMoneyInt > 0)
					r = (int)Result.E_INSUFFICIENT_CASH;	// bought with real money: never paid here
				else if (!a.Pay((long)s.PriceCash * count, s.PriceCoin * count))
					r = (int)(a.User.Cash < (long)s.PriceCash * count ? Result.E_INSUFFICIENT_CASH : Result.E_INSUFFICIENT_COIN);
				else {
					r = OK;
					reward = New<RewardInfo>("ItemInfo", new[] { Give(a, s.ItemType, s.Amount * count) }, "UserInfo", a.User);
				}
				o.Add(New<MsgBuyProductAns>("Result", r, "StoreItemId", m.StoreItemId, "Buycount", count, "TransactionId", m.TransactionId,
					"UserInfo", a.User, "RewardInfo", reward));
				break;
			}
			case MsgUseCouponReq m: {
				UserInfo add;
				bool ok = w.Coupons.TryGetValue(m.CouponString, out add) && a.Coupons.Add(m.CouponString);
				o.Add(New<MsgUseCouponAns>("Result", ok ? OK : Fail, "Code", ok ? OK : Fail, "RewardInfo", ok ? Grant(a, add) : null));
				break;
			}

			// Mail and rewards
			case MsgCheckMailBoxReq m:
				o.Add(New<MsgCheckMailBoxAns>("MailBox", a.Box(), "OpenPopup", m.OpenPopup ? (object)1 : null));
				break;
			case MsgGetMailItemReq m: {
				MailInfo mail = a.Mails.FirstOrDefault(x => x.MailId == m.Mail.MailId);
				ItemInfo it = null;
				if (mail != null) {
					a.Mails.Remove(mail);
					it = Give(a, mail.Itemtype, Math.Max(1, mail.Itemnum));
				}
				o.Add(New<MsgGetMailItemAns>("UserInfo", a.User, "MailBox", a.Box(), "ItemInfo", One(it)));
				break;
			}
			case MsgGetDailyQuestRewardReq m: {
				int day = (int)(World.Now / 86400);
				RewardInfo r = a.DailyDay == day ? null : Grant(a, w.Reward("daily"));
				a.DailyDay = day;
				o.Add(New<MsgGetDailyQuestRewardAns>("RewardInfo", r));
				break;
			}
			case MsgSetQuestStateReq m: {
				QuestInfo q = m.QuestInfo;
				a.Rest = With(a.Rest, "QuestSet", New<QuestSet>("Quest", a.Rest.QuestSet.QuestList
					.Where(x => x.Girlid != q.Girlid || x.Questtype != q.Questtype).Append(q)));
				o.Add(New<MsgSetQuestStateAns>("QuestInfo", q));
				break;
			}
			case MsgGetMemoryRewardReq m:
				a.Rest = With(a.Rest, "MyMemorySet", m.MyMemorySet);
				Grant(a, w.Reward("memory"));
				o.Add(New<MsgGetMemoryRewardAns>("MyMemorySet", m.MyMemorySet, "UserInfo", a.User));
				break;

			// Girls
			case MsgSetMainGirlReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				if (g != null)
					a.SetUser("MainGirl", g.Girlid);
				o.Add(New<MsgSetMainGirlAns>("UserInfo", a.User, "GirlInfo", One(g)));
				break;
			}
			case MsgCollectFamiliarityReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				if (g != null && g.NextFamiliarityTime <= World.Now) {
					a.SetUser("Coin", a.User.Coin + g.NextCoin);
					a.Put(g = With(g, "NextFamiliarityTime", World.Now + w.Rule("CollectTime")));
				}
				o.Add(New<MsgCollectFamiliarityAns>("GirlInfo", g, "UserInfo", a.User));
				break;
			}
			case MsgUpdateMyGirlInfoReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				if (g != null)
					a.Put(g = Take(g, m.GirlInfo, "Dress", "DressSlot", "SpecialDressSlot", "SpecialDressVisibleCheck", "AccessaryFlag",
						"AccessorySlot1", "AccessorySlot2", "AccessorySlot3", "AccessorySlot4"));
				o.Add(New<MsgUpdateMyGirlInfoAns>("UpdateGirlInfo", One(g)));
				break;
			}
			case MsgUpdateGirlMemoryReq m:
				a.Rest = With(a.Rest, "GirlMemorySet", m.GirlMemorySet);
				o.Add(New<MsgUpdateGirlMemoryAns>("UserInfo", a.User, "GirlMemorySet", m.GirlMemorySet));
				break;
			case MsgGetGirlMemoryRewardReq m:
				a.Rest = With(a.Rest, "GirlMemorySet", m.GirlMemorySet);
				Grant(a, w.Reward("memory"));
				o.Add(New<MsgGetGirlMemoryRewardAns>("GirlMemorySet", m.GirlMemorySet, "UserInfo", a.User));
				break;
			case MsgGirlExpansionInfoReq m:
				o.Add(New<MsgGirlExpansionInfoAns>("GirlInfo", a.Girl(m.GirlInfo.Girlid)));
				break;
			case MsgGirlExpansionCritClearReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				GirlExpansionCritInfo crit = g?.GirlExpansionCritInfoList.FirstOrDefault(x => x.Critid == m.Critid);
				if (crit != null && a.Pay(crit.ClearCash, 0))
					a.Put(g = With(g, "GirlExpansionCritInfo", g.GirlExpansionCritInfoList.Select(x => x.Critid == m.Critid ? With(x, "ClearCash", 0, "CurrentValue", -1) : x)));
				o.Add(New<MsgGirlExpansionCritClearAns>("UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgGirlRarityExpandReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				bool ok = g != null && g.GirlExpansionCritInfoList.All(x => x.ClearCash == 0);
				if (ok)
					a.Put(g = With(g, "Rarity", g.Rarity + 1, "GirlExpansionCritInfo", new GirlExpansionCritInfo[0]));
				o.Add(New<MsgGirlRarityExpandAns>("Result", ok ? OK : Fail, "UserInfo", a.User, "GirlInfo", g));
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
			case MsgDateProposeReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				bool ok = g != null && g.DateCoolTime <= World.Now && a.Pay(m.Cost.Cash, m.Cost.Coin);
				if (ok)
					a.Put(g = With(g, "DateCoolTime", World.Now + w.Rule("DateCoolTime")));
				o.Add(New<MsgDateProposeAns>("Result", ok ? OK : Fail, "UserInfo", a.User, "GirlInfo", g));
				break;
			}
			case MsgDateStartReq m: {
				MyGirlInfo g = a.Girl(m.GirlInfo.Girlid);
				int r = g == null ? Fail : Fuel(w, a) <= 0 ? (int)Result.E_NO_OIL : OK;
				if (r == OK) {
					UseFuel(w, a, 1);
					c.DateGirl = g.Girlid;
				}
				o.Add(New<MsgDateStartAns>("Result", r, "UserInfo", a.User, "DatePlace", m.DatePlace, "StartOption", 0));
				break;
			}
			case MsgDateStopReq m: {
				MyGirlInfo g = a.Girl(c.DateGirl);
				int add = (int)w.Rule("DateFamiliarity");
				if (g != null)
					a.Put(g = With(g, "Familiarity", g.Familiarity + add, "DeltaFamiliarity", add));
				c.DateGirl = 0;
				o.Add(New<MsgDateResultAns>("UserInfo", a.User, "GirlInfo", g, "UpdateGirlInfo", One(g)));
				break;
			}

			// Races
			case MsgBattleStartReq m: {
				// The race takes the fuel the car burns (CarInfo.FuelConsume, one at least).
				CarInfo mine = a.Car(a.User.Currentcar);
				int need = Math.Max(1, mine == null ? 0 : mine.FuelConsume);
				if (Fuel(w, a) < need) {
					o.Add(New<MsgBattleStartAns>("Result", (int)Result.E_NO_OIL));
					break;
				}
				UseFuel(w, a, need);
				RaceInfo race = Race(a, m.ZoneId, m.BattleId);
				o.Add(New<MsgBattleStartAns>("Result", OK, "RaceType", m.RaceType, "ZoneId", m.ZoneId, "BattleId", m.BattleId,
					"WRaceId", m.WRaceId, "BuffFlag", m.BuffFlag, "UserInfo", a.User, "MyCarInfo", a.Car(a.User.Currentcar),
					"RaceInfo", race, "Track", IfSet(race, "Track"), "OpponentCarInfo", IfSet(race, "OpponentCarInfo"), "Passenger", Opt(a.User.HasPassengerGirl, a.User.PassengerGirl),
					"RaceZoneList", One(a.Zone(m.ZoneId)), "NitroReadyNum", (int)w.Rule("RaceBoosters")));
				break;
			}
			case MsgBattleResultReq m: {
				RaceInfo race = Race(a, m.ZoneId, m.BattleId);
				RaceZoneInfo z = a.Zone(m.ZoneId);
				// Won by the records: the player finished, before the opponent or with the opponent
				// still on the track (no time); a hired driver's race is won as sent.
				bool win = m.IsSubDriver ? m.IsPlayerWin : !m.Withdraw && race != null && m.TimeRecord > 0
					&& (m.OpponentTimeRecord <= 0 || m.TimeRecord < m.OpponentTimeRecord);
				// The drift record: the count of each grade, the longest run of good or better, and the
				// clear grade (SSS 0 .. B 4) from the share of great and perfect drifts.
				List<RaceAction> shifts = m.RaceAction.ActionList.Where(x => x.Action >= (int)RaceActionType.RAT_MISS_SHIFT && x.Action <= (int)RaceActionType.RAT_PERFECT_SHIFT).ToList();
				int combo = 0, run = 0;
				foreach (RaceAction x in shifts)
					combo = Math.Max(combo, run = x.Action >= (int)RaceActionType.RAT_GOOD_SHIFT ? run + 1 : 0);
				double best = shifts.Count(x => x.Action >= (int)RaceActionType.RAT_GREAT_SHIFT) / (double)Math.Max(1, shifts.Count);
				int grade = best >= 0.9 ? 0 : best >= 0.7 ? 1 : best >= 0.5 ? 2 : best >= 0.3 ? 3 : 4;
				RaceActionList record = New<RaceActionList>("Action", shifts.GroupBy(x => x.Action).Select(g => New<RaceAction>("Action", g.Key, "Count", g.Count())), "ComboCount", combo);
				RewardInfo reward = null;
				DeltaInfo delta = New<DeltaInfo>("Coin", 0, "Charexp", 0);
				int compensation = 0;
				UserInfo user = a.User;
				MyGirlInfo unlocked = null;
				if (win && race != null) {
					// The race's credit, the boosters left turned to credit, its win points as
					// experience; a level reached fills the tank
					compensation = m.LeftBoost * (int)w.Rule("BoosterCoin");
					delta = New<DeltaInfo>("Coin", race.RewardCoin + compensation, "Charexp", race.WinPoint);
					a.SetUser("Coin", a.User.Coin + delta.Coin, "Charexp", a.User.Charexp + delta.Charexp);
					S_PlayerLevel next = w.Table<S_PlayerLevelTable>().LevelList.FirstOrDefault(l => l.Level == a.User.Charlevel + 1);
					if (next != null && a.User.Charexp >= next.Exp)
						a.SetUser("Charlevel", next.Level, "Charexp", a.User.Charexp - next.Exp, "Fueltime", 0.0);
					user = next != null && a.User.Charlevel == next.Level ? With(a.User, "LevelUp", New<LevelUpInfo>("Level", next.Level, "FuelMax", a.User.Fuelvalue)) : a.User;
					// The race is cleared (its reward waits on the map), its record the best grade
					// it was won with (a bit each, SSS first)
					int bestGrade = race.ClearRec.Flag > 0 ? Math.Min(grade, (int)Math.Log(race.ClearRec.Flag, 2)) : grade;
					z = Clear(a, m.ZoneId, race);
					race = With(Race(a, m.ZoneId, m.BattleId), "State", race.State | (int)RaceInfo.Types.EnumRaceState.CLEAR, "ClearRec", New<ClearInfo>("Flag", 1 << bestGrade, "Grade", bestGrade));
					a.Put(z = With(z, "Race", z.RaceList.Select(r => r.RaceId == race.RaceId ? race : r)));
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
				o.Add(New<MsgBattleResultAns>("RaceType", m.RaceType, "IsPlayerWin", win, "Withdraw", m.Withdraw ? (object)true : null,
					"IsSubDriver", m.IsSubDriver, "UserInfo", user, "Race", race, "RaceZoneList", One(z), "RewardInfo", reward,
					"MyCarInfo", a.Car(a.User.Currentcar), "OpponentCarInfo", IfSet(race, "OpponentCarInfo"), "Track", IfSet(race, "Track"),
					"ClearRec", win ? New<ClearInfo>("Grade", grade) : null, "DeltaInfo", delta, "BoostCompensation", compensation,
					"MyTimeRecord", m.TimeRecord, "OpponentTimeRecord", m.OpponentTimeRecord, "MyMaxSpeed", m.LinearMaxSpeed,
					"MyMaxDriftSpeed", m.CornerMaxSpeed, "LeftBoost", m.LeftBoost, "RaceAction", record,
					"RetryFuel", Math.Max(1, a.Car(a.User.Currentcar) == null ? 0 : a.Car(a.User.Currentcar).FuelConsume),
					"NewGirl", unlocked == null ? null : (object)unlocked.Girlid, "UnlockGirlInfo", unlocked,
					"GgraphPatch", unlocked == null ? null : New<GGraph>("Gnode", One(New<GNode>("State", (int)GNode.Types.EnumGNodeState.Checked, "GirlInfo", unlocked)))));
				break;
			}
			case MsgRaceRewardReq m: {
				// The first-play reward of a race, once.
				RaceInfo race = Race(a, m.ZoneId, m.RaceId);
				RewardInfo reward = null;
				if (race != null && race.FirstPlayReward) {
					reward = New<RewardInfo>("ItemInfo", One(race.ItemInfo.Itemtype != 0 ? Give(a, race.ItemInfo.Itemtype, Math.Max(1, race.ItemInfo.StackNum)) : null), "UserInfo", a.User);
					race = With(race, "FirstPlayReward", false);
				}
				if (race != null) {
					// The claimed clear is complete: the race can be raced again
					race = With(race, "State", race.State & ~(int)RaceInfo.Types.EnumRaceState.CLEAR | (int)RaceInfo.Types.EnumRaceState.COMPLETE);
					RaceZoneInfo z = a.Zone(m.ZoneId);
					a.Put(With(z, "Race", z.RaceList.Select(r => r.RaceId == race.RaceId ? race : r)));
				}
				o.Add(New<MsgRaceRewardAns>("UserInfo", a.User, "Race", race, "RewardInfo", reward, "RaceZoneList", One(a.Zone(m.ZoneId))));
				break;
			}
			case MsgBattleClearReq m:
				Clear(a, m.ZoneId, Race(a, m.ZoneId, m.RaceId));
				o.Add(New<MsgBattleClearAns>("UserInfo", a.User, "RaceZoneList", One(a.Zone(m.ZoneId))));
				break;
			case MsgRefreshEventRaceReq m:
				o.Add(New<MsgRefreshEventRaceAns>("UpdateData", New<UpdateData>("UserInfo", a.User, "RaceZone", a.Zones)));
				break;
			case MsgEventRaceRewardReq m: {
				RaceZoneInfo z = a.Zone(m.ZoneId);
				RewardInfo r = null;
				if (z != null && z.ClearCount > 0) {
					r = Grant(a, w.Reward("eventrace"));
					a.Put(z = With(z, "ClearCount", 0));
				}
				o.Add(New<MsgEventRaceRewardAns>("UserInfo", a.User, "RewardInfo", r, "RaceZoneList", One(z)));
				break;
			}
			case MsgBattleMatchReq m: {
				// Another account is the opponent; with none the match runs out at its end time.
				Account b = w.Accounts.Values.Where(x => x != a && x.Cars.Count > 0).OrderBy(x => Guid.NewGuid()).FirstOrDefault();
				o.Add(New<MsgBattleMatchAns>("Result", 1, "MatchEndTime", World.Now + w.Rule("MatchTime"), "UserInfo", a.User,
					"Track", w.Tracks.Values.FirstOrDefault()));
				if (b != null)
					o.Add(New<MsgBattleMatchResult>("OpponentUserInfo", b.User, "OpponentCarInfo", b.Car(b.User.Currentcar) ?? b.Cars[0],
						"OpponentRecord", Opt(b.Rest.HasMyWorldTour, b.Rest.MyWorldTour), "BattleStartTime", World.Now + 3));
				break;
			}
			case MsgStopMatchReq m:
				o.Add(New<MsgStopMatchAns>("UserInfo", a.User, "MyWorldTour", Opt(a.Rest.HasMyWorldTour, a.Rest.MyWorldTour)));
				break;
			case MsgOpenWorldTourReq m:
				o.Add(New<MsgOpenWorldTourAns>("WorldTour", a.Rest.WorldTour, "MyWorldTour", Opt(a.Rest.HasMyWorldTour, a.Rest.MyWorldTour)));
				break;
			case MsgWorldTourRewardReq m:
				o.Add(New<MsgWorldTourRewardAns>("UserInfo", a.User, "RewardInfo", Grant(a, w.Reward("worldtour"))));
				break;
			case MsgGetWRaceInfoReq m:
				o.Add(New<MsgGetWRaceInfoAns>("WraceSet", a.Rest.WraceSet, "MyWRaceRec", a.Rest.MyWRaceRec));
				break;
			case MsgWRaceRewardReq m:
				o.Add(New<MsgWRaceRewardAns>("UserInfo", a.User, "RewardInfo", Grant(a, w.Reward("wrace"))));
				break;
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
				o.Add(New<MsgFriendCandidateListAns>("Friends", Friends(w, a, w.Accounts.Keys.Where(id => id != a.Id && !a.Friends.Contains(id)).Take(20))));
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
				if (b != null && a.Friends.Contains(b.Id) && (!a.GiftTime.TryGetValue(b.Id, out t) || t <= World.Now)) {
					a.GiftTime[b.Id] = World.Now + w.Rule("GiftCoolTime");
					b.SetUser("SocialPoint", b.User.SocialPoint + w.Rule("GiftPoint"));
					a.SetUser("GiveCount", a.User.GiveCount + 1);
				}
				o.Add(New<MsgGiveToFriendAns>("UserInfo", a.User, "Friend", b == null ? m.Friend : Friend(b, a)));
				break;
			}
			case MsgRecommendFriendReq m: {
				Account b = w.Accounts.Values.FirstOrDefault(x => x != a && x.User.Charname == m.Charname);
				if (b != null && !a.Recommended) {
					a.Recommended = true;
					b.SetUser("RecommendedCount", b.User.RecommendedCount + 1);
				}
				o.Add(New<MsgRecommendFriendAns>("UserInfo", a.User, "Result", b != null ? Result.E_SUCCESS : Result.E_NORMAL));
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
