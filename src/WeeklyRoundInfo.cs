/*
 * Builds a column of round cells for each weekly race in the user's race set that has a round
 * count, and shows one focused race's column at a time. Selecting a cell, via FocusRaceRound,
 * SelectCell or a click routed to OnClickCell, sets the shared selectedCell and selectedRound,
 * redraws the minimap and track text for that round's track and refreshes the detail window.
 * AlignFocusingCell then opens a gap under the selected cell and coroutines tween the cells and
 * map panel into place over a random background. SetWeeklyRaceDetailWindow and SetRoundInfo must
 * run before any selection; DestroyCell tears everything down.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class WeeklyRoundInfo : MonoBehaviour
{
    [SerializeField]
    private GameObject mapObject;	// 맵 오브젝트
	[SerializeField]
	private UISprite mapStartSprite;
	[SerializeField]
	private UISprite mapEndSprite;
    [SerializeField]
    private UITexture mapTexture;	// 맵 텍스쳐
    [SerializeField]
    private UILabel totalLengthLabel;	// 전체길이 텍스트 라벨
    [SerializeField]
    private UILabel driftPercentLabel;	// 커브구간 퍼센트 라벨
	[SerializeField]
	private UISprite mapDetailButtonSprite;	// 자세히보기 버튼 스프라이트
	[SerializeField]
	private GameObject mapDetailObject;
	[SerializeField]
	private UILabel trackDescLabel;
	[SerializeField]
	private UILabel trackDesc2Label;
	[SerializeField]
	private UILabel trackDesc3Label;
	[SerializeField]
	private UILabel trackAttr1Label;
	[SerializeField]
	private UILabel trackAttr2Label;
	[SerializeField]
	private UILabel trackAttr3Label;
	
	[SerializeField]
	private UISprite maskSprite;
	
	[SerializeField]
	private UILabel[] recordLabel;
	
	[SerializeField]
	private UILabel totalRecordLabel;
	
	[SerializeField]
	private GameObject simpleRoundObject;

    private List<GameObject> mapBgList = new List<GameObject>();
    private WeeklyRoundCell selectedCell = null;
    /// <summary>
    /// Maps a WRaceId to its round cells in round order; filled by SetRoundInfo, emptied by
    /// DestroyCell.
    /// </summary>
    private Dictionary<int, List<WeeklyRoundCell>> roundInfoTable = new Dictionary<int, List<WeeklyRoundCell>>();

    private List<WeeklyRoundCell> focusingList = new List<WeeklyRoundCell>();
    private int focusingRaceID = -1;
    /// <summary>
    /// 1-based round of the selected cell, taken from the cell; AlignFocusingCell also uses it as
    /// the list index of the first cell below the selection.
    /// </summary>
    private int selectedRound = -1;

    private WeeklyRaceDetailWindow weeklyRaceDetailWindow;
    
    public void SetWeeklyRaceDetailWindow(WeeklyRaceDetailWindow _weeklyRaceDetailWindow)
    {
        this.weeklyRaceDetailWindow = _weeklyRaceDetailWindow;
    }
    
    public int GetSelectedRace()
    {
        return focusingRaceID;
    }
    
    public int GetSelectedRound()
    {
        return selectedRound;
    }

    private string prefabPath
    {
        get
        {
            return "Prefabs/UI/Main/WeeklyRoundCell";
        }
    }

    /// <summary>
    /// Row i sits at y = 220 + i * -65, so rows 0, 1 and 2 land at 220, 155 and 90.
    /// </summary>
    private float yOffset
    {
		get
		{
        	return -65f;
		}
    }

    /// <summary>
    /// Loads one background per theme 0 to 2 and waits on each load; a null result or an object
    /// without a UITexture child is not added, so mapBgList can end up shorter than three.
    /// </summary>
    IEnumerator ILoadBG()
    {
        mapBgList.Clear();

        for (int theme = 0; theme < 3; ++theme)
        {
            GameObject bgGameObject = null;
            yield return GameData.Instance.StartCoroutine(GameData.Instance.IGetRaceBGObject(theme, delegate (GameObject go)
            {
                bgGameObject = go;
            }));

            if (bgGameObject != null)
            {
                bgGameObject.transform.parent = mapObject.transform;
                bgGameObject.transform.localScale = Vector3.one;
                bgGameObject.transform.localPosition = new Vector3(-22f, 85f, 0f);

                UITexture[] texture = bgGameObject.GetComponentsInChildren<UITexture>(true);
                if (texture.Length > 0)
                {
                    if (texture[0] != null)
                    {
                        texture[0].width = 350;
                        texture[0].height = 186;
                        texture[0].depth = 1010;
                    }

                    bgGameObject.SetActive(false);

                    mapBgList.Add(bgGameObject);
                }
            }
        }
    }

    /// <summary>
    /// Dictionary.Add throws on a WRaceId already present, so DestroyCell must clear the table
    /// before this runs again.
    /// </summary>
    public void SetRoundInfo()
    {
        WRaceSet wRaceSet = GameData.Instance.user.WraceSet;

        foreach (WRace wRace in wRaceSet.WRaceList)
        {
            if (wRace.HasCnt == false)
            {
                continue;
            }

            List<WeeklyRoundCell> lRoundInfo = new List<WeeklyRoundCell>();
            MakeLeagueRoundInfo(wRace, ref lRoundInfo);

            roundInfoTable.Add(wRace.WRaceId, lRoundInfo);
        }
    }

    /// <summary>
    /// Creates wRace.Cnt hidden cells, routes each one's button to OnClickCell here, and resets
    /// selectedRound to 1.
    /// </summary>
    void MakeLeagueRoundInfo(WRace wRace, ref List<WeeklyRoundCell> list)
    {
        int yLocation = 0;

        for (int i = 0; i < wRace.Cnt; ++i)
        {
            GameObject go = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load(this.prefabPath)) as GameObject;
            go.transform.parent = this.transform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = new Vector3(-40f, 220f + (yLocation++ * yOffset), 0f);

            go.SetActive(false);

            UIButtonMessage uiButton = go.GetComponent<UIButtonMessage>();
            uiButton.target = base.gameObject;
            uiButton.functionName = "OnClickCell";

            // A single-round race passes round 1 with its own id; multi-round races pass child
            // ids, which the cell decodes, e.g. 23 as round 3.
            WeeklyRoundCell weeklyRoundCell = go.GetComponent<WeeklyRoundCell>();

            // 1라운드 무한리그인 경우는 바로 달리게 됨
            if (wRace.Cnt == 1)
            {
                weeklyRoundCell.SetRoundData(wRace, i + 1);
            }
            else
            {
                weeklyRoundCell.SetRoundData(wRace, wRace.WRaceChildList[i]);
            }


            list.Add(weeklyRoundCell);
        }

        this.selectedRound = 1;
    }

    /// <summary>
    /// If wRaceID is not in the table, the previous column stays shown and its first cell is
    /// selected, though GetSelectedRace reports the new id.
    /// </summary>
    public void FocusRaceRound(int wRaceID)
    {
        this.focusingRaceID = wRaceID;

        if (roundInfoTable.ContainsKey(wRaceID) == true)
        {
            if (this.focusingList != null)
            {
                foreach (WeeklyRoundCell weeklyRoundCell in this.focusingList)
                {
                    weeklyRoundCell.gameObject.SetActive(false);
                }
            }

            this.focusingList = roundInfoTable[wRaceID];

            foreach (WeeklyRoundCell weeklyRoundCell in this.focusingList)
            {
                weeklyRoundCell.gameObject.SetActive(true);
            }
        }

        SelectCell(1);
    }


    public void SelectCell(int round)
    {
        if (this.selectedCell != null)
        {
            this.selectedCell.OffCell();   
        }

        // round is 1-based, so 1 picks index 0; the detail window must already be set for the call
        // below.
        this.selectedCell = focusingList[round - 1];
        this.selectedRound = this.selectedCell.GetRound();

        RefreshInfo();

        weeklyRaceDetailWindow.SetDetailObjectInfo();
    }

    public void OnClickCell(GameObject go)
    {
        // Expects a selected cell, which FocusRaceRound sets first; go is the clicked cell object
        // passed by UIButtonMessage.
        this.selectedCell.OffCell();

        WeeklyRoundCell nextWeeklyRoundCell = go.GetComponent<WeeklyRoundCell>();

        this.selectedCell = nextWeeklyRoundCell;
        this.selectedRound = this.selectedCell.GetRound();

        RefreshInfo();

        weeklyRaceDetailWindow.SetDetailObjectInfo();
    }

    /// <summary>
    /// Destroys every cell of every race and all loaded backgrounds; the emptied table lets
    /// SetRoundInfo run again.
    /// </summary>
    public void DestroyCell()
    {
        foreach (KeyValuePair<int, List<WeeklyRoundCell>> wRoundCell in roundInfoTable)
        {
            foreach (WeeklyRoundCell cell in wRoundCell.Value)
            {
                Destroy(cell.gameObject);
            }
        }

        roundInfoTable.Clear();
        this.focusingList = new List<WeeklyRoundCell>();

        foreach (GameObject mapBg in mapBgList)
        {
            Destroy(mapBg);
        }

        mapBgList.Clear();
    }


    /// <summary>
    /// Multi-round ids carry the round: WRaceId 2 with round 3 gives 23, which WeeklyRoundCell
    /// reads back as round 3 via % 10.
    /// </summary>
    public int GetRaceIDWithRound(WRace wRace)
    {
        int raceType = wRace.Cnt > 1
                            ? wRace.WRaceId * 10 + selectedRound
                            : wRace.WRaceId;
        return raceType;
    }

    /// <summary>
    /// Counts the race's rounds whose cell has a time record; an unknown race id gives 0.
    /// </summary>
    public int GetInCount(int wRaceID)
    {
        List<WeeklyRoundCell> lWRoundCell;
        int count = 0;

        if (roundInfoTable.TryGetValue(wRaceID, out lWRoundCell))
        {
            foreach (WeeklyRoundCell cell in lWRoundCell)
            {
                if (cell.HasRoundRecord() == true)
                {
                    count++;
                }
            }
        }

        return count;
    }

    /**
    * 미니맵 정보 셋
    */
    private void SetMapInfo(TrackInfo trackInfo)
    {
		Vector2 endPosition = Vector2.zero;
		
		Vector2 startPosition = Vector2.zero;

        TrackData trackData = ScriptableObject.CreateInstance<TrackData>();
        trackData.Set(trackInfo);

        mapTexture.mainTexture = TrackMinimapRenderer.Instance.GetRenderTexture(trackData, mapTexture.width, mapTexture.height, Color.clear, out endPosition, out startPosition);
        mapTexture.color = Color.white;
		
		// Only endPosition is checked for NaN; coordinates are scaled by half the texture size, so
		// 1 lands half a width or height from mapTexture's local origin.
		if(!float.IsNaN(endPosition.x) && !float.IsNaN(endPosition.y))
		{
			mapStartSprite.transform.localPosition = new Vector3(endPosition.x * mapTexture.width * 0.5f, endPosition.y * mapTexture.height * 0.5f, 0);
			
			mapEndSprite.transform.localPosition = new Vector3(startPosition.x * mapTexture.width * 0.5f, startPosition.y * mapTexture.height * 0.5f, 0);
		}
        
		float totalLength = trackInfo.Attrs.TotalLength;
		float driftPercent = trackInfo.Attrs.DriftRate * 100f;
		float driftLength = totalLength * (1f - trackInfo.Attrs.DriftRate);
		float generalLength = totalLength * trackInfo.Attrs.DriftRate;

		// 1250 and drift rate 0.35 show as "1.25 Km" and "35.0%".
		totalLengthLabel.text = (totalLength/1000).ToString("F2") + " Km";
		driftPercentLabel.text = driftPercent.ToString("F1") + "%";
		
		// 맵 자세히 보기 팝업에 넣을 것
		SetMapDetailWindow(trackInfo);
    }

    IEnumerator ISetMapRandomBg()
    {
        int numMap = 3;

        // Loading may yield fewer than 3 backgrounds, so only the loaded ones are used below.
        if (mapBgList.Count < numMap)
        {
            yield return GameData.Instance.StartCoroutine(ILoadBG());
        }

        // The int upper bound is excluded, so theme indexes a loaded background; with none loaded
        // it is 0 and nothing activates.
        int theme = Random.Range(0, Mathf.Min(numMap, mapBgList.Count));

        for (int i = 0; i < mapBgList.Count; i++)
        {
            mapBgList[i].SetActive(i == theme ? true : false);
        }
    }


    /// <summary>
    /// A drift rate of exactly 0.3 counts as short and 0.4 as long; lengths over 1000 and under
    /// 1300 add no second line; the drift info count is halved with integer division, so 12 gives 6
    /// and adds no third line.
    /// </summary>
    private void SetMapDetailWindow(TrackInfo trackInfo)
	{
		// 첫번째 문장
		string line1 = string.Empty;
		if(trackInfo.Attrs.DriftRate >= 0.4f)
		{
			line1 = GameData.Instance.GetGameText("track_desc_long_drift");
		}
		else if( trackInfo.Attrs.DriftRate > 0.3f )
		{
			line1 = GameData.Instance.GetGameText("track_desc_normal_drift");
		}
		else
		{
			line1 = GameData.Instance.GetGameText("track_desc_short_drift");
		}
		
		// 두번째 문장
		if( trackInfo.Attrs.TotalLength >= 1300 )
		{
			line1 = line1 + "\n" + GameData.Instance.GetGameText("track_desc_long_distance");
		}
		else if( trackInfo.Attrs.TotalLength <= 1000 )
		{
			line1 = line1 + "\n" + GameData.Instance.GetGameText("track_desc_short_distance");
		}
		
		// 세번째 문장
		int dirftCount = trackInfo.DriftInfoCount/2;
		if(dirftCount >= 7)
		{
			line1 = line1 + "\n" + GameData.Instance.GetGameText("track_desc_many_drift");
		}
		else if( dirftCount <= 4 )
		{
			line1 = line1 + "\n" + GameData.Instance.GetGameText("track_desc_few_drift");
		}

		trackDescLabel.text = line1;
	}

    /// <summary>
    /// selectedCell and its round race must be set, since the track comes from that race.
    /// </summary>
    public void RefreshInfo()
    {
        this.selectedCell.OnCell();

        TrackInfo trackInfo = GameData.Instance.GetRaceTrack(selectedCell.GetWRoundRace().Track);
        SetMapInfo(trackInfo);

        AlignFocusingCell();
    }

    /// <summary>
    /// Re-runs SetRoundData on every cell of every race so ranks and records follow fresh data.
    /// </summary>
    public void RefreshRoundInfo()
    {
        foreach (var wRound in roundInfoTable)
        {
            for (int i = 0; i < wRound.Value.Count; ++i)
            {
                wRound.Value[i].RefreshRank();
            }
        }
    }


    /// <summary>
    /// Row slots are reset, then cells from index selectedRound on, the rows after the selection,
    /// drop 300 to leave room for the map; with round 1 of three selected, the rows at 155 and 90
    /// go to -145 and -210.
    /// </summary>
    public void AlignFocusingCell()
    {
        // 위치 초기화
        for (int i = 0; i < focusingList.Count; ++i)
        {
            focusingList[i].transform.localPosition = new Vector3(-40f, 220f + (i * yOffset), 0f);
        }
        
        for (int i = selectedRound; i < focusingList.Count; ++i)
        {
            Vector3 v = focusingList[i].transform.localPosition;
            focusingList[i].transform.localPosition = new Vector3(v.x, v.y - 300f, 0f);
        }
        
        Vector3 pos = selectedCell.transform.localPosition;
        
        // Stops an earlier roll sequence so it cannot keep moving cells after this one starts.
        StopAllCoroutines();
        
        StartCoroutine(this.ShowMapObject(new Vector3(-18f, pos.y - 220f, 0f)));
        
        maskSprite.transform.localPosition = new Vector3(pos.x, pos.y - 35f, 0f);
    }
    
    IEnumerator ShowMapObject(Vector3 targetPos)
    {
        // A single cell needs no roll up; disabling the map's TweenPosition keeps a leftover tween
        // from moving the panel.
        if (this.focusingList.Count > 1)
        {
            yield return StartCoroutine(RollUp(targetPos));
        }
        else
        {
            TweenPosition tw = mapObject.GetComponent<TweenPosition>();
            
            if (tw != null)
            {
                tw.enabled = false;
            }
        }

        yield return StartCoroutine(ISetMapRandomBg());

        yield return StartCoroutine(RollDown(targetPos));
    }

    /// <summary>
    /// Waits the tween time, then polls until each tween has disabled itself, which NGUI tweeners
    /// do when they finish.
    /// </summary>
    IEnumerator RollUp(Vector3 targetPos)
    {
        var tweenPosList = new List<TweenPosition>();

        for (int i = selectedRound; i < focusingList.Count; ++i)
        {
            TweenPosition tw = TweenPosition.Begin(focusingList[i].gameObject, 0.15f, new Vector3(-40f, 220f + (i * yOffset), 0f));
            tw.method = UITweener.Method.EaseOut;
            tweenPosList.Add(tw);
        }
        
        TweenPosition mapTw = TweenPosition.Begin(mapObject, 0.15f, new Vector3(-18f, 370f, 0f));
        mapTw.method = UITweener.Method.EaseOut;
        tweenPosList.Add(mapTw);
        
        yield return new WaitForSeconds(0.15f);
        
        while (0 < tweenPosList.Where(delegate (TweenPosition T) { return T.enabled; }).Count())
        {
            yield return null;
        }
        
        tweenPosList.Clear();
    }
    
    /// <summary>
    /// Cells below the selection slide 320 further down from where RollUp left them, e.g. 155 to
    /// -165; the map then snaps to targetPos, grows from 0.8 scale and fades in over 0.3 s, so
    /// mapObject needs a UIWidget.
    /// </summary>
    IEnumerator RollDown(Vector3 targetPos)
    {
        maskSprite.transform.localPosition = new Vector3(-40f, 260f, 0f);
        
        TweenPosition tw = null;
        
        for (int i = selectedRound; i < focusingList.Count; ++i)
        {
            Vector3 cellPos = focusingList[i].transform.localPosition;
            tw = TweenPosition.Begin(focusingList[i].gameObject, 0.23f, new Vector3(cellPos.x, cellPos.y - 320f, 0f));
            tw.method = UITweener.Method.EaseOut;
        }
        
        if (tw != null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        else
        {
            yield return null;
        }
        
        mapObject.transform.localPosition = targetPos;
        mapObject.transform.localScale = Vector3.one * 0.8f;
        
        TweenScale tScale = TweenScale.Begin(mapObject, 0.3f, Vector3.one);
        tScale.method = UITweener.Method.EaseOut;
        
        mapObject.GetComponent<UIWidget>().alpha = 0f;
        TweenAlpha tAlpha = TweenAlpha.Begin(mapObject, 0.3f, 1f);
        tAlpha.method = UITweener.Method.EaseOut;
        
        yield return new WaitForSeconds(0.5f);
    }
    
    /// <summary>
    /// The panel's y is 200 lowered by 80 per race id after the first, so id 3 sits at 40;
    /// multi-round races need a recordLabel per child id, and every id looked up must have a
    /// MyWRank.
    /// </summary>
    public void ShowSimpleRound(int raceID)
    {
		simpleRoundObject.SetActive(true);
		
		simpleRoundObject.transform.localPosition = new Vector3(-38, 200 + (raceID - 1) * -80, 0);
		
		WRace tRace = GameData.Instance.GetWRace((WRace.Types.EnumWRaceType)raceID);
		if( tRace.Cnt == 1 )
		{
			MyWRank myWRace = GameData.Instance.GetMyWRank((WRace.Types.EnumWRaceType)raceID);

            recordLabel[0].text = myWRace.TimeRecord.ToString();
		}
		else
		{
			int index = 0;
			foreach( int number in tRace.WRaceChildList )
			{
				MyWRank myWRace = GameData.Instance.GetMyWRank((WRace.Types.EnumWRaceType)number);
                recordLabel[index++].text = myWRace.TimeRecord.ToString("F3");
			}

            MyWRank myWRace2 = GameData.Instance.GetMyWRank((WRace.Types.EnumWRaceType)raceID);
            totalRecordLabel.text = myWRace2.TimeRecord.ToString("F3");
		}
    }
    
	public void OnClickExitSimple()
	{
		simpleRoundObject.SetActive(false);
	}
}
