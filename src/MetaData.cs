using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's static data: the tables that the data patch writes as .pb files (one container
/// message a file, the file named after the message, see SessionEventHandler), the texts, and the
/// look-ups GameData and the screens call on them. A table whose file is missing reads as empty.
/// </summary>
public class MetaData : MonoBehaviour
{
	/// <summary>Tutorial steps that screens compare with tutorialStep.</summary>
	public static class TutorialStep
	{
		public const EnumCompletion ShopToComplete = EnumCompletion.OPEN_SHOP;
		public const EnumCompletion BATTLEMAP_SELECT_NOTPASSENGER_GIRL = EnumCompletion.CHECK_PASSANGER;
	}

	/// <summary>Where a message the player sends out goes.</summary>
	public enum GameMessageType
	{
		FACEBOOK = 1,
		TWITTER = 2,
	}

	/// <summary>The pre texts ship with the app, for the screens shown before the patch.</summary>
	public const string PRE_TEXT_RESOURCE = "GameData/PreText";

	/// <summary>Download and load state, shown on the patch screen.</summary>
	public string metaDataState;
	public bool bUpdated = false;
	public bool IsLoaded { get; private set; }

	/// <summary>Tunable constants; the login answer replaces the table from the patch.</summary>
	public VConstTable vconstTable;
	public S_BattleTable battleTable = S_BattleTable.DefaultInstance;
	public S_GirlMemoryTable girlMemoryTable = S_GirlMemoryTable.DefaultInstance;
	public S_PlayerLevelTable playerLevelTable = S_PlayerLevelTable.DefaultInstance;
	/// <summary>Store items by the store they are sold in (StoreType).</summary>
	public Dictionary<int, List<S_StoreItem>> storeMap = new Dictionary<int, List<S_StoreItem>>();
	/// <summary>All scripts, sorted by girl, script name and familiarity level.</summary>
	protected S_ScriptTable girlScript = S_ScriptTable.DefaultInstance;

	private S_Cars cars = S_Cars.DefaultInstance;
	private S_ItemTable itemTable = S_ItemTable.DefaultInstance;
	private S_GirlTable girlTable = S_GirlTable.DefaultInstance;
	private S_AchievementTable achievementTable = S_AchievementTable.DefaultInstance;

	private Dictionary<int, S_Car> carMap = new Dictionary<int, S_Car>();
	private Dictionary<string, S_CarLevel> carLevelMap = new Dictionary<string, S_CarLevel>();
	private Dictionary<string, List<S_Color>> colorMap = new Dictionary<string, List<S_Color>>();
	private Dictionary<string, List<S_Color>> color2Map = new Dictionary<string, List<S_Color>>();
	private Dictionary<int, S_Decal> decalMap = new Dictionary<int, S_Decal>();
	private Dictionary<string, S_DecalBindInfo> decalBindMap = new Dictionary<string, S_DecalBindInfo>();
	private Dictionary<int, S_SetEffect> setEffectMap = new Dictionary<int, S_SetEffect>();
	private Dictionary<int, S_SetEffectType> setEffectTypeMap = new Dictionary<int, S_SetEffectType>();
	private Dictionary<int, S_Item> itemMap = new Dictionary<int, S_Item>();
	private Dictionary<int, S_Part> partMap = new Dictionary<int, S_Part>();
	private Dictionary<string, S_PartLevel> partLevelMap = new Dictionary<string, S_PartLevel>();
	private Dictionary<int, S_StoreItem> storeItemMap = new Dictionary<int, S_StoreItem>();
	private Dictionary<int, S_GirlInfo> girlMap = new Dictionary<int, S_GirlInfo>();
	private Dictionary<int, S_GirlItemInfo> girlItemMap = new Dictionary<int, S_GirlItemInfo>();
	private Dictionary<int, S_GirlAttrType> girlAttrMap = new Dictionary<int, S_GirlAttrType>();
	private Dictionary<int, S_DatingPlace> datingPlaceMap = new Dictionary<int, S_DatingPlace>();
	private Dictionary<int, S_Achievement> achievementMap = new Dictionary<int, S_Achievement>();
	private Dictionary<string, S_BattleScript> battleScriptMap = new Dictionary<string, S_BattleScript>();
	private Dictionary<int, TrackInfo> trackMap = new Dictionary<int, TrackInfo>();
	private Dictionary<string, string> gameText = new Dictionary<string, string>();
	private Dictionary<string, string> contentText = new Dictionary<string, string>();
	private Dictionary<string, string> preGameText = new Dictionary<string, string>();
	private Dictionary<string, string> preContentText = new Dictionary<string, string>();
	private List<string> forbiddenWords = new List<string>();
	private VConstTable indexedVConstTable;
	private Dictionary<string, VConst> vconstMap;

	/// <summary>Tables loaded once, and those the patch rewrote since (DataPatched).</summary>
	private HashSet<string> loadedTables = new HashSet<string>();
	private HashSet<string> patchedTables = new HashSet<string>();
	private Dictionary<string, Action<byte[]>> tables;

	private Dictionary<string, Action<byte[]>> Tables
	{
		get
		{
			if (tables == null)
			{
				tables = new Dictionary<string, Action<byte[]>>();
				tables["S_Cars"] = b => SetCars(S_Cars.ParseFrom(b));
				tables["S_ItemTable"] = b => SetItemTable(S_ItemTable.ParseFrom(b));
				tables["S_GirlTable"] = b => SetGirlTable(S_GirlTable.ParseFrom(b));
				tables["S_GirlMemoryTable"] = b => girlMemoryTable = S_GirlMemoryTable.ParseFrom(b);
				tables["S_BattleTable"] = b => SetBattleTable(S_BattleTable.ParseFrom(b));
				tables["S_ScriptTable"] = b => SetScriptTable(S_ScriptTable.ParseFrom(b));
				tables["S_AchievementTable"] = b => SetAchievementTable(S_AchievementTable.ParseFrom(b));
				tables["S_PlayerLevelTable"] = b => playerLevelTable = S_PlayerLevelTable.ParseFrom(b);
				tables["S_TrackTable"] = b => SetTrackTable(S_TrackTable.ParseFrom(b));
				tables["S_TextTable"] = b => SetTextTable(S_TextTable.ParseFrom(b), gameText, contentText, true);
				tables["VConstTable"] = b => vconstTable = VConstTable.ParseFrom(b);
			}
			return tables;
		}
	}

	/// <summary>A line of the debug log.</summary>
	protected void Trace(string message)
	{
		Debug.Log(message);
	}

	#region Loading

	/// <summary>At start: the pre texts and whatever tables an earlier run downloaded.</summary>
	protected void PreLoad()
	{
		TextAsset pre = Resources.Load(PRE_TEXT_RESOURCE) as TextAsset;
		if (pre != null && pre.bytes != null)
			SetTextTable(S_TextTable.ParseFrom(pre.bytes), preGameText, preContentText, false);
		LoadPB(false);
	}

	/// <summary>
	/// Loads the table files. Without force, a table already loaded is read again only when the
	/// patch rewrote its file.
	/// </summary>
	public void LoadPB(bool force)
	{
		foreach (KeyValuePair<string, Action<byte[]>> table in Tables)
		{
			if (!force && loadedTables.Contains(table.Key) && !patchedTables.Contains(table.Key))
				continue;
			string path = XMLDataLoader.GetFileName(table.Key + ".pb");
			if (!File.Exists(path))
				continue;
			table.Value(File.ReadAllBytes(path));
			loadedTables.Add(table.Key);
			patchedTables.Remove(table.Key);
		}
	}

	/// <summary>Called when the patch starts writing a table's file.</summary>
	public void DataPatched(string name)
	{
		patchedTables.Add(name);
	}

	/// <summary>
	/// Called by the session once connected: the server sends the data patch, and when it ends
	/// (Session DataUpdated) the tables are loaded and the session goes on (DataReady).
	/// </summary>
	public void StartLoading()
	{
		StartCoroutine(Loading());
	}

	private IEnumerator Loading()
	{
		while (Session.Instance.curState == Session.SN_State.DataUpdating)
			yield return null;
		if (Session.Instance.curState != Session.SN_State.DataUpdated)
			yield break;

		metaDataState = "loading";
		LoadPB(false);
		metaDataState = null;
		IsLoaded = true;
		bUpdated = true;
		Session.Instance.curState = Session.SN_State.DataReady;
	}

	/// <summary>Share of the tables loaded so far.</summary>
	public float GetUpdateProgress()
	{
		if (IsLoaded)
			return 1f;
		return (float)loadedTables.Count / Tables.Count;
	}

	private static string Key(int a, int b)
	{
		return a + ":" + b;
	}

	private static string Key(int a, string b)
	{
		return a + ":" + b;
	}

	private static void Group<T>(Dictionary<string, List<T>> map, string key, T value)
	{
		List<T> group;
		if (!map.TryGetValue(key, out group))
			map[key] = group = new List<T>();
		group.Add(value);
	}

	private void SetCars(S_Cars table)
	{
		cars = table;
		carMap.Clear();
		foreach (S_Car car in table.CarList)
			carMap[car.Id] = car;
		carLevelMap.Clear();
		foreach (S_CarLevel level in table.CarLevelList)
			carLevelMap[Key(level.Grade, level.Level)] = level;
		colorMap.Clear();
		foreach (S_Color color in table.ColorList)
			Group(colorMap, color.Table, color);
		color2Map.Clear();
		foreach (S_Color color in table.Color2List)
			Group(color2Map, color.Table, color);
		decalMap.Clear();
		foreach (S_Decal decal in table.DecalList)
			decalMap[decal.Id] = decal;
		decalBindMap.Clear();
		foreach (S_DecalBindInfo bind in table.DecalBindInfoList)
			decalBindMap[Key(bind.DecalIndex, bind.ModelHigh)] = bind;
		setEffectMap.Clear();
		foreach (S_SetEffect effect in table.SetEffectList)
			setEffectMap[effect.Id] = effect;
		setEffectTypeMap.Clear();
		foreach (S_SetEffectType type in table.SetEffectTypeList)
			setEffectTypeMap[type.Id] = type;
	}

	private void SetItemTable(S_ItemTable table)
	{
		itemTable = table;
		itemMap.Clear();
		foreach (S_Item item in table.ItemList)
			itemMap[item.Id] = item;
		partMap.Clear();
		foreach (S_Part part in table.PartList)
			partMap[part.Id] = part;
		partLevelMap.Clear();
		foreach (S_PartLevel level in table.PartLevelList)
			partLevelMap[Key(level.Grade, level.Level)] = level;
		storeItemMap.Clear();
		storeMap.Clear();
		foreach (S_StoreItem storeItem in table.StoreItemList)
		{
			storeItemMap[storeItem.Id] = storeItem;
			List<S_StoreItem> storeItems;
			if (!storeMap.TryGetValue(storeItem.Store, out storeItems))
				storeMap[storeItem.Store] = storeItems = new List<S_StoreItem>();
			storeItems.Add(storeItem);
		}
	}

	private void SetGirlTable(S_GirlTable table)
	{
		girlTable = table;
		girlMap.Clear();
		foreach (S_GirlInfo girl in table.GirlInfoList)
			girlMap[girl.Id] = girl;
		girlItemMap.Clear();
		foreach (S_GirlItemInfo girlItem in table.GirlItemInfoList)
			girlItemMap[girlItem.Id] = girlItem;
		girlAttrMap.Clear();
		foreach (S_GirlAttrType attr in table.GirlAttrTypeList)
			girlAttrMap[attr.Id] = attr;
		datingPlaceMap.Clear();
		foreach (S_DatingPlace place in table.DatingPlaceList)
			datingPlaceMap[place.Id] = place;
	}

	private void SetBattleTable(S_BattleTable table)
	{
		battleTable = table;
		battleScriptMap.Clear();
		foreach (S_BattleScript script in table.BattleScriptList)
			battleScriptMap[Key(script.ZoneId, script.RaceIndex)] = script;
	}

	/// <summary>The look-up is a binary search, so the scripts are kept sorted.</summary>
	private void SetScriptTable(S_ScriptTable table)
	{
		List<S_Script> scripts = new List<S_Script>(table.ScriptList);
		// A stable sort keeps the file's order of lines within one script.
		List<KeyValuePair<int, S_Script>> order = new List<KeyValuePair<int, S_Script>>();
		for (int i = 0; i < scripts.Count; ++i)
			order.Add(new KeyValuePair<int, S_Script>(i, scripts[i]));
		order.Sort((a, b) =>
		{
			int cmp = CmpScript(a.Value, b.Value, XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME_FAMILIARITY);
			return cmp != 0 ? cmp : a.Key.CompareTo(b.Key);
		});
		S_ScriptTable.Builder builder = S_ScriptTable.CreateBuilder();
		foreach (KeyValuePair<int, S_Script> one in order)
			builder.AddScript(one.Value);
		girlScript = builder.Build();
	}

	private void SetAchievementTable(S_AchievementTable table)
	{
		achievementTable = table;
		achievementMap.Clear();
		foreach (S_Achievement ach in table.AchievementList)
			achievementMap[ach.Index] = ach;
	}

	private void SetTrackTable(S_TrackTable table)
	{
		trackMap.Clear();
		foreach (TrackInfo track in table.TrackList)
			trackMap[track.TrackId] = track;
	}

	private void SetTextTable(S_TextTable table, Dictionary<string, string> game, Dictionary<string, string> content, bool words)
	{
		game.Clear();
		foreach (S_Text text in table.GameTextList)
			game[text.Key] = text.Text;
		content.Clear();
		foreach (S_Text text in table.ContentTextList)
			content[text.Key] = text.Text;
		if (words)
			forbiddenWords = new List<string>(table.ForbiddenList);
	}

	#endregion

	#region Texts

	/// <summary>A text missing from the tables shows the default given, else its key.</summary>
	private static string Find(Dictionary<string, string> first, Dictionary<string, string> second, string key, string defaultText)
	{
		string text;
		if (key == null)
			return defaultText ?? string.Empty;
		if (first.TryGetValue(key, out text) || second.TryGetValue(key, out text))
			return text;
		return defaultText ?? key;
	}

	public string GetGameText(string key, string defaultText = null)
	{
		return Find(gameText, preGameText, key, defaultText);
	}

	public string GetContentText(string key, string defaultText = null)
	{
		return Find(contentText, preContentText, key, defaultText);
	}

	public string GetPreGameText(string key, string defaultText = null)
	{
		return Find(preGameText, gameText, key, defaultText);
	}

	public string GetPreContentText(string key, string defaultText = null)
	{
		return Find(preContentText, contentText, key, defaultText);
	}

	public void UnloadPreText()
	{
		preGameText.Clear();
		preContentText.Clear();
	}

	public string GetCarName(string name)
	{
		return GetContentText(name);
	}

	/// <summary>A script line carries its text, or the tag of a content text.</summary>
	public string GetScriptText(S_Script script)
	{
		if (script.HasText)
			return script.Text;
		return GetContentText(script.TextTag.ToString());
	}

	public string GetQuestTitle(int questType)
	{
		return GetGameText("quest_title_" + questType);
	}

	public string GetQuestDesc(int questType)
	{
		return GetGameText("quest_desc_" + questType);
	}

	public string GetQuestDesc(QuestInfo.Types.QuestType questType)
	{
		return GetQuestDesc((int)questType);
	}

	/// <summary>A name is forbidden when it contains a forbidden word, whatever the case.</summary>
	public bool IsForbidden(string text)
	{
		if (string.IsNullOrEmpty(text))
			return false;
		foreach (string word in forbiddenWords)
		{
			if (word.Length > 0 && text.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
				return true;
		}
		return false;
	}

	#endregion

	#region Constants

	private VConst FindVConst(string name)
	{
		if (vconstMap == null || vconstTable != indexedVConstTable)
		{
			indexedVConstTable = vconstTable;
			vconstMap = new Dictionary<string, VConst>();
			if (vconstTable != null)
			{
				foreach (VConst one in vconstTable.VconstList)
					vconstMap[one.Name] = one;
			}
		}
		VConst vconst;
		return name != null && vconstMap.TryGetValue(name, out vconst) ? vconst : null;
	}

	/// <summary>The index-th number of a constant, or the default when it has none there.</summary>
	public double GetVConst(string name, int index = 0, double defaultValue = 0)
	{
		VConst vconst = FindVConst(name);
		if (vconst == null || index < 0 || index >= vconst.ValueCount)
			return defaultValue;
		return vconst.GetValue(index);
	}

	public double GetVConstNumber(string name, double defaultValue = 0)
	{
		return GetVConst(name, 0, defaultValue);
	}

	public string GetVConstStr(string name, string defaultValue = null)
	{
		VConst vconst = FindVConst(name);
		return vconst != null && vconst.HasText ? vconst.Text : defaultValue;
	}

	/// <summary>Whether the constant's list of numbers holds the number.</summary>
	public bool GetVConstIncludeNumber(string name, int number)
	{
		VConst vconst = FindVConst(name);
		return vconst != null && vconst.ValueList.Contains(number);
	}

	#endregion

	#region Cars

	public S_Cars GetCars()
	{
		return cars;
	}

	public int GetCarCount()
	{
		return cars.CarCount;
	}

	public S_Car GetSCarAtIndex(int index)
	{
		return index >= 0 && index < cars.CarCount ? cars.GetCar(index) : null;
	}

	public S_Car GetCarType(int id)
	{
		S_Car car;
		return carMap.TryGetValue(id, out car) ? car : null;
	}

	/// <summary>The id of the car whose model (or name) this is; 0 when none.</summary>
	public int GetCarTypeID(string model)
	{
		foreach (S_Car car in cars.CarList)
		{
			if (car.ModelHigh == model || car.Name == model)
				return car.Id;
		}
		return 0;
	}

	public S_CarLevel GetSCarLevel(int grade, int level)
	{
		S_CarLevel carLevel;
		return carLevelMap.TryGetValue(Key(grade, level), out carLevel) ? carLevel : null;
	}

	private static S_Color GetColor(Dictionary<string, List<S_Color>> map, string table, int index)
	{
		List<S_Color> colors;
		if (table == null || !map.TryGetValue(table, out colors))
			return null;
		foreach (S_Color color in colors)
		{
			if (color.Index == index)
				return color;
		}
		return null;
	}

	public S_Color GetColorTable(string table, int index)
	{
		return GetColor(colorMap, table, index);
	}

	public S_Color GetColorTable2(string table, int index)
	{
		return GetColor(color2Map, table, index);
	}

	public int GetColorCount(string table)
	{
		List<S_Color> colors;
		return table != null && colorMap.TryGetValue(table, out colors) ? colors.Count : 0;
	}

	public int GetColor2Count(string table)
	{
		List<S_Color> colors;
		return table != null && color2Map.TryGetValue(table, out colors) ? colors.Count : 0;
	}

	public S_Decal GetSDecal(int id)
	{
		S_Decal decal;
		return decalMap.TryGetValue(id, out decal) ? decal : null;
	}

	public S_DecalBindInfo GetDecalBindInfo(int decalIndex, string modelHigh)
	{
		S_DecalBindInfo bind;
		return decalBindMap.TryGetValue(Key(decalIndex, modelHigh), out bind) ? bind : null;
	}

	public S_SetEffect GetSetEffect(int id)
	{
		S_SetEffect effect;
		return setEffectMap.TryGetValue(id, out effect) ? effect : null;
	}

	public S_SetEffectType GetSetEffectType(int id)
	{
		S_SetEffectType type;
		return setEffectTypeMap.TryGetValue(id, out type) ? type : null;
	}

	public TrackInfo GetTrack(int trackId)
	{
		TrackInfo track;
		return trackMap.TryGetValue(trackId, out track) ? track : null;
	}

	/// <summary>A track built or uploaded here replaces the table's one.</summary>
	public void SetTrack(TrackInfo track)
	{
		trackMap[track.TrackId] = track;
	}

	#endregion

	#region Items and store

	public S_ItemTable GetItemTable()
	{
		return itemTable;
	}

	public S_Item GetItemType(int id)
	{
		S_Item item;
		return itemMap.TryGetValue(id, out item) ? item : null;
	}

	public S_Part GetParts(int id)
	{
		S_Part part;
		return partMap.TryGetValue(id, out part) ? part : null;
	}

	/// <summary>The part of an item, with the attributes this item has.</summary>
	public S_Part GetPartsWithItemInfo(ItemInfo itemInfo)
	{
		if (itemInfo == null)
			return null;
		S_Part part = GetParts(itemInfo.Itemtype);
		if (part == null || !itemInfo.HasAttributes)
			return part;
		return part.ToBuilder().SetAttributes(itemInfo.Attributes).Build();
	}

	/// <summary>Part levels go by the part's grade.</summary>
	public S_PartLevel GetPartLevel(S_Part part, int level)
	{
		S_PartLevel partLevel;
		return part != null && partLevelMap.TryGetValue(Key(part.Grade, level), out partLevel) ? partLevel : null;
	}

	public S_StoreItem GetStoreItem(int id)
	{
		S_StoreItem storeItem;
		return storeItemMap.TryGetValue(id, out storeItem) ? storeItem : null;
	}

	#endregion

	#region Girls

	public S_GirlInfo GetGirlInfo(int id)
	{
		S_GirlInfo girl;
		return girlMap.TryGetValue(id, out girl) ? girl : null;
	}

	/// <summary>
	/// The girls in their basic form. An expanded form's id is the girl's id followed by a
	/// rarity digit, so it is left out when the id without its last digit is a girl's.
	/// </summary>
	public List<int> GetBasicGirlIDList()
	{
		List<int> basicGirlIds = new List<int>();
		foreach (S_GirlInfo girl in girlTable.GirlInfoList)
		{
			if (!girlMap.ContainsKey(girl.Id / 10))
				basicGirlIds.Add(girl.Id);
		}
		return basicGirlIds;
	}

	public S_GirlItemInfo GetSGirlItemInfo(int id)
	{
		S_GirlItemInfo girlItem;
		return girlItemMap.TryGetValue(id, out girlItem) ? girlItem : null;
	}

	public List<S_GirlItemInfo> GetSGirlItemInfoList(int girlID)
	{
		List<S_GirlItemInfo> girlItems = new List<S_GirlItemInfo>();
		foreach (S_GirlItemInfo girlItem in girlTable.GirlItemInfoList)
		{
			if (girlItem.GirlId == girlID)
				girlItems.Add(girlItem);
		}
		return girlItems;
	}

	public S_GirlAttrType GetGirlAttr(int id)
	{
		S_GirlAttrType attr;
		return girlAttrMap.TryGetValue(id, out attr) ? attr : null;
	}

	public List<S_GirlUnlockCrit> GetGirlUnlockCrit(int girlID)
	{
		List<S_GirlUnlockCrit> crits = new List<S_GirlUnlockCrit>();
		foreach (S_GirlUnlockCrit crit in girlTable.GirlUnlockCritList)
		{
			if (crit.GirlId == girlID)
				crits.Add(crit);
		}
		return crits;
	}

	public S_DatingPlace GetDatingPlace(int id)
	{
		S_DatingPlace place;
		return datingPlaceMap.TryGetValue(id, out place) ? place : null;
	}

	/// <summary>The girl's image, from the address the constants give.</summary>
	public string GetGirlSpriteURL(int girlID)
	{
		return GetVConstStr("girlSpriteURL", string.Empty) + girlID + ".png";
	}

	/// <summary>
	/// The range [start, end) of the girl's memories of a category (all of hers when the category
	/// is null) in girlMemoryTable, and its size. A girl's memories of one category sit together.
	/// </summary>
	public int GetMemorySet(int girlID, string category, out int start, out int end)
	{
		start = 0;
		end = 0;
		for (int i = 0; i < girlMemoryTable.GirlMemoryCount; ++i)
		{
			S_GirlMemory memory = girlMemoryTable.GetGirlMemory(i);
			bool match = memory.GirlId == girlID && (category == null || memory.Eventcategory == category);
			if (match && end == start)
			{
				start = i;
				end = i + 1;
			}
			else if (match && end == i)
			{
				end = i + 1;
			}
		}
		return end - start;
	}

	/// <summary>The id of the memory that the girl's script gives; 0 when none.</summary>
	public int GetGirlMemoryId(int girlID, string script)
	{
		foreach (S_GirlMemory memory in girlMemoryTable.GirlMemoryList)
		{
			if (memory.GirlId == girlID && memory.Girlscript == script)
				return memory.Id;
		}
		return 0;
	}

	/// <summary>Scripts order by girl id, then script name, then familiarity level.</summary>
	protected int CmpScript(S_Script a, S_Script b, XMLDataLoader.SCRIPT_COMPARE_TYPE type)
	{
		int cmp = a.Id.CompareTo(b.Id);
		if (cmp == 0)
			cmp = string.CompareOrdinal(a.ScriptName, b.ScriptName);
		if (cmp == 0 && type == XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME_FAMILIARITY)
			cmp = a.FamiliarityLv.CompareTo(b.FamiliarityLv);
		return cmp;
	}

	#endregion

	#region Achievements

	public S_Achievement GetAchievement(int index)
	{
		S_Achievement ach;
		return achievementMap.TryGetValue(index, out ach) ? ach : null;
	}

	/// <summary>The inclusive range of the indexes of the achievements of a condition.</summary>
	public bool GetAchievementByCond(int condition, out int start, out int end)
	{
		start = int.MaxValue;
		end = int.MinValue;
		foreach (S_Achievement ach in achievementTable.AchievementList)
		{
			if (ach.Condition != condition)
				continue;
			start = Math.Min(start, ach.Index);
			end = Math.Max(end, ach.Index);
		}
		if (start > end)
		{
			start = 0;
			end = 0;
			return false;
		}
		return true;
	}

	/// <summary>The user's state of an achievement, from the user data GameData holds.</summary>
	public MyMemoryState GetMyAchievement(int index)
	{
		MsgUserData user = GameData.Instance.user;
		if (user == null)
			return null;
		foreach (MyMemoryState state in user.MyMemorySet.MemoryList)
		{
			if (state.Id == index)
				return state;
		}
		return null;
	}

	#endregion

	#region Races and rewards

	public S_BattleArea GetBattleArea(int id)
	{
		foreach (S_BattleArea area in battleTable.BattleAreaList)
		{
			if (area.Id == id)
				return area;
		}
		return null;
	}

	public S_BattleScript GetBattleScript(int zoneID, int raceIndex)
	{
		S_BattleScript script;
		return battleScriptMap.TryGetValue(Key(zoneID, raceIndex), out script) ? script : null;
	}

	public S_WeeklyRaceReward GetWeeklyRaceReward(int index)
	{
		return battleTable.GetWeeklyRaceReward(index);
	}

	public int GetMaxWeeklyRaceRewardWeek()
	{
		int max = 1;
		foreach (S_WeeklyRaceReward reward in battleTable.WeeklyRaceRewardList)
			max = Math.Max(max, reward.Week);
		return max;
	}

	/// <summary>The range [start, end) of the rewards of a week, race and rank.</summary>
	public void FindWeeklyRaceReward(int week, int wRaceId, int rank, out int start, out int end)
	{
		start = end = 0;
		for (int i = 0; i < battleTable.WeeklyRaceRewardCount; ++i)
		{
			S_WeeklyRaceReward reward = battleTable.GetWeeklyRaceReward(i);
			if (reward.Week != week || reward.WRaceId != wRaceId || reward.Rank != rank)
				continue;
			if (end == start)
				start = i;
			end = i + 1;
		}
	}

	public S_WorldTourReward GetWorldTourReward(int index)
	{
		return battleTable.GetWorldTourReward(index);
	}

	public int GetMaxWorldTourRewardSeason()
	{
		int max = 1;
		foreach (S_WorldTourReward reward in battleTable.WorldTourRewardList)
			max = Math.Max(max, reward.Season);
		return max;
	}

	/// <summary>The range [start, end) of the rewards of a season and rank.</summary>
	public void FindWorldTourReward(int season, int rank, out int start, out int end)
	{
		start = end = 0;
		for (int i = 0; i < battleTable.WorldTourRewardCount; ++i)
		{
			S_WorldTourReward reward = battleTable.GetWorldTourReward(i);
			if (reward.Season != season || reward.Rank != rank)
				continue;
			if (end == start)
				start = i;
			end = i + 1;
		}
	}

	#endregion
}
