/*
 * Builds one episode or event entry of the collection scene and, when clicked, fills a shared
 * scroll list with its story script rows. SetData records the kind, number and scroll root;
 * SetEpisodeData or SetEventData then sets the sprite and labels and collects matching story rows
 * from the girl memory table into storyList. AttachScriptList or a click runs Attach2Scroll or
 * Attach2EventScroll, which clear the scroll root and add one script cell per stored row. Each row
 * is locked by race state or by event flag bits. The zone, difficulty and flag helpers read these
 * values from fixed positions and suffixes of the script name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CollectionEpiCell : MonoBehaviour
{
	public enum CellType
	{
		EPISODE,
		EVENT
	}
	private CellType cellType = default(CellType);

	private Transform scrollRoot = null;
	private UIController uiController = new UIController(true);
	
	private List<S_StoryCollection> storyList = new List<S_StoryCollection>();
	private CollectionSceneWindow sceneWindow = null;
	private int epiID { get; set; }

	#region Initialize
	private	void	Awake()
	{
		uiController.LoadUI(this.gameObject, new string[]{"LockSprite", "LockBackSprite", "EpiSprite", "EpiLabel", "EpiTitleLabel"});
	}

	private void	Start()
	{
	}
	#endregion
	
	#region Data
	void	SetEpisodeData()
	{
		UISprite epiSprite = uiController.GetUI<UISprite>("EpiSprite");
		UILabel epiLabel = uiController.GetUI<UILabel>("EpiLabel");
		UILabel epiTitle = uiController.GetUI<UILabel>("EpiTitleLabel");

		// find episode corresponding row.
		string sEpisodeID = (epiID < 10) ? string.Format("0{0}", epiID) : epiID.ToString();
		
		// Episode 7 becomes "07" and looks up name_50007. The text is split on ':' into label and
		// title, so it needs at least one colon or arrayScr[1] is out of range.
		string scrname = GameData.Instance.GetContentText("name_500" + sEpisodeID);
		string[] arrayScr = scrname.Split(':');

		if( arrayScr == null ) return;

		epiSprite.spriteName = "ep_" + sEpisodeID;
		epiLabel.text = arrayScr[0];
		epiTitle.text = arrayScr[1];

		S_GirlMemoryTable table = GameData.Instance.girlMemoryTable;
		for (int i = 0; i < table.StoryCollectionCount; ++i)
		{
			S_StoryCollection storyCollection = table.StoryCollectionList[i];

			// Only non-event rows whose Category equals the episode number are kept. storyList is
			// not cleared here, so it grows across repeated calls.
			if( storyCollection.ScenarioType == "Event" )
				continue;
			if (storyCollection.Category == epiID)
				storyList.Add(storyCollection);
		}
		UIDragScrollView drag = GetComponent<UIDragScrollView>();
		// The cell drags the same scroll view that its script rows go into.
		drag.scrollView = scrollRoot.GetComponent<UIScrollView>();
	}
	void	SetEventData()
	{
		UISprite epiSprite = uiController.GetUI<UISprite>("EpiSprite");
		UILabel epiLabel = uiController.GetUI<UILabel>("EpiLabel");
		UILabel epiTitle = uiController.GetUI<UILabel>("EpiTitleLabel");

		// find episode corresponding row.
		int iEpId = epiID % 100;
		// Only the last two digits of the number count: 1203 gives "03", the key name53003 and the
		// event race category int.Parse("103") = 103.
		string sEpisodeID = (iEpId < 10) ? string.Format("0{0}", iEpId) : iEpId.ToString();
		string scrname = GameData.Instance.GetContentText("name530" + sEpisodeID);
		int iEventRace = int.Parse("1" + sEpisodeID);
		
		epiSprite.spriteName = "ev_" + sEpisodeID;
		epiLabel.text = scrname;
		epiTitle.text = string.Empty;

		S_GirlMemoryTable table = GameData.Instance.girlMemoryTable;
		for (int i = 0; i < table.StoryCollectionCount; ++i)
		{
			S_StoryCollection storyCollection = table.StoryCollectionList[i];

			// Keeps non-episode rows whose Category equals that event race number.
			if( storyCollection.ScenarioType == "Episode" )
				continue;
			if (storyCollection.Category == iEventRace)
				storyList.Add(storyCollection);
		}

		UIDragScrollView drag = GetComponent<UIDragScrollView>();
		drag.scrollView = scrollRoot.GetComponent<UIScrollView>();
	}

	public void 	SetData(CellType cellType, int epiNumber, bool bLocked, Transform root)
	{
		this.cellType = cellType;
		epiID = epiNumber;
		scrollRoot = root;

		if( cellType == CellType.EPISODE )
			SetEpisodeData();
		else if( cellType == CellType.EVENT )
			SetEventData();

		SetLockState(bLocked);
	}
	#endregion

	#region InternalEvent, Logic

	IEnumerator	Attach2Scroll()
	{
		int i = 0;
		// Destroy is deferred to the end of the frame, so childCount stays fixed and the loop
		// reaches every child. DetachChildren then empties the root at once so the new rows are
		// not counted among the old ones.
		while (i < scrollRoot.childCount)
		{
			GameObject go = scrollRoot.GetChild(i).gameObject;
			GameObject.Destroy(go);
			++i;
		}
		scrollRoot.DetachChildren();
		S_GirlMemoryTable table = GameData.Instance.girlMemoryTable;
		int counter = 0;
		float yoffset = -100.0f;
		bool bLocked = false;
		foreach( S_StoryCollection ssCellInfo in this.storyList )
		{
			int memZoneId = this.GetRaceZoneID( ssCellInfo.ScriptName);
			int memDifficulty = this.GetDifficulty( ssCellInfo.ScriptName);
			bool isBoss = memDifficulty == 20;
			GameObject scrCell = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CollectionScriptCell")) as GameObject;
			scrCell.transform.parent = scrollRoot;
			scrCell.transform.localScale = Vector3.one;
			// Rows go down 100 units each: the first sits at y 46 and the second at -54.
			scrCell.transform.localPosition = new Vector3(340.0f, 46.0f + (counter++) * yoffset);

			int raceIndex = memDifficulty;
			// Difficulties below 10 are shifted up by 10, so difficulty 3 checks race 13; a boss
			// (20) stays 20.
			if( raceIndex < 10 )  raceIndex += 10;

			// A row is locked unless the race state check reports CANPLAY for that zone and race.
			bLocked = !GameData.Instance.CheckRaceState( memZoneId, raceIndex, RaceInfo.Types.EnumRaceState.CANPLAY );

			CollectionScriptCell cell = scrCell.GetComponent<CollectionScriptCell>();
			cell.SetData( memZoneId, memDifficulty, ssCellInfo.ScriptName, ssCellInfo.ScriptDesc, bLocked, isBoss );
			UIDragScrollView drag = scrCell.GetComponent<UIDragScrollView>();
			drag.scrollView = scrollRoot.GetComponent<UIScrollView>();
			scrCell.SetActive(true);
		}
		scrollRoot.GetComponent<UIScrollView>().ResetPosition();
		yield return null;
	}
	IEnumerator	Attach2EventScroll()
	{
		int i = 0;
		while (i < scrollRoot.childCount)
		{
			GameObject go = scrollRoot.GetChild(i).gameObject;
			GameObject.Destroy(go);
			++i;
		}
		scrollRoot.DetachChildren();
		S_GirlMemoryTable table = GameData.Instance.girlMemoryTable;
		int curZoneID = 0;
		int curRaceID = 0;
		int counter = 0;
		float yoffset = -100.0f;
		bool bLocked = true;
		foreach( S_StoryCollection ssCellInfo in this.storyList )
		{
			int memZoneId = this.GetRaceZoneID( ssCellInfo.ScriptName);
			int memDifficulty = this.GetDifficulty( ssCellInfo.ScriptName);
			bool isBoss = memDifficulty == 20;
			int memFlag = this.GetRaceFlag(ssCellInfo.ScriptName);
			// Event zone ids start at 3000, so script zone 2 maps to 3001.
			int zoneID = memZoneId - 1 + 3000;
			GameObject scrCell = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CollectionScriptCell")) as GameObject;
			scrCell.transform.parent = scrollRoot;
			scrCell.transform.localScale = Vector3.one;
			scrCell.transform.localPosition = new Vector3(340.0f, 46.0f + (counter++) * yoffset);

			int raceFlag = SSEventRace.GetEventRaceScriptFlag(zoneID, memDifficulty);
			// A row is unlocked only when the event's recorded flags include this row's bit, where
			// Start=1, Win=2 and Defeat=4. A Win row with flag 5 therefore stays locked.
			if ( ( raceFlag & memFlag ) > 0 )
				bLocked = false;
			else
				bLocked = true;

			CollectionScriptCell cell = scrCell.GetComponent<CollectionScriptCell>();
			cell.SetData( memZoneId, memDifficulty, ssCellInfo.ScriptName, ssCellInfo.ScriptDesc, bLocked, isBoss );
			UIDragScrollView drag = scrCell.GetComponent<UIDragScrollView>();
			drag.scrollView = scrollRoot.GetComponent<UIScrollView>();
			scrCell.SetActive(true);
		}
		scrollRoot.GetComponent<UIScrollView>().ResetPosition();
		yield return null;
	}
	public void	SetWindow(CollectionSceneWindow _sceneWindow)
	{
		sceneWindow = _sceneWindow;
	}

	public int GetRaceZoneID( string scriptName )
	{
		char[] strChars = scriptName.ToCharArray();
		StringBuilder strBuilder = new StringBuilder();
		// Characters at index 2 and 3 form the zone, so the name must be at least four characters
		// long. A non-numeric pair yields 0, because TryParse sets its output to 0 on failure.
		strBuilder.AppendFormat( "{0}{1}", strChars[2], strChars[3] );
		int id = 0;
		bool bParse = int.TryParse( strBuilder.ToString(), out id );

		return id;
	}

	public	int GetDifficulty( string scriptName )
	{
		char[] strChars = scriptName.ToCharArray();
		// A 'B' at index 4 marks a boss and returns 20. Otherwise index 4 and 5 give the
		// difficulty, so "03" gives 3, and a failed parse gives 0.
		if( strChars[4] == 'B' )
			return 20;

		StringBuilder strBuilder = new StringBuilder();
		strBuilder.AppendFormat( "{0}{1}", strChars[4], strChars[5] );
		int difficulty = 0;
		bool bParse = int.TryParse( strBuilder.ToString(), out difficulty );

		return difficulty;
	}

	public int GetRaceFlag( string scriptName )
	{
		// Suffixes are checked in this order. A name ending in none of the three gives 0, which
		// never matches a flag bit.
		if( scriptName.EndsWith( "Start" ) )
			return 1;
		if( scriptName.EndsWith( "Win" ) )
			return 2;
		if( scriptName.EndsWith( "Defeat" ) )
			return 4;

		return 0;
	}

	void	SetLockState(bool bLocked)
	{
		UISprite lockSprite = uiController.GetUI<UISprite>("LockSprite");
		UISprite backSprite = uiController.GetUI<UISprite>("LockBackSprite");

		// Both sprites are shown only when bLocked is false.
		lockSprite.enabled = !bLocked;
		backSprite.enabled = !bLocked;
	}

	public void AttachScriptList()
	{
		if( this.cellType == CellType.EPISODE )
			StartCoroutine(Attach2Scroll());
		else
			StartCoroutine(Attach2EventScroll());
	}

	public void OnClickEpisodeCell()
	{
		// SetWindow must have been called first, or sceneWindow is null.
		sceneWindow.FocusFrame( gameObject );
		if( cellType == CellType.EPISODE )
			StartCoroutine(Attach2Scroll());
		else
			StartCoroutine(Attach2EventScroll());
	}

	#endregion
}
