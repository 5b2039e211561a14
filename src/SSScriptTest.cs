/*
 * Builds a screen that lists every basic girl as a cell and, for the chosen tab, cells that play
 * named scripts for the picked girl. Enter builds the girl cells, selects the first, then sets the
 * girl ID from the user's main girl. Tab toggles rebuild the script cells from the name arrays,
 * each cell carrying the current girl ID and a callback to OnStartScriptCell. The girl ID is
 * shared state: SetData pushes it into existing script cells and SetScriptButton copies it into
 * new ones. Exit resets the announce filter and destroys every created cell.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SSScriptTest : SubScene
{
    [SerializeField]
    UIScrollView scrollView;
    [SerializeField]
    UIScrollView girlScrollView;
    [SerializeField]
    UILabel tap1Label;
    [SerializeField]
    UILabel tap2Label;
    [SerializeField]
    UILabel tap3Label;
    [SerializeField]
    UILabel tap4Label;
    [SerializeField]
    UILabel currentGirlLabel;

    SortedDictionary<int, SortedDictionary<string, SortedDictionary<int, ScriptSet>>> scriptDictionary;

    /// <summary>
    /// Stays -1 until SetData runs; script cells copy whatever value it holds when they are built.
    /// </summary>
    int girlID = -1;

    List<ScriptPlayCell> tap1CellList = new List<ScriptPlayCell>();
    List<ScriptPlayCell> tap2CellList = new List<ScriptPlayCell>();
    List<ScriptPlayCell> tap3CellList = new List<ScriptPlayCell>();
    List<ScriptPlayCell> tap4CellList = new List<ScriptPlayCell>();
    List<ScriptTestCell> girlCellList = new List<ScriptTestCell>();


    /// <summary>
    /// Each name becomes both the GameObject name and the script name of one cell, in order; there
    /// is no array for tab 4.
    /// </summary>
    string[] tap1ScriptNameArray = new string[] {"Cheer_Up_", "Congratulate_", "Consolation_", "Greetings_", "Greeting_"};
    string[] tap2ScriptNameArray = new string[] {"Date_Start", "Car_Reaction_", "Date_Park", "Date_Cafe", "Date_University",
                                                 "Date_TerraceRestaurant", "Date_HotSpot", "Date_Zoo", "Date_Cinema",
                                                 "Date_Stadium", "Date_ThemePark", "Date_Aquarium", "Date_Bar", "Date_WaterLeisure",
                                                 "Date_Karaoke", "Date_HotelBuffet", "Date_Restaurant", "Date_Luminarie",
                                                 "Date_Golf", "Date_Casino", "Date_VIPClub", "Date_PartyOnBoard", "Date_Peevish", "Date_Boring",
                                                 "Date_End_"};
    string[] tap3ScriptNameArray = new string[] {"Date_Camping", "Date_Resort", "Date_Special_Accept", "Date_Special_Deny", "FamiliarityLv",
                                                 "Date_Birthday", "Date_Event_"};

    public override void OnClickAndroidBackButton()
    {
        // The Android back key takes the same path as the bar's back button.
        OnClickBack();
    }

    public override IEnumerator Enter(SubSceneParameter param=null)
    {
        MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);

        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

        // Needs at least one basic girl with info: with none, indexing element 0 on the next line
        // throws.
        SetGirlCell();
        OnClickGirlCell(girlCellList[0].gameObject);
        // Runs after the click, so the girl ID the cells use is the main girl's, while the
        // highlight and label stay on the first girl unless the two are the same.
        SetData(GameData.Instance.user.UserInfo.MainGirl);

        yield return null;
    }

    public override IEnumerator OnFinishSceneTransition()
    {
        // The SCRIPT_TEST filter is set only once the transition ends, and Exit switches it back
        // to BACK.
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.SCRIPT_TEST);
        yield return null;
    }

    public override void Exit()
    {
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.BACK);
        // Leaves no cell objects behind when the scene is left; Enter and the tabs build them
        // again.
        DestroyDynamicObject();
    }

    private void DestroyDynamicObject()
    {
        DestroyScriptCell();
        DestroyGirlCell();
    }

    private void DestroyScriptCell()
    {
        foreach (ScriptPlayCell cell in tap1CellList)
        {
            Destroy(cell.gameObject);
        }
        // Clearing right away matters because Unity's Destroy is deferred: later loops over the
        // list would otherwise still reach cells that are being destroyed.
        tap1CellList.Clear();

        foreach (ScriptPlayCell cell in tap2CellList)
        {
            Destroy(cell.gameObject);
        }
        tap2CellList.Clear();

        foreach (ScriptPlayCell cell in tap3CellList)
        {
            Destroy(cell.gameObject);
        }
        tap3CellList.Clear();

        foreach (ScriptPlayCell cell in tap4CellList)
        {
            Destroy(cell.gameObject);
        }
        tap4CellList.Clear();
	}

    private void DestroyGirlCell()
    {
        foreach (ScriptTestCell cell in girlCellList)
        {
            Destroy(cell.gameObject);
        }
        girlCellList.Clear();
    }

    private void SetGirlCell()
    {
        // Clears earlier cells first, so calling it again replaces the list rather than adding to
        // it.
        DestroyGirlCell();

        List<int> girlIDList = GameData.Instance.GetBasicGirlIDList();
        int position = 0;

        foreach (int id in girlIDList)
        {
            S_GirlInfo girlInfo = GameData.Instance.GetBasicSGirlInfo(id);
            // Skipped girls leave no gap, because position only moves for placed cells.
            if (girlInfo == null)
                continue;

            GameObject cellObject
                = (GameObject)GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/ScriptTestCell"));
            cellObject.transform.parent = girlScrollView.transform;
            cellObject.transform.localScale = Vector3.one;
            cellObject.transform.localPosition = new Vector3(0.0f, position, 0.0f);
            // Cells stack downward 160 units apart: 0, -160, -320 and so on.
            position -= 160;
            ScriptTestCell cell = cellObject.GetComponent<ScriptTestCell>();
            // Hands the cell this object and the name OnClickGirlCell as its click target.
            cell.SetData(girlInfo.Id, gameObject, "OnClickGirlCell");
            girlCellList.Add(cell);
        }

        girlScrollView.ResetPosition();
    }

    public void SetData(int _girlID)
    {
        // Also read by SetScriptButton, so tabs opened later build cells for this girl.
        girlID = _girlID;
        // The listed scripts play for this girl
        foreach (List<ScriptPlayCell> cellList in new List<ScriptPlayCell>[] { tap1CellList, tap2CellList, tap3CellList, tap4CellList })
            foreach (ScriptPlayCell cell in cellList)
                cell.girlID = girlID;

        // Tab captions are reread from content text on every girl change.
        tap1Label.text = GameData.Instance.GetContentText("ScriptTabA");
        tap2Label.text = GameData.Instance.GetContentText("ScriptTabB");
        tap3Label.text = GameData.Instance.GetContentText("ScriptTabC");
        tap4Label.text = GameData.Instance.GetContentText("ScriptTabD");
    }

    /// <summary>
    /// Toggle callback: the tab (1 to 4) lists its scripts.
    /// </summary>
    void OnToggle(UIButtonToggle toggle)
    {
        SetScriptButton(toggle.index);
    }

    /// <summary>
    /// One cell a script name of the tab, for the girl picked; the fourth tab has no names.
    /// </summary>
    private void SetScriptButton(int index)
    {
        // All four lists are emptied, so only the chosen tab's cells exist at a time.
        DestroyScriptCell();

        string[][] nameArrays = { tap1ScriptNameArray, tap2ScriptNameArray, tap3ScriptNameArray, new string[0] };
        List<ScriptPlayCell>[] cellLists = { tap1CellList, tap2CellList, tap3CellList, tap4CellList };
        // Only indices 1 to 4 build cells; tab 4 maps to an empty array, and any other index just
        // leaves the view empty.
        if (index >= 1 && index <= cellLists.Length)
        {
            string[] names = nameArrays[index - 1];
            for (int i = 0; i < names.Length; ++i)
            {
                GameObject cellObject
                    = (GameObject)GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/ScriptPlayCell"));
                cellObject.name = names[i];
                cellObject.transform.parent = scrollView.transform;
                cellObject.transform.localScale = Vector3.one;
                // Script cells sit 80 units apart: the third name (i = 2) lands at -160.
                cellObject.transform.localPosition = new Vector3(0.0f, -80 * i, 0.0f);
                ScriptPlayCell cell = cellObject.GetComponent<ScriptPlayCell>();
                cell.girlID = girlID;
                cell.scriptName = names[i];
                cell.target = gameObject;
                cell.functionName = "OnStartScriptCell";
                cellLists[index - 1].Add(cell);
            }
        }

        scrollView.ResetPosition();
    }

    void OnClickGirlCell(GameObject cell)
    {
        ScriptTestCell girlCell = cell.GetComponent<ScriptTestCell>();
        foreach(ScriptTestCell _cell in girlCellList)
        {
            // Compares GameObjects so only the clicked cell is marked selected and all others are
            // cleared.
            _cell.SetCellSelect(cell == _cell.gameObject);
        }

        SetData(girlCell.GetGirlID());
        // Shows the girl's localized name with her ID, so ID 3 gives the name followed by [3]; it
        // uses the girlID that SetData has just set.
        currentGirlLabel.text = GameData.Instance.GetContentText(GameData.Instance.GetSGirlInfo(girlCell.GetGirlID()).Name) + "[" + girlID + "]";
    }

    void OnStartScriptCell(GameObject cell)
    {
        // Clears the recently-played mark on every script cell in all four lists, the passed cell
        // included.
        foreach(ScriptPlayCell playCell in tap1CellList)
        {
            playCell.SetScriptPlayRecently(false);
        }
        foreach(ScriptPlayCell playCell in tap2CellList)
        {
            playCell.SetScriptPlayRecently(false);
        }
        foreach(ScriptPlayCell playCell in tap3CellList)
        {
            playCell.SetScriptPlayRecently(false);
        }
        foreach(ScriptPlayCell playCell in tap4CellList)
        {
            playCell.SetScriptPlayRecently(false);
        }
    }


    private void OnClickBack()
    {
        UXAudio.OnBack();
        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }
}
