/*
 * Shows the user's race zones and their races as generated buttons, with info text and countdowns,
 * and sends race requests to the server from its buttons. OnEnter subscribes to data-change events
 * and calls SetData, which rebuilds the zone buttons and selects the first; selecting a zone
 * rebuilds the race buttons and selects the first race. Both change events rerun that rebuild, and
 * OnExit unsubscribes and destroys the buttons. Each button's index holds a zone or race id, which
 * the lookups resolve against the current user data.
 */
using UnityEngine;
using System.Collections.Generic;


public class SvrTestEventRace : SubType
{
	[SerializeField] private UILabel infoTextLabel = null;
	[SerializeField] private UILabel ticketLabel = null;
	[SerializeField] private UILabel leftTryCountLabel = null;
	[SerializeField] private UILabel openStateLabel = null;
	[SerializeField] private UILabel leftTimeLabel = null;
	[SerializeField] private UILabel refreshTimeLabel = null;

	[SerializeField] private UIScrollView infoScrollView = null;
	[SerializeField] private UIScrollView raceZoneScrollView = null;
	[SerializeField] private UIScrollView raceScrollView = null;

	/// <summary>
	/// Buttons owned by this screen; every rebuild and OnExit destroys them and empties the list.
	/// </summary>
	private List<CommonButton> raceZoneCellList = new List<CommonButton>();
	private List<CommonButton> raceCellList = new List<CommonButton>();

	/// <summary>
	/// Selected buttons; the zone button's index is a ZoneId and the race button's a RaceId, both
	/// used by the lookups and requests.
	/// </summary>
	private CommonButton currentRaceZoneCell = null;
	private CommonButton currentRaceCell = null;

	/// <summary>
	/// Handlers added here are removed in OnExit, so each enter must be matched by an exit.
	/// </summary>
	public override void OnEnter()
	{
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.Instance.onBattleMapChange += OnBattleMapChange;
		SetData();
	}

	public override void OnExit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.Instance.onBattleMapChange -= OnBattleMapChange;
		DestroyRaceZoneCell();
		DestroyRaceCell();
	}

	private void SetData()
	{
		ticketLabel.text = GameData.Instance.user.UserInfo.EventRaceTicket.ToString();
		// Only the 0x1000 bit of the flag decides the label.
		openStateLabel.text = (GameData.Instance.user.UserInfo.SystemOpenFlag & 0x1000) != 0 ? "Opened" : "Not Opened";

		InitRaceZone();

		// The new first button is never the previously selected object, so this click also
		// rebuilds and selects races.
		if (raceZoneCellList.Count > 0)
		{
			OnClickRaceZoneCell(raceZoneCellList[0].gameObject);
		}
	}

	private void Update()
	{
		// Countdown split into whole hours, minutes and seconds; for 3725 seconds left, hour 1,
		// min 2, sec 5 show as 1:02:05, and hours are not capped at 24.
		if (GameData.Instance.user.UserInfo.HasEventRaceNextRefreshTime == true)
		{
			double nexttime = GameData.Instance.user.UserInfo.EventRaceNextRefreshTime - Session.Instance.GetServerTime();

			int hour = (int)(nexttime / (60 * 60));
			int min = (int)((nexttime - (60 * 60 * hour)) / 60);
			int sec = (int)(nexttime - (60 * 60 * hour) - (60 * min));

			refreshTimeLabel.text = hour.ToString() + ":" + min.ToString("00") + ":" + sec.ToString("00");
		}

		if (currentRaceZoneCell != null)
		{
			// The selected zone's own expiry uses the same split, and a zone without one shows a
			// fixed text.
			RaceZoneInfo raceZoneInfo = GetRaceZoneInfo(currentRaceZoneCell.GetIndex());
			if (raceZoneInfo != null && raceZoneInfo.HasExpireTime == true)
			{
				double nexttime = raceZoneInfo.ExpireTime - Session.Instance.GetServerTime();

				int hour = (int)(nexttime / (60 * 60));
				int min = (int)((nexttime - (60 * 60 * hour)) / 60);
				int sec = (int)(nexttime - (60 * 60 * hour) - (60 * min));

				leftTimeLabel.text = hour.ToString() + ":" + min.ToString("00") + ":" + sec.ToString("00");
			}
			else
			{
				leftTimeLabel.text = "No ExpireTime";
			}
		}
		else
		{
			// Clears only when text is present, so an empty label is not rewritten every frame.
			if (string.IsNullOrEmpty(leftTimeLabel.text) == false)
			{
				leftTimeLabel.text = string.Empty;
			}
		}
	}

	/// <summary>
	/// Builds a button for each zone whose battle area, looked up at ZoneId plus 50000, has battle
	/// type 2; others are skipped.
	/// </summary>
	private void InitRaceZone()
	{
		DestroyRaceZoneCell();

		int seq = 0;
		for (int i = 0; i < GameData.Instance.user.RaceZones.RaceZoneCount; ++i)
		{
			RaceZoneInfo info = GameData.Instance.user.RaceZones.GetRaceZone(i);

			S_BattleArea battleArea = GameData.Instance.GetBattleArea(info.ZoneId + 50000);

			if (battleArea.BattleType != 2)
				continue;

			GameObject buttonObject = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/CommonButton")) as GameObject;
			buttonObject.name = (info.ZoneId + 50000).ToString();
			buttonObject.transform.parent = raceZoneScrollView.transform;
			buttonObject.transform.localScale = Vector3.one;
			// seq counts only kept zones, so buttons stack 70 apart from 230 without gaps: the
			// third kept one sits at 90.
			buttonObject.transform.localPosition = new Vector3(0.0f, (230 - (70 * seq)), 0.0f);
			CommonButton commonButton = buttonObject.GetComponent<CommonButton>();
			// The button index is the plain ZoneId, while the name and label show the offset id;
			// clicks reach OnClickRaceZoneCell on this object.
			commonButton.SetData(info.ZoneId, gameObject, "OnClickRaceZoneCell", "Zone[" + (info.ZoneId + 50000).ToString() + "]");
			raceZoneCellList.Add(commonButton);
			seq = seq + 1;
		}

		raceZoneScrollView.ResetPosition();
	}

	/// <summary>
	/// Rebuilds the race buttons of the selected zone, keeping every race, then selects the first;
	/// with no races nothing new is selected.
	/// </summary>
	private void InitRace()
	{
		DestroyRaceCell();

		if (currentRaceZoneCell != null)
		{
			RaceZoneInfo raceZoneInfo = GetRaceZoneInfo(currentRaceZoneCell.GetIndex());

			if (raceZoneInfo != null)
			{
				for (int i = 0; i < raceZoneInfo.RaceCount; ++i)
				{
					RaceInfo info = raceZoneInfo.GetRace(i);

					GameObject buttonObject = GameObject.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/CommonButton")) as GameObject;
					buttonObject.name = info.RaceId.ToString();
					buttonObject.transform.parent = raceScrollView.transform;
					buttonObject.transform.localScale = Vector3.one;
					buttonObject.transform.localPosition = new Vector3(0.0f, (230 - (70 * i)), 0.0f);
					CommonButton commonButton = buttonObject.GetComponent<CommonButton>();
					string buttonString = "Race[" + info.RaceId.ToString() + "]";
					// Races whose state has bit 0x0002 set get a (Cleared) suffix, the same bit
					// OnClickRaceClear requires.
					if ((info.State & 0x0002) != 0)
					{
						buttonString = buttonString + "(Cleared)";
					}

					commonButton.SetData(info.RaceId, gameObject, "OnClickRaceCell", buttonString);
					raceCellList.Add(commonButton);
				}

				raceScrollView.ResetPosition();
			}
		}

		if (raceCellList.Count > 0)
		{
			OnClickRaceCell(raceCellList[0].gameObject);
		}
	}

	private void DestroyRaceZoneCell()
	{
		foreach (CommonButton commonButton in raceZoneCellList)
		{
			GameObject.Destroy(commonButton.gameObject);
		}

		raceZoneCellList.Clear();
	}

	private void DestroyRaceCell()
	{
		foreach (CommonButton commonButton in raceCellList)
		{
			GameObject.Destroy(commonButton.gameObject);
		}

		raceCellList.Clear();
	}

	/// <summary>
	/// Linear search of the user's zones by ZoneId; null if none matches.
	/// </summary>
	private RaceZoneInfo GetRaceZoneInfo(int zoneID)
	{
		for (int i = 0; i < GameData.Instance.user.RaceZones.RaceZoneCount; ++i)
		{
			RaceZoneInfo info = GameData.Instance.user.RaceZones.GetRaceZone(i);
			if (info.ZoneId == zoneID)
			{
				return info;
			}
		}

		return null;
	}

	/// <summary>
	/// Searches only the races of the selected zone, so a race id from another zone gives null.
	/// </summary>
	private RaceInfo GetRaceInfo(int raceID)
	{
		if (currentRaceZoneCell != null)
		{
			RaceZoneInfo raceZoneInfo = GetRaceZoneInfo(currentRaceZoneCell.GetIndex());

			if (raceZoneInfo != null)
			{
				for (int i = 0; i < raceZoneInfo.RaceCount; ++i)
				{
					RaceInfo info = raceZoneInfo.GetRace(i);
					if(info.RaceId == raceID)
					{
						return info;
					}
				}
			}
		}
		return null;
	}

	private void SetInfoText(string text)
	{
		infoTextLabel.text = text;
		infoScrollView.ResetPosition();
	}

	// event
	private void OnUserdataChange()
	{
		// When a zone exists, SetData's reselection already rebuilds the races; this InitRace
		// rebuilds them once more and selects the first race again.
		SetData();
		InitRace();
	}

	private void OnBattleMapChange()
	{
		SetData();
		InitRace();
	}

	// GUI
	private void OnClickBuyTicket()
	{
		// Asks for one ticket and shows the network loading dialog with a 10 second value and a
		// NetworkTimeout(false) callback.
		Session.Instance.Send(MsgBuyEventRaceTicketReq.CreateBuilder().SetTicket(1).Build());
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate(){GameData.Instance.NetworkTimeout(false);});
	}

	private void OnClickRaceStart()
	{
		if(currentRaceZoneCell != null && currentRaceCell != null)
		{
			RaceZoneInfo raceZoneInfo = GetRaceZoneInfo(currentRaceZoneCell.GetIndex());
			RaceInfo raceInfo = GetRaceInfo(currentRaceCell.GetIndex());
			if (raceZoneInfo != null && raceInfo != null)
			{
				// Race type 6 is sent as a fixed value for this screen. The race's result comes back to the
				// event map of this zone, as after a race started from the event list.
				SSEventRace.selectedZoneId = raceZoneInfo.ZoneId;
				Session.Instance.Send(MsgBattleStartReq.CreateBuilder().SetRaceType(6).SetZoneId(raceZoneInfo.ZoneId).SetBattleId(raceInfo.RaceId).Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate(){GameData.Instance.NetworkTimeout(false);});
			}
		}
	}

	private void OnClickRaceWin()
	{
		if (currentRaceZoneCell != null && currentRaceCell != null)
		{
			RaceZoneInfo raceZoneInfo = GetRaceZoneInfo(currentRaceZoneCell.GetIndex());
			RaceInfo raceInfo = GetRaceInfo(currentRaceCell.GetIndex());
			if (raceZoneInfo != null && raceInfo != null)
			{
				// When the car count has reached the garage size, a popup offers to go to MYGARAGE
				// with a black fade instead of sending the request; cancelling does nothing.
				if (GameData.Instance.user.UserInfo.GarageSize <= GameData.Instance.user.Cars.CarInfoCount)
				{
					PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext043"), GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet){if (bRet){MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);}}, -1);
				}
				else
				{
					// Unlike the other requests here, no loading dialog is shown.
					Session.Instance.Send(MsgBattleClearReq.CreateBuilder().SetZoneId(raceZoneInfo.ZoneId).SetRaceId(raceInfo.RaceId).Build());
				}
			}
		}
	}

	private void OnClickRaceClear()
	{
		if (currentRaceZoneCell != null && currentRaceCell != null)
		{
			RaceZoneInfo raceZoneInfo = GetRaceZoneInfo(currentRaceZoneCell.GetIndex());
			RaceInfo raceInfo = GetRaceInfo(currentRaceCell.GetIndex());
			// Only races without a boss or instant race and with state bit 0x0002 set can be
			// cleared.
			if (raceZoneInfo != null && raceInfo != null && (raceInfo.HasBoss == false) && (raceInfo.HasInstantRace == false) && ((raceInfo.State & 0x0002) != 0))
			{
				if (GameData.Instance.user.UserInfo.GarageSize <= GameData.Instance.user.Cars.CarInfoCount)
				{
					PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("gametext046"), GameData.Instance.GetGameText("popup_0002_btn_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bRet){if (bRet){MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);}}, -1);
				}
				else
				{
					Session.Instance.Send(MsgRaceRewardReq.CreateBuilder().SetZoneId(raceZoneInfo.ZoneId).SetRaceId(raceInfo.RaceId).Build());
					LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate(){GameData.Instance.NetworkTimeout(false);});
				}
				// The sound plays whether the garage popup was shown or the request was sent.
				SoundManager.Instance.PlaySfx("se_ui_raceclear");
			}
		}
	}

	private void OnClickRefreshReq()
	{
		Session.Instance.Send(MsgRefreshEventRaceReq.CreateBuilder().Build());
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, delegate(){GameData.Instance.NetworkTimeout(false);});
	}

	private void OnClickRaceZoneCell(GameObject buttonObject)
	{
		CommonButton commonButton = buttonObject.GetComponent<CommonButton>();

		RaceZoneInfo info = GetRaceZoneInfo(commonButton.GetIndex());
		if (info != null)
		{
			// Shows a copy of the zone with its race, new, deleted and changed race lists cleared,
			// so the text leaves out those per-race lists.
			RaceZoneInfo.Builder tempinfo = RaceZoneInfo.CreateBuilder(info).ClearRace().ClearNewRace().ClearDelRace().ClearChangeRace();
			SetInfoText(tempinfo.Build().ToString());
			leftTryCountLabel.text = info.LeftTryCount.ToString();
		}

		// set color
		if (commonButton != currentRaceZoneCell)
		{
			// Highlighting and the race rebuild happen only when a different zone is chosen;
			// clicking the selected one again only refreshes the text.
			foreach (CommonButton otherCommonButton in raceZoneCellList)
			{
				otherCommonButton.SetColor((otherCommonButton.GetIndex() == commonButton.GetIndex()) ? Color.white : Color.gray);
			}

			// Cleared first so that with an empty race list no race stays selected and the race
			// actions do nothing.
			currentRaceCell = null;
			currentRaceZoneCell = commonButton;
			InitRace();
		}
	}

	private void OnClickRaceCell(GameObject buttonObject)
	{
		CommonButton commonButton = buttonObject.GetComponent<CommonButton>();
		
		RaceInfo info = GetRaceInfo(commonButton.GetIndex());
		if (info != null)
		{
			SetInfoText(info.ToString());
		}

		// set color
		if (commonButton != currentRaceCell)
		{
			// Same highlight rule as the zone list, matched by race id.
			foreach (CommonButton otherCommonButton in raceCellList)
			{
				otherCommonButton.SetColor((otherCommonButton.GetIndex() == commonButton.GetIndex()) ? Color.white : Color.gray);
			}

			currentRaceCell = commonButton;
		}
	}
}
