/*
 * Shows a lobby screen with two race entry buttons, world tour and weekly race, and handles
 * entering either one. On Enter it sets up the top bar, subscribes to user-data changes, starts a
 * countdown for each race that is open and plays a bouncing slide-in animation. Bit 2 of
 * SystemOpenFlag gates the world tour and bit 1 gates the weekly race, both for the lock sprites
 * and for the timers. After the animation a text tutorial may point at one button. Exit removes
 * the subscription and resets the announcement filter that OnFinishSceneTransition set.
 */
using UnityEngine;
using System.Collections;

public class SSVSRace : SubScene
{

	[SerializeField] private GameObject[] raceObjectList;
	[SerializeField] private GameObject worldRaceObject;
	[SerializeField] private GameObject  weeklyRaceObject;
	[SerializeField] private UISprite worldRaceGlowSprite;
	[SerializeField] private UISprite weeklyRaceGlowSprite;
	[SerializeField] private UISprite worldRaceGiftSprite;
	[SerializeField] private UISprite weeklyRaceGiftSprite;
	[SerializeField] private UISprite worldRaceNewSprite;
	[SerializeField] private UISprite weeklyRaceNewSprite;

	[SerializeField] private UILabel worldRaceTryCountlabel;
	[SerializeField] private UILabel weeklyRaceTryCountlabel;

	[SerializeField] private UnityEngine.GameObject worldRaceTimerObject;
	[SerializeField] private UnityEngine.GameObject weeklyRaceTimerObject;
	[SerializeField] private UILabel worldRaceTimerLabel;
	[SerializeField] private UILabel weeklyRaceTimerLabel;

	[SerializeField] private UITexture worldRaceBackIconTexure;
	[SerializeField] private UITexture weeklyRaceBackIconTexure;

	[SerializeField] private UISprite worldRaceLockSprite;
	[SerializeField] private UISprite weeklyRaceLockSprite;

	private enum VSRaceType
	{
		WorldRace = 0,
		WeeklyRace,
		Max
	}

	static System.Action gmp;

	/// <summary>
	/// Reddish tint that IUpdateTimer applies to the whole timer when fewer than two whole days
	/// remain.
	/// </summary>
	private Color warningTimerColor = new Color(1, 0.32156864f, 0.2509804f, 1);

	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);

		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		// The back button on the top bar sends its click to OnClickBack on this object.
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle(FuelCreditGoldPanel.BUTTONTYPE.PREV, GameData.Instance.GetGameText("topbar_prev"), FuelCreditGoldPanel.BARTYPE.DEFAULT, base.gameObject, "OnClickBack", true);

		// Exit removes this same handler. Without that, each Enter would add another subscription.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;

		SetData();
		// Stopping by name first means re-entering does not run two slide animations at once. A
		// stop by string only affects coroutines that were started by string, which is why the
		// next line starts it by name.
		StopCoroutine("IOpenSlotEffect");
		StartCoroutine("IOpenSlotEffect");

		yield return null;

	}
	IEnumerator IOpenSlotEffect()
	{
		UIWidget worldRaceWidget = worldRaceObject.GetComponent<UIWidget>();
		UIWidget weeklyRaceWidget = weeklyRaceObject.GetComponent<UIWidget>();

		worldRaceWidget.alpha = 0;
		weeklyRaceWidget.alpha = 0;

		// Colliders stay off while the buttons move so they cannot be clicked mid-animation. They
		// are turned back on only for unlocked races after the loop.
		worldRaceObject.collider.enabled = false;
		weeklyRaceObject.collider.enabled = false;

		// A cleared bit shows the lock, which then also keeps the collider disabled at the end.
		worldRaceLockSprite.gameObject.SetActive((GameData.Instance.user.UserInfo.SystemOpenFlag & 2L) == 0L);
		weeklyRaceLockSprite.gameObject.SetActive((GameData.Instance.user.UserInfo.SystemOpenFlag & 1L) == 0L);

		yield return new WaitForSeconds(0.5f);

		worldRaceWidget.alpha = 1;
		weeklyRaceWidget.alpha = 1;

		worldRaceGlowSprite.alpha = 0;
		weeklyRaceGlowSprite.alpha = 0;

		Transform worldRaceXForm = worldRaceObject.transform;
		Transform weeklyRaceXForm = weeklyRaceObject.transform;

		// The weekly button mirrors the world button at -x, so it moves from 805 to 305 while the
		// world button moves from -805 to -305.
		Vector3	localPos = worldRaceXForm.localPosition;
		float startPosX = -805;
		float endPosX = -305;

		float currPosX = startPosX;
		int bounceCount = 0;
		float acc = 4000;
		float vel = 1500;
		// Simple physics: the button accelerates right and, on passing endPosX, is put just inside
		// it and bounced back at 40% speed. Example: it reaches -305 at about 2500 units/s, giving
		// bounces near -1000, -400, -160 and then -64. Below 100 the loop stops, after about four
		// bounces. Frame timing shifts these values slightly.
		while (true)
		{
			vel += acc * Time.smoothDeltaTime;
			currPosX += vel * Time.smoothDeltaTime;
			if (endPosX < currPosX)
			{
				// The glow flash plays only on the first impact. Calling ResetToBeginning after
				// Play restarts the tween from its first frame.
				if (bounceCount == 0)
				{
					worldRaceGlowSprite.color	= Color.white;
					weeklyRaceGlowSprite.color	= Color.white;

					worldRaceGlowSprite.GetComponent<TweenAlpha>().Play();
					weeklyRaceGlowSprite.GetComponent<TweenAlpha>().Play();
					worldRaceGlowSprite.GetComponent<TweenAlpha>().ResetToBeginning();
					weeklyRaceGlowSprite.GetComponent<TweenAlpha>().ResetToBeginning();
				}
				currPosX = endPosX - 1;
				vel = -vel * 0.4f;
				if (4 < ++bounceCount || Mathf.Abs(vel) < 100)
				{
					break;
				}
			}

			localPos.x = currPosX;
			worldRaceXForm.localPosition = localPos;
			localPos.x = -currPosX;
			weeklyRaceXForm.localPosition = localPos;
			yield return null;
		}
		// Snaps both buttons exactly to their resting positions, because the loop leaves them at
		// endPosX - 1.
		localPos.x = endPosX;
		worldRaceXForm.localPosition = localPos;
		localPos.x = -endPosX;
		weeklyRaceXForm.localPosition = localPos;

		localPos.x = endPosX;
		worldRaceXForm.localPosition = localPos;
		localPos.x = -endPosX;
		weeklyRaceXForm.localPosition = localPos;

		worldRaceObject.collider.enabled = !worldRaceLockSprite.gameObject.activeSelf;
		weeklyRaceObject.collider.enabled = !weeklyRaceLockSprite.gameObject.activeSelf;

		// A matching tutorial step continues the tutorial on this screen. It puts up the next text
		// and puts a finger focus on the button, which is found by its object name.
		// OnClickWorldRace and OnClickWeeklyRace release it again.
		if (GameData.Instance.tutorialStep == EnumCompletion.BIT_4194304)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialStep = EnumCompletion.BIT_4194304;
			GameData.Instance.tutorialState = 2;
			
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_WorldTour_Title_2"),
				GameData.Instance.GetContentText("Tutorial_WorldTour_Context_2"),
				GameData.Instance.GetContentText("Tutorial_WorldTour_Action_2"),
				new Vector3(0,0,0));

			GameObject button = GameObject.Find("WorldRaceObject");

			TextTutorialManager.GetInstance().SetButton(button);

			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
													   TextTutorialManager.FocusActionType.Scaling,
													   new Vector3(0, 0, 0), button.transform.localPosition);

			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
			TextTutorialManager.GetInstance().SetTextTutorialPopupDepth(30000);
		}
		else if (GameData.Instance.tutorialStep == EnumCompletion.BIT_8388608)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
			GameData.Instance.tutorialStep = EnumCompletion.BIT_8388608;
			GameData.Instance.tutorialState = 2;
			
			TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_WeeklyRace_Title_2"),
				GameData.Instance.GetContentText("Tutorial_WeeklyRace_Context_2"),
				GameData.Instance.GetContentText("Tutorial_WeeklyRace_Action_2"),
				new Vector3(0,0,0));

			GameObject button = GameObject.Find("WeeklyRaceObject");

			TextTutorialManager.GetInstance().SetButton(button);
			
			TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger,
													   TextTutorialManager.FocusActionType.Scaling,
													   new Vector3(0, 0, 0), button.transform.localPosition);

			TextTutorialManager.GetInstance().PlayTutorial(1.0f);
			TextTutorialManager.GetInstance().SetTextTutorialPopupDepth(30000);
		}
	}

	public void PlayTweeners(UISprite sprite, bool bOn)
	{
		RunSpriteTweener(sprite, bOn);
	}

	/// <summary>
	/// With bOn, every tweener under the sprite restarts from the beginning. Without it, the sprite
	/// is just hidden.
	/// </summary>
	private void RunSpriteTweener(UISprite sprite, bool bOn)
	{
		if (bOn)
		{
			sprite.gameObject.SetActive(true);
			UITweener[] tw = sprite.GetComponentsInChildren<UITweener>();
			UITweener t;
			for (int i=0; i<tw.Length; i++)
			{
				t = tw[i];
				t.Play();
				t.ResetToBeginning();
			}

		}
		else
		{
			sprite.gameObject.SetActive(false);
		}
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		// While this screen is shown, announcements are filtered for the world tour place. Exit
		// switches the filter back to the main lobby.
		GameData.Instance.SetAnnounceFilter(global::Announce.Types.EnumPlace.PLACE_LOBBY_WORLDTOUR);
		yield return null;
	}

	public override void Exit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameData.Instance.SetAnnounceFilter(global::Announce.Types.EnumPlace.PLACE_LOBBY_MAIN);
	}

	void OnUserdataChange()
	{
	}

	void Update()
	{
	}

	/// <summary>
	/// Called on every Enter, so the textures reload and a new timer coroutine starts for each open
	/// race.
	/// </summary>
	public void SetData()
	{
		worldRaceBackIconTexure.mainTexture = ResourceManager.Instance.Load(string.Format("Image/VSRace/race_btn_worldtour"), null) as Texture;
		weeklyRaceBackIconTexure.mainTexture = ResourceManager.Instance.Load(string.Format("Image/VSRace/race_btn_weeklyrace"), null) as Texture;

		SetInfo(worldRaceObject, worldRaceTimerObject, VSRaceType.WorldRace);
		SetInfo(weeklyRaceObject, weeklyRaceTimerObject, VSRaceType.WeeklyRace);
	}

	/// <summary>
	/// Starts the countdown for the race type's end date when its flag bit is set, and hides the
	/// timer otherwise.
	/// </summary>
	void SetInfo(GameObject raceObj, GameObject timerObj, VSRaceType raceType) {
		Transform obj	= raceObj.transform;
		if (VSRaceType.WorldRace == raceType)
		{
			if ((GameData.Instance.user.UserInfo.SystemOpenFlag & 2L) != 0L)
			{
				StartCoroutine(IUpdateTimer(timerObj, GameData.Instance.user.WorldTour.EndDate));
			}
			else
			{
				timerObj.SetActive(false);
			}
		}
		else
		{
			if ((GameData.Instance.user.UserInfo.SystemOpenFlag & 1L) != 0L)
			{
				StartCoroutine(IUpdateTimer(timerObj, GameData.Instance.user.WraceSet.EndDate));
			}
			else
			{
				timerObj.SetActive(false);
			}
		}
	}

	public void OnClickBack()
	{
		UXAudio.OnBack();

		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MAIN, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	public void OnClickWorldRace()
	{
		if (GameData.Instance.tutorialStep == EnumCompletion.BIT_4194304)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}

		// The world tour does not change scene here. It sends an INIT request and shows a network
		// loading dialog, whose callback runs GameData's network-timeout handling.
		Session.Instance._.Send(MsgOpenWorldTourReq.CreateBuilder().SetCmd((int)MsgOpenWorldTourReq.Types.Cmd.INIT).Build());

		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}

	public void OnClickWeeklyRace()
	{
		if (GameData.Instance.tutorialStep == EnumCompletion.BIT_8388608)
		{
			TextTutorialManager.GetInstance().ReleaseTutorial();
		}

		UXAudio.OnGo();

		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.WEEKLY_RACE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// Same flag checks as SetInfo, but this also enables or disables the button itself through
	/// CommonFunction.
	/// </summary>
	void SetButtonState()
	{
		if ((GameData.Instance.user.UserInfo.SystemOpenFlag & 2L) != 0L)
		{
			CommonFunction.SetButtonEnabled(worldRaceObject, true);
			StartCoroutine(IUpdateTimer(worldRaceTimerObject, GameData.Instance.user.WorldTour.EndDate));
		}
		else
		{
			CommonFunction.SetButtonEnabled(worldRaceObject, false);
			worldRaceTimerObject.SetActive(false);
		}

		if ((GameData.Instance.user.UserInfo.SystemOpenFlag & 1L) != 0L)
		{
			CommonFunction.SetButtonEnabled(weeklyRaceObject, true);
			StartCoroutine(IUpdateTimer(weeklyRaceTimerObject, GameData.Instance.user.WraceSet.EndDate));
		}
		else {
			CommonFunction.SetButtonEnabled(weeklyRaceObject, false);
			weeklyRaceTimerObject.SetActive(false);
		}
	}

	/// <summary>
	/// Counts down once per second to endTime, which is compared with Session's server time in
	/// seconds, and hides the timer when time runs out. The three child objects must exist by these
	/// exact names.
	/// </summary>
	IEnumerator IUpdateTimer(GameObject timerObject, double endTime)
	{
		UISprite timerBGSprint = timerObject.transform.FindChild("TimerBGSprite").GetComponent<UISprite>();
		UISprite timerIconSprite = timerObject.transform.FindChild("TimerIconSprite").GetComponent<UISprite>();
		UILabel timerLabel = timerObject.transform.FindChild("TimerLabel").GetComponent<UILabel>();

		timerObject.SetActive(true);

		while (true)
		{
			double remainSec = endTime - Session.Instance.GetServerTime();

			if (remainSec < 0)
			{
				break;
			}

			// Example: 200000 s remaining gives dd=2 with 27200 s left, so hh=7, mm=33 and ss=20.
			int dd = (int)(remainSec / 86400);
			int hh = (int)((remainSec - dd * 86400) / 3600);
			int mm = (int)((remainSec - dd * 86400 - hh * 3600) / 60);
			int ss = (int)(remainSec - dd * 86400 - hh * 3600 - mm * 60);

			// Under two days the whole timer turns red. The yellow tag on the day count is dropped
			// at the same time, so 1 day still shows days, but not in yellow.
			bool bWarning = dd < 2;
			SetTimerColor(timerObject, bWarning ? warningTimerColor : Color.white);
			if (0 < dd)
			{
				timerLabel.text = string.Format((!bWarning ? "[FFF339]" : string.Empty) + "{0:s}D[FFFFFF] {1:s}h:{2:s}m{3:s}s", dd.ToString("0"), hh.ToString("00"), mm.ToString("00"), ss.ToString("00"));
			}
			else
			{
				// With less than a day left, only hours, minutes and seconds are shown, such as
				// 07h:33m20s.
				timerLabel.text = string.Format("[FFFFFF] {0:s}h:{1:s}m{2:s}s", hh.ToString("00"), mm.ToString("00"), ss.ToString("00"));
			}

			yield return new WaitForSeconds(1.0f);
		}
		timerObject.SetActive(false);
	}

	/// <summary>
	/// Tints every UIWidget under the timer, including the background, icon and label.
	/// </summary>
	void SetTimerColor(GameObject timerObject, Color color)
	{
		UIWidget[] objs = timerObject.GetComponentsInChildren<UIWidget>();

		foreach (UIWidget obj in objs)
		{
			obj.color = color;
		}
	}

}
