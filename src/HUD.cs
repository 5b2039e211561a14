using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The battle screen: start, drift, booster and menu buttons, the RPM gauge and start lamp, speed,
/// race time, countdown, distance bars with the drift regions marked, the booster count and
/// charge gauge, drift results, combo and the passenger girl's cut-ins. Button presses go to the
/// callback target as UIButtonEvent messages.
/// </summary>
public class HUD : MonoBehaviour
{
	/// <summary>
	/// One drift judgement to show. diffDistance is signed: below zero is early, above is late.
	/// </summary>
	public class DriftUIEffectParameters
	{
		public GRADE_TYPE grade = GRADE_TYPE.MISS;
		public float diffDistance;
		public float diff2Opponent;
		public bool isWrongButtonPressed;
	}

	public GameObject startButton;
	public GameObject boosterButton;
	public GameObject driftLeftButton;
	public GameObject driftRightButton;
	public GameObject menuButton;
	public GameObject rpmNeedle;
	public GameObject distanceInfoObject;
	public UISprite startLamp;
	public UISprite perfectRangeMarker;
	public UILabel playerPerformance;
	public UILabel enemyPerformance;
	public UILabel timeAttack_leftTimeLabel;
	public UILabel distance2OpponentLabel;
	public UISprite distance2OpponentIcon;
	public UIPanel prologueEffectPanel;
	public UIWidget fadeObject;
	public Transform driftScreen;
	public DriftResult driftResult;
	public bool isMenuButtonState;

	public UILabel speedLabel;
	public UILabel raceTimeLabel;
	public UILabel countLabel;
	public UILabel comboLabel;
	public UILabel boosterCountLabel;
	public UISprite boosterGauge;
	public UISprite nitroSprite;
	public UIProgressBar playerDistanceBar;
	public UIProgressBar enemyDistanceBar;
	public UISprite driftRegionTemplate;
	public float distanceBarLength = 400f;
	public GameObject girlCutIn;
	public GameObject girlSmileCutIn;
	public GameObject rankPanel;

	private GameObject buttonCallbackTarget;
	private float boosterCharge;
	private int boosterCount;
	private int combo;
	private int cutInGirlId;

	public void SetButtonCallbackTarget(GameObject target)
	{
		buttonCallbackTarget = target;
		// The booster button reports its presses here, and they go on as booster clicks.
		BoosterButton booster = boosterButton != null ? boosterButton.GetComponent<BoosterButton>() : null;
		if (booster != null)
			booster.Target = gameObject;
	}

	public void OnPressBooster(bool isPressed)
	{
		if (isPressed)
			OnButtonEvent(UI_BUTTON_EVENT_TYPE.ClickBooster);
	}

	/// <summary>
	/// What each battle button does when pressed or released.
	/// </summary>
	public void OnButtonEvent(UI_BUTTON_EVENT_TYPE type)
	{
		if (buttonCallbackTarget != null)
			buttonCallbackTarget.SendMessage("UIButtonEvent", type);
	}

	/// <summary>
	/// Marks each drift region on the distance bar, from its start to its end as fractions of the
	/// track length.
	/// </summary>
	public void MakeDriftRegions(TrackData data)
	{
		if (data == null || data.Length <= 0f)
			return;
		foreach (Brivavel.DriftArea area in data.DriftRegions)
		{
			float from = Mathf.Clamp01(area.Start / data.Length);
			float to = Mathf.Clamp01(area.End / data.Length);
			if (driftRegionTemplate == null)
				continue;
			GameObject mark = (GameObject)Object.Instantiate(driftRegionTemplate.gameObject);
			mark.transform.parent = driftRegionTemplate.transform.parent;
			mark.transform.localScale = Vector3.one;
			mark.transform.localPosition = driftRegionTemplate.transform.localPosition + new Vector3(from * distanceBarLength, 0f, 0f);
			mark.GetComponent<UISprite>().width = Mathf.Max(1, Mathf.RoundToInt((to - from) * distanceBarLength));
			mark.SetActive(true);
		}
	}


	public void SetWidget()
	{
		boosterCharge = 0f;
		combo = 0;
		SetLabel(comboLabel, string.Empty);
		SetLabel(countLabel, string.Empty);
		if (boosterGauge != null)
			boosterGauge.fillAmount = 0f;
		UpdatePlayerDistanceProgressBar(0f);
		UpdateEnemyDistanceProgressBar(0f);
		SetSpeedLabel(0);
		SetRaceTimeLabel(0, 0f);
		Show(girlCutIn, false);
		Show(girlSmileCutIn, false);
		// A solo race (time attack) has no opponent to rank against
		Show(rankPanel, !BattleManager.Instance.IsSoloRace);
	}

	public void SetBooster(int count)
	{
		boosterCount = count;
		SetLabel(boosterCountLabel, count.ToString());
	}

	/// <summary>
	/// Spending a booster shows the count left.
	/// </summary>
	public void UseBooster(int countLeft)
	{
		SetBooster(countLeft);
	}

	/// <summary>
	/// Fills the charge gauge; each time it passes full the player's car gains one booster and
	/// the rest carries over.
	/// </summary>
	public void AddBoosterChargeGauge(float amount)
	{
		boosterCharge = Mathf.Max(0f, boosterCharge + amount);
		while (boosterCharge >= 1f)
		{
			boosterCharge -= 1f;
			BattleManager bm = BattleManager.Instance;
			if (bm != null && bm.playerCar != null)
			{
				bm.playerCar.AddBCount(1);
				bm.playerCar.AddBoosterCount(1);
			}
			else
			{
				SetBooster(boosterCount + 1);
			}
		}
		if (boosterGauge != null)
			boosterGauge.fillAmount = boosterCharge;
	}


	public void BlinkNitro()
	{
		StopCoroutine("IBlinkNitro");
		StartCoroutine("IBlinkNitro");
	}

	IEnumerator IBlinkNitro()
	{
		if (nitroSprite == null)
			yield break;
		for (int i = 0; i < 6; ++i)
		{
			nitroSprite.alpha = (i % 2 == 0) ? 0.3f : 1f;
			yield return new WaitForSeconds(0.15f);
		}
		nitroSprite.alpha = 1f;
	}

	public IEnumerator IHideNitro(float delay)
	{
		yield return new WaitForSeconds(delay);
		Show(boosterButton, false);
	}

	public void SetSpeedLabel(int speedKm)
	{
		SetLabel(speedLabel, speedKm.ToString());
	}

	public void SetRaceTimeLabel(int minute, float second)
	{
		SetLabel(raceTimeLabel, string.Format("{0:00}:{1:00.00}", minute, second));
	}

	public void UpdatePlayerDistanceProgressBar(float progress)
	{
		if (playerDistanceBar != null)
			playerDistanceBar.value = progress;
	}

	public void UpdateEnemyDistanceProgressBar(float progress)
	{
		if (enemyDistanceBar != null)
			enemyDistanceBar.value = progress;
	}

	/// <summary>
	/// The 3, 2, 1, GO countdown, one step a second.
	/// </summary>
	public void ShowCount()
	{
		StopCoroutine("IShowCount");
		StartCoroutine("IShowCount");
	}

	IEnumerator IShowCount()
	{
		foreach (string s in new string[] { "3", "2", "1", "GO" })
		{
			SetLabel(countLabel, s);
			yield return new WaitForSeconds(1f);
		}
		SetLabel(countLabel, string.Empty);
	}

	public void StartDriftUIEffect(DriftUIEffectParameters param)
	{
		if (param.grade < GRADE_TYPE.GOOD || param.isWrongButtonPressed)
		{
			combo = 0;
			SetLabel(comboLabel, string.Empty);
		}
		if (driftResult != null)
			driftResult.ShowResult(param);
	}

	/// <summary>
	/// Counts one more good drift in a row.
	/// </summary>
	public void SetCombo()
	{
		combo++;
		SetLabel(comboLabel, combo > 1 ? combo + " Combo" : string.Empty);
	}


	public void SetCutInGirl(int girlId)
	{
		cutInGirlId = girlId;
	}

	public void ShowGirlCutIn(float duration)
	{
		if (cutInGirlId > 0)
			StartCoroutine(IShowFor(girlCutIn, duration));
	}

	public void ShowGirlSmileCutIn(float duration)
	{
		if (cutInGirlId > 0)
			StartCoroutine(IShowFor(girlSmileCutIn, duration));
	}

	IEnumerator IShowFor(GameObject go, float duration)
	{
		Show(go, true);
		yield return new WaitForSeconds(duration);
		Show(go, false);
	}

	/// <summary>
	/// The prologue's opening effect, shown for two seconds.
	/// </summary>
	public IEnumerator IStartPrologueStartEffect()
	{
		if (prologueEffectPanel != null)
			prologueEffectPanel.gameObject.SetActive(true);
		yield return new WaitForSeconds(2f);
		if (prologueEffectPanel != null)
			prologueEffectPanel.gameObject.SetActive(false);
	}

	public void OnPrologueFadeObject()
	{
		if (fadeObject == null)
			return;
		fadeObject.gameObject.SetActive(true);
		UITweener tw = fadeObject.GetComponent<UITweener>();
		if (tw != null)
			tw.PlayForward();
	}

	/// <summary>
	/// Places the drift buttons on both sides, or both on the side of the hand that plays; the
	/// booster button goes to the other side.
	/// </summary>
	public void ArrangeBattleButtonPlacement(BATTLE_BUTTON_PLACEMENT placement)
	{
		if (driftLeftButton == null || driftRightButton == null || boosterButton == null)
			return;
		Vector3 left = driftLeftButton.transform.localPosition;
		Vector3 right = driftRightButton.transform.localPosition;
		float outer = Mathf.Max(Mathf.Abs(left.x), Mathf.Abs(right.x));
		float inner = outer * 0.6f;
		switch (placement)
		{
			case BATTLE_BUTTON_PLACEMENT.RIGHT_HAND:
				left.x = inner; right.x = outer;
				break;
			case BATTLE_BUTTON_PLACEMENT.LEFT_HAND:
				left.x = -outer; right.x = -inner;
				break;
			default:
				left.x = -outer; right.x = outer;
				break;
		}
		driftLeftButton.transform.localPosition = left;
		driftRightButton.transform.localPosition = right;
		Vector3 booster = boosterButton.transform.localPosition;
		booster.x = (placement == BATTLE_BUTTON_PLACEMENT.RIGHT_HAND) ? -outer : (placement == BATTLE_BUTTON_PLACEMENT.LEFT_HAND ? outer : booster.x);
		boosterButton.transform.localPosition = booster;
	}

	/// <summary>
	/// Pauses the race and opens the menu: go on, race again (a new start of the same race) or
	/// give up (the race is withdrawn and the game goes back to the main scene). BattleManager
	/// closes it again on the back key. Race type 4, a match's race, is never paused from the
	/// menu (as BattleManager has it) and has no start outside its match: its menu offers go on
	/// and give up only.
	/// </summary>
	public void OnClickMenuButton()
	{
		isMenuButtonState = true;
		BattleManager bm = BattleManager.Instance;
		if (bm == null)
			return;
		MsgBattleStartAns start = GameData.Instance.battleStart;
		bool pause = start != null && start.RaceType != 4;
		if (pause)
			bm.TogglePause();
		System.Action<int> onChoice = (choice) =>
		{
			isMenuButtonState = false;
			if (pause)
				bm.TogglePause();
			if (choice == 1)
			{
				Session.Instance.Send(MsgBattleStartReq.CreateBuilder().SetRaceType(start.RaceType).SetZoneId(start.ZoneId).SetBattleId(start.BattleId).SetWRaceId(start.WRaceId).SetBuffFlag(start.BuffFlag).Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(false); });
			}
			else if (choice == 2)
			{
				Session.Instance.Send(GameData.Instance.CreateBattleResultReq().SetWithdraw(true).Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(false); });
			}
		};
		if (pause)
			PopupManager.GetInstance().AddThreeButtonCommonPopup("battle_menu_title", "battle_menu_resume", "battle_menu_retry", "battle_menu_giveup", onChoice);
		else
			PopupManager.GetInstance().AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE.NONE, string.Empty, GameData.Instance.GetGameText("battle_menu_match"), GameData.Instance.GetGameText("battle_menu_giveup"), GameData.Instance.GetGameText("battle_menu_resume"), (giveUp) => onChoice(giveUp ? 2 : 0));
	}

	public void SetActiveMenuButton()
	{
		Show(menuButton, true);
	}

	static void SetLabel(UILabel label, string text)
	{
		if (label != null)
			label.text = text;
	}

	static void Show(GameObject go, bool show)
	{
		if (go != null)
			go.SetActive(show);
	}
}
