// Stand-in for the game's server: its state (static tables, accounts made by join-in and kept while it
// runs) seeded from seed.txt, and helpers that build the game's messages by field name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Google.ProtocolBuffers;

namespace GameServer
{
	/// <summary>Builds and changes the game's messages by field name (property or field name).</summary>
	public static class Msg
	{
		/// <summary>A copy of m with the given fields set; null values are left unset, lists replace.</summary>
		public static T With<T>(T m, params object[] kv) where T : IMessageLite
		{
			IBuilderLite b = m.WeakToBuilder();
			PBValues v = ((IPBMessage)b).Values;
			for (int i = 0; i < kv.Length; i += 2) {
				if (kv[i + 1] == null)
					continue;
				PBFieldInfo f = v.Schema.Field((string)kv[i]);
				if (f.Repeated) {
					IList l = v.List(f);
					l.Clear();
					foreach (object e in (IEnumerable)kv[i + 1])
						l.Add(f.Coerce(e));
				} else {
					v.Set(f, f.Coerce(kv[i + 1]));
				}
			}
			return (T)b.WeakBuild();
		}

		public static T New<T>(params object[] kv) where T : IMessageLite, new()
		{
			return With(new T(), kv);
		}

		public static object Get(IMessageLite m, string field)
		{
			PBValues v = ((IPBMessage)m).Values;
			return v.Get(v.Schema.Field(field));
		}

		/// <summary>The field's value when it is set, else null.</summary>
		public static object IfSet(IMessageLite m, string field)
		{
			if (m == null)
				return null;
			PBValues v = ((IPBMessage)m).Values;
			PBFieldInfo f = v.Schema.Field(field);
			return v.Has(f) ? v.Get(f) : null;
		}

		/// <summary>Applies one seed line: the path walks message fields (a list's last entry; the last
		/// list gets a new entry), then the values are set from text.</summary>
		public static IMessageLite Apply(IMessageLite m, string[] path, int i, Dictionary<string, string> values)
		{
			IBuilderLite b = m.WeakToBuilder();
			PBValues v = ((IPBMessage)b).Values;
			if (i == path.Length) {
				foreach (KeyValuePair<string, string> kv in values) {
					PBFieldInfo f = v.Schema.Field(kv.Key);
					if (f.Repeated) {
						foreach (string s in kv.Value.Split(','))
							v.List(f).Add(Parse(f.Type, s));
					} else {
						v.Set(f, Parse(f.Type, kv.Value));
					}
				}
			} else {
				PBFieldInfo f = v.Schema.Field(path[i]);
				if (!f.Repeated) {
					v.Set(f, Apply((IMessageLite)v.Get(f), path, i + 1, values));
				} else {
					IList l = v.List(f);
					if (i == path.Length - 1 || l.Count == 0)
						l.Add(Apply((IMessageLite)Activator.CreateInstance(f.Type), path, i + 1, values));
					else
						l[l.Count - 1] = Apply((IMessageLite)l[l.Count - 1], path, i + 1, values);
				}
			}
			return b.WeakBuild();
		}

		private static object Parse(Type t, string s)
		{
			if (t == typeof(string)) return s;
			if (t.IsEnum) return Enum.Parse(t, s);
			if (t == typeof(ByteString)) return ByteString.CopyFromUtf8(s);
			return Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>One player's account and what it owns.</summary>
	public sealed class Account
	{
		public string Id, Passwd, AuthString, MemberNo;
		public UserInfo User;
		public List<CarInfo> Cars;
		public List<ItemInfo> Items;
		public List<MyGirlInfo> Girls;
		public List<RaceZoneInfo> Zones;
		public List<GirlItemInfo> GirlItems;
		public List<MailInfo> Mails;
		/// <summary>The rest of the user data (quests, memories, presets, ...), kept as sent.</summary>
		public MsgUserData Rest;
		public HashSet<string> Friends = new HashSet<string>(), Invitations = new HashSet<string>();
		public Dictionary<string, double> GiftTime = new Dictionary<string, double>();
		public int GiveDay;
		/// <summary>The connection signed in to the account, while there is one.</summary>
		public Connection Online;
		public HashSet<string> Coupons = new HashSet<string>();
		public double LastLogin;
		public bool Recommended;
		/// <summary>The actions of its last race run to the end, which its car replays as a match's opponent (none: never raced).</summary>
		public RaceActionList Record;

		public CarInfo Car(int carid) => Cars.FirstOrDefault(c => c.Carid == carid);
		public ItemInfo Item(long itemid) => Items.FirstOrDefault(i => i.Itemid == itemid);
		public MyGirlInfo Girl(int girlid) => Girls.FirstOrDefault(g => g.Girlid == girlid);
		public RaceZoneInfo Zone(int zoneid) => Zones.FirstOrDefault(z => z.ZoneId == zoneid);

		public void Put(CarInfo c) { Replace(Cars, c, x => x.Carid == c.Carid); }
		public void Put(ItemInfo i) { Replace(Items, i, x => x.Itemid == i.Itemid); }
		public void Put(MyGirlInfo g) { Replace(Girls, g, x => x.Girlid == g.Girlid); }
		public void Put(RaceZoneInfo z) { Replace(Zones, z, x => x.ZoneId == z.ZoneId); }

		private static void Replace<T>(List<T> list, T v, Predicate<T> same)
		{
			int i = list.FindIndex(same);
			if (i < 0) list.Add(v); else list[i] = v;
		}

		public void SetUser(params object[] kv) { User = Msg.With(User, kv); }

		/// <summary>Takes the price when the money is there.</summary>
		public bool Pay(long cash, long coin)
		{
			if (User.Cash < cash || User.Coin < coin)
				return false;
			SetUser("Cash", User.Cash - cash, "Coin", User.Coin - coin);
			return true;
		}

		public int NewCarId() => Cars.Count == 0 ? 1 : Cars.Max(c => c.Carid) + 1;
		public long NewItemId() => Items.Count == 0 ? 1 : Items.Max(i => i.Itemid) + 1;

		public MsgUserData UserData()
		{
			// The collection keeps every car type the account has had.
			Rest = Msg.With(Rest, "Collections", Msg.New<Collections>("Collection", Rest.Collections.CollectionList.Union(Cars.Select(c => c.Cartype))));
			return Msg.With(Rest, "UserInfo", User, "Cars", Msg.New<Cars>("CarInfo", Cars), "Items", Msg.New<Items>("ItemInfo", Items),
				"MyGirls", Msg.New<MyGirls>("MyGirlInfo", Girls), "RaceZones", Msg.New<RaceZones>("RaceZone", Zones),
				"GirlItems", Msg.New<GirlItems>("GirlItemInfo", GirlItems), "MailBox", Box(),
				"NotifyInfo", Msg.New<NotifyInfo>("InvitationCount", Invitations.Count));
		}

		public MailBox Box() => Msg.New<MailBox>("Mail", Mails, "Count", Mails.Count);
	}

	/// <summary>The server's state: the static tables, the seed of a new account, and the accounts.</summary>
	public sealed class World
	{
		/// <summary>The static data files MetaData loads, sent at patch time as Name.pb.</summary>
		public static readonly string[] TableNames = {
			"S_Cars", "S_ItemTable", "S_GirlTable", "S_GirlMemoryTable", "S_BattleTable", "S_ScriptTable",
			"S_AchievementTable", "S_PlayerLevelTable", "S_TrackTable", "S_TextTable", "VConstTable" };

		public readonly Dictionary<string, IMessageLite> Tables = new Dictionary<string, IMessageLite>();
		public MsgUserData NewUser = new MsgUserData();
		public DeviceSettingInfo Device = new DeviceSettingInfo();
		/// <summary>Coupon code, and reward name, to the user info amounts it adds.</summary>
		public readonly Dictionary<string, UserInfo> Coupons = new Dictionary<string, UserInfo>();
		/// <summary>Prices, times and amounts of the game's rules ("rule Name=value").</summary>
		public readonly Dictionary<string, double> Rules = new Dictionary<string, double>();
		public readonly Dictionary<string, Account> Accounts = new Dictionary<string, Account>();
		public readonly Dictionary<int, TrackInfo> Tracks = new Dictionary<int, TrackInfo>();
		/// <summary>The weekly race's week: its season (WSeasonId) and the time it ends (0 before the first look at it).</summary>
		public int WSeason;
		public double WRaceEnd;

		/// <summary>Seconds since 1970-01-01 08:00 UTC, the clock of Session.GetSystemTime.</summary>
		public static double Now => (DateTime.UtcNow - new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc)).TotalSeconds;

		private static readonly Regex Pair = new Regex("(\\w+)=(\"[^\"]*\"|\\S+)");

		/// <summary>
		/// seed.txt: one message a line, "path Field=value ..." (a value with spaces in quotes, a list
		/// as a,b,c). The path starts with a table name, "user" (the user data of a new account),
		/// "device" (the device settings sent at login), "coupon.CODE" (user info
		/// amounts it adds), "rule" (numbers of the game's rules) or "account.ID" (an account made with
		/// the password Passwd once the file is read, its other values set on its user info; "account.ID.Action"
		/// adds an action to the record of its last race, "account.ID.Field ..." sets a field of the rest of
		/// its user data, "account.ID.Items.ItemInfo ..." adds an item).
		/// </summary>
		public static World Load(string file)
		{
			World w = new World();
			foreach (string name in TableNames) {
				Type t = typeof(MsgDispatch).Assembly.GetType(name);
				if (t != null)
					w.Tables[name] = (IMessageLite)Activator.CreateInstance(t);
			}
			int n = 0;
			List<KeyValuePair<string[], Dictionary<string, string>>> accounts = new List<KeyValuePair<string[], Dictionary<string, string>>>();
			foreach (string raw in File.ReadLines(file)) {
				++n;
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				string[] path = line.Split(' ')[0].Split('.');
				Dictionary<string, string> values = new Dictionary<string, string>();
				foreach (Match m in Pair.Matches(line.Substring(path.Sum(p => p.Length + 1) - 1)))
					values[m.Groups[1].Value] = m.Groups[2].Value.Trim('"');
				try {
					string[] rest = path.Skip(1).ToArray();
					if (path[0] == "user")
						w.NewUser = (MsgUserData)Msg.Apply(w.NewUser, rest, 0, values);
					else if (path[0] == "device")
						w.Device = (DeviceSettingInfo)Msg.Apply(w.Device, rest, 0, values);
					else if (path[0] == "coupon")
						w.Coupons[path[1]] = (UserInfo)Msg.Apply(new UserInfo(), new string[0], 0, values);
					else if (path[0] == "rule")
						foreach (KeyValuePair<string, string> kv in values)
							w.Rules[kv.Key] = double.Parse(kv.Value, CultureInfo.InvariantCulture);
					else if (path[0] == "account")
						accounts.Add(new KeyValuePair<string[], Dictionary<string, string>>(path, values));
					else {
						if (!w.Tables.ContainsKey(path[0]))
							w.Tables[path[0]] = (IMessageLite)Activator.CreateInstance(typeof(MsgDispatch).Assembly.GetType(path[0], true));
						w.Tables[path[0]] = Msg.Apply(w.Tables[path[0]], rest, 0, values);
					}
				} catch (Exception e) when (e is ArgumentException || e is FormatException || e is TypeLoadException) {
					Console.Error.WriteLine(file + ":" + n + ": skipped: " + e.Message);
				}
			}
			foreach (KeyValuePair<string[], Dictionary<string, string>> acc in accounts) {
				if (acc.Key.Length > 2) {
					Account r = w.Accounts[acc.Key[1]];
					if (acc.Key[2] == "Action")
						r.Record = (RaceActionList)Msg.Apply(r.Record ?? new RaceActionList(), acc.Key.Skip(2).ToArray(), 0, acc.Value);
					else
						r.Rest = (MsgUserData)Msg.Apply(r.Rest, acc.Key.Skip(2).ToArray(), 0, acc.Value);
					if (acc.Key[2] == "Items")
						r.Items = r.Rest.Items.ItemInfoList.ToList();
					continue;
				}
				Account a = w.Join(acc.Key[1], acc.Value["Passwd"], acc.Key[1]);
				acc.Value.Remove("Passwd");
				a.User = (UserInfo)Msg.Apply(a.User, new string[0], 0, acc.Value);
			}
			return w;
		}

		public double Rule(string name)
		{
			double v;
			return Rules.TryGetValue(name, out v) ? v : 0;
		}

		/// <summary>The entry of a table's list whose key field has the value, by name.</summary>
		public IMessageLite Entry(string table, string list, string key, object value)
		{
			IMessageLite t;
			if (!Tables.TryGetValue(table, out t))
				return null;
			return ((IEnumerable)Msg.Get(t, list)).Cast<IMessageLite>().FirstOrDefault(e => Equals(Msg.Get(e, key), value));
		}

		public T Table<T>() where T : IMessageLite, new()
		{
			IMessageLite t;
			return Tables.TryGetValue(typeof(T).Name, out t) ? (T)t : new T();
		}

		/// <summary>The data patch: each table file in MsgData chunks, then the end of the patch.</summary>
		public IEnumerable<IMessageLite> Patch()
		{
			const int chunk = 16 * 1024;
			foreach (KeyValuePair<string, IMessageLite> t in Tables) {
				byte[] data = t.Value.ToByteArray();
				yield return Msg.New<MsgStartData>("Size", data.Length, "Name", t.Key);
				for (int off = 0; off < data.Length; off += chunk)
					yield return Msg.New<MsgData>("Data", ByteString.CopyFrom(data, off, Math.Min(chunk, data.Length - off)), "Name", t.Key);
				yield return Msg.New<MsgEndData>("Name", t.Key);
			}
			yield return Msg.New<MsgDataPatchEnd>("Result", (int)Result.E_SUCCESS);
		}

		/// <summary>A new account from the seed's user data.</summary>
		public Account Join(string id, string passwd, string name)
		{
			MsgUserData u = NewUser;
			Account a = new Account {
				Id = id, Passwd = passwd, AuthString = NewToken(),
				User = Msg.With(u.UserInfo, "Charname", name),
				Cars = u.Cars.CarInfoList.ToList(), Items = u.Items.ItemInfoList.ToList(),
				Girls = u.MyGirls.MyGirlInfoList.ToList(),
				// An event zone's ExpireTime in the seed counts from the join too
				Zones = u.RaceZones.RaceZoneList.Select(z => z.ExpireTime == 0 ? z : Msg.With(z, "ExpireTime", Now + z.ExpireTime)).ToList(),
				GirlItems = u.GirlItems.GirlItemInfoList.ToList(), Mails = u.MailBox.MailList.ToList(),
				// A spot sale's ExipreTime in the seed counts from the join
				Rest = Msg.With(u, "SpotSale", u.SpotSaleList.Select(x => Msg.With(x, "ExipreTime", Now + x.ExipreTime))),
				// Its making is its last login until it signs in (the friend screens show the time since)
				LastLogin = Now,
			};
			Accounts[id] = a;
			return a;
		}

		public static string NewToken() => Guid.NewGuid().ToString("N");
	}
}
