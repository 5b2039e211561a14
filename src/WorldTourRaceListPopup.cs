/*
 * Lists the player's world tour race history. SetPopup sets the title and win rate, then rebuilds
 * one WorldTourRaceListCell per TourResult inside the scroll view. Update keeps only cells within
 * a vertical window active. When a cell's perf button sends OnClickPerfViewer here, the popup
 * remembers that cell, slides in the CarPerfComparer, and fills the drift grade counts and time
 * records. CloseViewer reverses this through the same cell.
 */
using System.Collections.Generic;
using UnityEngine;

public class WorldTourRaceListPopup : Popup
{
	#region attribute
	[SerializeField]
	private UILabel titleLabel = null;
	[SerializeField]
	private UILabel winLabel = null;
	[SerializeField]
	private UIScrollView scrollView = null;
	[SerializeField]
	private CarPerfComparer perfComparer = null;
	[SerializeField]
	private UILabel[] myDriftGrade = null;
	[SerializeField]
	private UILabel[] oppDriftGrade = null;
	[SerializeField]
	private UILabel myTimeRecord;
	[SerializeField]
	private UILabel oppTimeRecord;
	#endregion

	#region local variable
	private bool bShow = false;
	List<WorldTourRaceListCell> cellList = new List<WorldTourRaceListCell>();
	#endregion local variable

	#region member method
	/// <summary>
	/// The cell whose comparer is open, so CloseViewer can flip that cell's button back.
	/// </summary>
	private WorldTourRaceListCell tempCell = null;
	public void SetDepth()
	{
		int Depth = GetGameObject().GetComponent<UIPanel>().depth;

		// 각 object layer 조정
		UIPanel[] uiPanels = transform.GetComponentsInChildren<UIPanel>(true);
		foreach (UIPanel uiPanel in uiPanels)
		{
			uiPanel.depth += Depth;
		}

		GetComponent<UIPanel>().depth = Depth;
	}

	public void SetPopup()
	{
		WorldTourInfo wti = GameData.Instance.user.WorldTour;
		WorldTourRecord wtr = GameData.Instance.user.MyWorldTour;

		// title  세팅
		string monthText = GameData.Instance.GetGameText("month_" + wti.Month) + " " + wti.Year;

		// The pre-season title is used only when the flag is present and true.
		if (wti.HasIsPreSeason == true && wti.IsPreSeason == true)
			titleLabel.text = GameData.Instance.GetGameText("world_tour_pretitle");
		else
			titleLabel.text = string.Format(GameData.Instance.GetGameText("world_tour_title"), monthText) + " " + GameData.Instance.GetGameText("world_tour_season _" + wti.Season);

		// Three wins and one loss give 3/4 × 100 = 75; two of three gives 66, since the cast
		// truncates. With no games the division is 0/0, hence the override below.
		int winRate = (int)((float)wtr.WinCount / ((float)wtr.WinCount + (float)wtr.LoseCount) * 100f);
		if (wtr.WinCount == 0 && wtr.LoseCount == 0)
			winRate = 0;
		winLabel.text = "(" + GameData.Instance.GetGameText("matching_win") + " : " + winRate.ToString() + "%)";

		// 스크롤뷰
		InitScrollMail();
	}

	/// <summary>
	/// Destroys the old cells before building new ones, so repeated SetPopup calls do not duplicate
	/// rows.
	/// </summary>
	private void InitScrollMail()
	{
		if (cellList.Count > 0)
		{
			foreach (WorldTourRaceListCell cell in cellList)
			{
				Destroy(cell.gameObject);
			}
			cellList.Clear();
		}

		TourHistory tourHistory = GameData.Instance.user.MyWorldTour.TourHistory;

		for (int i = 0; i < tourHistory.TourResultCount; i++)
		{
			GameObject cellObj = Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/WorldTourRaceListCell")) as GameObject;
			cellObj.transform.parent = scrollView.transform;
			cellObj.transform.localScale = Vector3.one;

			// Rows step 163 units down from y = 188: 188, 25, −138, and so on.
			cellObj.transform.localPosition = new Vector3(0, 188 - (163 * i), 0);
			WorldTourRaceListCell cell = cellObj.GetComponent<WorldTourRaceListCell>();
			// Passes this popup as the cell's parent so its perf button messages land here.
			cell.SetData(tourHistory.GetTourResult(i), gameObject);

			cellList.Add(cell);
		}
		// Called after all cells exist so the scroll bounds include every row.
		scrollView.ResetPosition();
	}
	#endregion

	#region MonoBehavior callback
	void Update()
	{
		float cellY = scrollView.transform.localPosition.y;

		foreach (WorldTourRaceListCell cell in cellList)
		{
			float localY = cell.gameObject.transform.localPosition.y;
			// The cell's position in the popup is its local y plus the scroll view's offset: a
			// cell at −789 with offset 300 sits at −489. That is inside (−600, 500), so it stays
			// active.
			float cellPosY = localY + cellY;

			// 보이는 범위 안의 셀만 활성화
			if (cellPosY > -600 && cellPosY < 500)
			{
				if (cell.gameObject.activeSelf == false)
				{
					cell.gameObject.SetActive(true);
				}
			}
			else
			{
				if (cell.gameObject.activeSelf == true)
				{
					cell.gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Private, but reached through SendMessage from a cell. Stores the cell and shows its result's
	/// comparison.
	/// </summary>
	private void OnClickPerfViewer(WorldTourRaceListCell cell)
	{
		// carInfo 갱신
		if (cell != null)
		{
			TourResult tourResult = cell.cellTourResult;

			tempCell = cell;
			bShow = true;
			ShowPerfComparer(true, tourResult.MyCarInfo.Attributes, tourResult.OpponentCarInfo.Attributes);
			SetGradeInfo(tourResult.MyActionlist, tourResult.OppActionlist);
			myTimeRecord.text = CommonFunction.MakeTimeString((float)tourResult.MyTimeRecord ,false);
			oppTimeRecord.text = CommonFunction.MakeTimeString((float)tourResult.OppTimeRecord, false);
		}
	}

	/// <summary>
	/// Both label arrays need at least five entries. Action codes 2–6 map to slots 0–4 (code − 2),
	/// and other codes are ignored. Labels start at "0" so absent actions read zero, and a repeated
	/// code keeps the last count.
	/// </summary>
	private void SetGradeInfo(RaceActionList myAction, RaceActionList oppAction)
	{
		//0으로 초기화
		for (int i = 0; i < 5; i++)
		{
			myDriftGrade[i].text = "0";
			oppDriftGrade[i].text = "0";
		}

		//내 기록
		for (int i = 0; i < myAction.ActionCount; i++)
		{
			RaceAction ra = myAction.GetAction(i);

			if (ra.Action == 6)		myDriftGrade[4].text = ra.Count.ToString();
			else if (ra.Action == 5)	myDriftGrade[3].text = ra.Count.ToString();
			else if (ra.Action == 4)	myDriftGrade[2].text = ra.Count.ToString();
			else if (ra.Action == 3)	myDriftGrade[1].text = ra.Count.ToString();
			else if (ra.Action == 2)	myDriftGrade[0].text = ra.Count.ToString();
		}

		//상대방
		for (int i = 0; i < oppAction.ActionCount; i++)
		{
			RaceAction ra = oppAction.GetAction(i);

			if (ra.Action == 6)		oppDriftGrade[4].text = ra.Count.ToString();
			else if (ra.Action == 5)	oppDriftGrade[3].text = ra.Count.ToString();
			else if (ra.Action == 4)	oppDriftGrade[2].text = ra.Count.ToString();
			else if (ra.Action == 3)	oppDriftGrade[1].text = ra.Count.ToString();
			else if (ra.Action == 2)	oppDriftGrade[0].text = ra.Count.ToString();
		}
	}

	/// <summary>
	/// The cell call also messages this popup, which re-enters OnClickPerfViewer and starts the
	/// show tween. The hide call and the null assignment therefore have to come after it.
	/// </summary>
	void CloseViewer()
	{
		if (tempCell != null)
		{
			tempCell.OnClickPerfViewer();
			ShowPerfComparer(false, null, null);
			tempCell = null;
		}
	}

	/// <summary>
	/// Show slides the comparer from y −420 to −123 in 0.2 s and fades it in over 0.3 s; hide runs
	/// the reverse. The parameter hides the field of the same name.
	/// </summary>
	public void ShowPerfComparer(bool bShow, CarAttributes myAttr, CarAttributes oppAttr)
	{
		if (bShow == true)
		{
			perfComparer.ShowComparer(false, myAttr, oppAttr);

			TweenPosition tweenPosition = TweenPosition.Begin(perfComparer.gameObject, 0.2f, new Vector3(-37f, -123f, 0f));
			tweenPosition.from = new Vector3(-37f, -420f, 0f);
			tweenPosition.method = UITweener.Method.EaseIn;

			TweenAlpha ta = TweenAlpha.Begin(perfComparer.gameObject, 0.3f, 1f);
		}
		else
		{
			TweenPosition tweenPosition = TweenPosition.Begin(perfComparer.gameObject, 0.2f, new Vector3(-37f, -420f, 0f));
			tweenPosition.from = new Vector3(-37f, -123f, 0f);
			tweenPosition.method = UITweener.Method.EaseInOut;

			TweenAlpha ta = TweenAlpha.Begin(perfComparer.gameObject, 0.3f, 0f);
		}
	}
	#endregion

	#region callback
	public void OnClickCancel()
	{
		Close(true);
	}
	#endregion
}
