/*
 * Runs a sixteen-heroine knockout bracket in which the player taps one of two girls to advance her
 * until a single winner remains. heroineIDList works as a queue: its first two entries are the
 * pair on screen, and each pick moves the winner to the back. IStartWorldcup resets the bracket,
 * waits on the help page the first time, shows the round banner and brings in the first pair.
 * OnSelectLeft and OnSelectRight then run ISelect for each match, or ISetWinHeroine for the final.
 * The InOutHeroine flag blocks input while sprites animate, and SetTapToStart with
 * OnClickTabToStart tear the whole screen down and hand control to a caller-supplied callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HeroineWorldcup : MonoBehaviour
{
	/// <summary>
	/// Values double as array indices for the two on-screen slots, so Left selects element 0 and
	/// Right element 1 of every per-slot array.
	/// </summary>
	private enum LeftRight
	{
		Left = 0,
		Right = 1,
		Max
	}
	
	/// <summary>
	/// In fades a slot from transparent to opaque and slides it into place; Out does the reverse.
	/// </summary>
	private enum InOut
	{
		In = 0,
		Out = 1,
		Max
	}
	
	/// <summary>
	/// Sizes girlIDList, and the loops in IStartWorldcup also index girlIconList up to it, so that
	/// array needs at least this many entries.
	/// </summary>
	private const int MaxHeroines = 16;

	public GameObject[] girlIconList;	
	public GameObject[] heroineObjList;
	public GameObject[] heroineDescObjList;
	public UISprite[] heroineSpriteList;
	public UILabel[] heroineNameList;
	public UILabel[] heroineDescList;
	public GameObject[] heroineSelectButtonList;
	public UILabel titleLabel;
	public GameObject retryButton;
	public GameObject tapToStartButton;
	public UILabel completedInstallLabel;
	public UISprite vsSprite;
	
	public GameObject winnerObj;
	public GameObject winnerDescObj;
	public UISprite winnnerGirlSprite;
	public UILabel winnerNameLabel;
	public UILabel winnerDescLabel;
	public UILabel winnerDesc2Label;
	public UILabel roundLabel;
	public UISprite winnnerMsgSprite;
	
	public UISprite playingVoiceSprite;
	
	public GameObject helpPageObj;
	
	public GameObject survivorObject;
	public GameObject leftSurvObject;
	public GameObject rightSurvObject;
	public GameObject titleObject;

	public GameObject[] balloonObject;

	public GameObject heartObject;

	/// <summary>
	/// Bracket entrants in seeding order. Entry i matches girlIconList[i] in IShowSurvivor. Each ID
	/// is also the atlas sprite name and the suffix of its text and voice keys.
	/// </summary>
	readonly int[] girlIDList = new int[MaxHeroines] {
		20101, 20105, 20106, 20107, 
		20202, 20204, 20207, 20208, 
		20302, 20402, 20403, 20404, 
		20405, 20503, 20504, 20505,
	};

	
	private GameObject girlAtlasObject;
	private UIAtlas girlAtlas;
	
	private GameObject girlGrayScaleObject;
	private UIAtlas girlGrayScaleAtlas;
	
	private AudioSource voiceAudioSource;
	[System.NonSerialized]
	public AudioSource bgmAudioSource;	
	
	/// <summary>
	/// Per-slot tween endpoints, filled in Start from the sprites' placed positions: origin is off
	/// to the side, target is the resting spot, and loser is below it.
	/// </summary>
	private Vector3[] originPos = new Vector3[2];
	private Vector3[] targetPos = new Vector3[2];
	private Vector3[] loserPos = new Vector3[2];
	/// <summary>
	/// Bracket queue. Entries 0 and 1 are the current match. After each pick SetWin appends the
	/// winner, plus -1 for the loser, and strips the -1 markers once a round is over.
	/// </summary>
	private List<int> heroineIDList = new List<int>();
	
	private Vector3 girlNormalScale = Vector3.one * 1.3f;
	private Vector3 girlWinnerScale = Vector3.one * 1.4f;
	private Vector3 girlLoserScale = Vector3.one * 1.2f;

	public float inDuration = 0.5f;
	public float outDuration = 0.3f;
	
	/// <summary>
	/// True while sprites are moving in or out. Selection and tap-voice handlers ignore input while
	/// it is set.
	/// </summary>
	private bool inOutHeroine = true;
	
	/// <summary>
	/// Cleared after the first run, so a retry skips the help page.
	/// </summary>
	bool bFirstViewHelpPage = true;
	
	SSCheckUpdate checkUpScene = null;
	
	/// <summary>
	/// Set by OnClickGameStart. IStartWorldcup waits on it while the help page is up.
	/// </summary>
	bool bStartGame = false;
	
	/// <summary>
	/// Set by SetWin when a round finishes, telling ISelect to show the survivor banner;
	/// IShowSurvivor clears it.
	/// </summary>
	bool bShowSurvObject = false;
	
	/// <summary>
	/// Set by SetTapToStart; it hides the retry button and keeps the gauge panel hidden.
	/// </summary>
	bool bEndGame = false;
	
	/// <summary>
	/// Held until OnClickTabToStart invokes it once and then clears it.
	/// </summary>
	System.Action startCallback = null;
	
	/// <summary>
	/// Returns -1 when the queue is empty, and the voice methods treat -1 as "nothing to play".
	/// </summary>
	private int GetLeftHeroineID()
	{
		if (0 < heroineIDList.Count)
		{
			return heroineIDList[0];
		}
		return -1;
	}
	
	/// <summary>
	/// Returns -1 unless at least two entries remain, as happens after the final collapses the
	/// queue to one.
	/// </summary>
	private int GetRightHeroineID()
	{
		if (1 < heroineIDList.Count)
		{
			return heroineIDList[1];
		}
		return -1;
	}
	
	/// <summary>
	/// Does nothing when the balloon is null or has no UILabel.
	/// </summary>
	private void SetTextBalloon(GameObject balloon, string text)
	{
		if (balloon != null)
		{
			var t = balloon.GetComponent<UILabel>();
			if (t != null)
			{
				t.text = text;
			}
		}
	}

	/// <summary>
	/// Adds two AudioSources to this GameObject: a one-shot voice channel and a looping BGM
	/// channel. It also instantiates colour and grayscale copies of the girl atlas, which
	/// SetGrayscale and the icon code swap between.
	/// </summary>
	void Awake()
	{
		voiceAudioSource = gameObject.AddComponent<AudioSource>();
		voiceAudioSource.playOnAwake = false;
		voiceAudioSource.loop = false;

		bgmAudioSource = gameObject.AddComponent<AudioSource>();
		bgmAudioSource.playOnAwake = false;
		bgmAudioSource.loop = true;
		// The product of the two volume settings is clamped into the 0 to 1 range that
		// AudioSource.volume accepts.
		bgmAudioSource.volume = Mathf.Clamp(VolumeManager.volMusic*VolumeManager.maxVolMusic, 0.0f, 1.0f);

		var clip = Resources.Load("Sound/LoadingBGM/BGM_Main03") as AudioClip;
		bgmAudioSource.clip = clip;
		
		girlAtlasObject = GameObjectBrivavel.Instantiate(Resources.Load("Loading/UILoadingGirlsAtlas", typeof(GameObject))) as GameObject;
		girlGrayScaleObject = GameObjectBrivavel.Instantiate(Resources.Load("Loading/UILoadingGirlsAtlas-GrayScale", typeof(GameObject))) as GameObject;
		girlAtlas = (UIAtlas)girlAtlasObject.GetComponent<UIAtlas>();
		girlGrayScaleAtlas = (UIAtlas)girlGrayScaleObject.GetComponent<UIAtlas>();
	}
	
	/// <summary>
	/// Hides both slots and all end-of-game widgets. It also derives the tween endpoints from where
	/// each sprite sits in the scene.
	/// </summary>
	void Start()
	{
		for (int i = 0; i < 2; ++i)
		{
			heroineObjList[i].GetComponent<UIWidget>().alpha = 0f;
			targetPos[i] = heroineSpriteList[i].transform.localPosition;
			// For example, a left sprite placed at (-200, 0) gets origin (-600, 0) and loser
			// position (-200, -600).
			originPos[i] = targetPos[i] + Vector3.right * (i == 0 ? -400.0f : 400.0f);
			loserPos[i] = targetPos[i] + Vector3.down * 600.0f;
			heroineSelectButtonList[i].SetActive(false);
		}
		
		retryButton.gameObject.SetActive(false);
		tapToStartButton.gameObject.SetActive(false);
		completedInstallLabel.enabled = false;
		vsSprite.enabled = false;

		winnnerMsgSprite.enabled = false;
		winnerObj.SetActive(false);
		
		playingVoiceSprite.enabled = false;
	}
	
	private void EnableSelectButtons(bool bEnable)
	{
		for (int i = 0; i < 2; ++i)
		{	
			heroineSelectButtonList[i].SetActive(bEnable);
		}
	}
	
	/// <summary>
	/// Wraps inOutHeroine; true means a transition is in progress and taps are ignored.
	/// </summary>
	private bool InOutHeroine
	{
		get { return inOutHeroine; }
		set { inOutHeroine = value; }
	}
	
	/// <summary>
	/// Restarts the bracket. The coroutines are started and stopped by name because
	/// StopCoroutine(string) only stops coroutines started through the string overload.
	/// </summary>
	public void StartWorldcup()
	{
		StopCoroutine("ISetWinHeroine");
		StopCoroutine("IStartWorldcup");
		StartCoroutine("IStartWorldcup");
	}
	
	private bool IsPlayingVoice()
	{
		return voiceAudioSource.isPlaying;
	}
	
	/// <summary>
	/// Switching the atlas, rather than tinting, is how the loser of a match is greyed out.
	/// </summary>
	private void SetGrayscale(LeftRight leftRight, bool bGrayscale)
	{
		heroineSpriteList[(int)leftRight].atlas = bGrayscale ? girlGrayScaleAtlas : girlAtlas;
	}
	
	/// <summary>
	/// Resets all bracket state and widgets, then waits for the help page on the first run. After
	/// that it shows the round banner and brings in the left and right girls one after the other,
	/// each with her entry voice.
	/// </summary>
	private IEnumerator IStartWorldcup()
	{
		yield return null;
		
		GameData.Instance.TraceMATEvent("TRACE_START_WORLDCUP");
		
		for (int i = 0; i < 2; ++i)
		{
			heroineObjList[i].GetComponent<UIWidget>().alpha = 0f;
			heroineDescObjList[i].SetActive(true);
		}
		
		// The IDs are copied in girlIDList order, so the pairings are the same on every run.
		int[] shuffleIntList = new int[MaxHeroines];
		for (int i = 0; i < MaxHeroines; ++i)
		{
			girlIconList[i].GetComponent<UISprite>().atlas = girlAtlas;
			girlIconList[i].transform.localScale = Vector3.one;				
			shuffleIntList[i] = girlIDList[i];
		}
		
		heroineIDList.Clear();
		heroineIDList.AddRange(shuffleIntList);
		
		retryButton.gameObject.SetActive(false);
		tapToStartButton.gameObject.SetActive(false);
		completedInstallLabel.enabled = false;

		titleLabel.text = GameData.Instance.GetPreGameText("loading_touch_girl");
		
		vsSprite.enabled = false;

		winnnerMsgSprite.enabled = false;
		winnerObj.SetActive(false);
		
		playingVoiceSprite.enabled = false;
		
		// Stopping first makes a retry restart the BGM from the beginning instead of leaving it
		// mid-track.
		bgmAudioSource.Stop();
		bgmAudioSource.Play();
		CheckPlayingVoice();
		
		InOutHeroine = true;

		heroineSpriteList[0].spriteName = GetLeftHeroineID().ToString();
		heroineSpriteList[0].transform.localScale = girlNormalScale;
		heroineSpriteList[1].spriteName = GetRightHeroineID().ToString();
		heroineSpriteList[1].transform.localScale = girlNormalScale;
		SetGrayscale(LeftRight.Left, false);		
		SetGrayscale(LeftRight.Right, false);
		
		// The first run waits here until OnClickGameStart sets bStartGame, with the title hidden
		// and the gauge panel turned off.
		if (bFirstViewHelpPage)
		{
			checkUpScene = EntrySceneUIManager.GetInstance().GetSubScene((int)ENTRY_SUB_SCENES.CHECK_UPDATE) as SSCheckUpdate;
			helpPageObj.SetActive(true);
			if (checkUpScene != null)
			{
				checkUpScene.ShowGaugePanel(false);
			}
			
			titleObject.SetActive(false);
            while (bStartGame == false)
            {
                yield return null;
            }
			bFirstViewHelpPage = false;
		}
		
		helpPageObj.SetActive(false);
		
		yield return StartCoroutine(IShowSurvivor());
			
		yield return new WaitForSeconds(0.5f);
		
		FillInfo(LeftRight.Left, GetLeftHeroineID());
		// Yielding the Coroutine returned by Challenge waits for the whole slide-in before the
		// voice starts.
		yield return Challenge(LeftRight.Left, InOut.In, inDuration, false);

		VoiceLeft();
        // Waits for the left entry voice to finish, but any touch or held left mouse button cuts
        // the wait short.
        while (IsPlayingVoice())
        {
            if (0 < Input.touchCount || Input.GetMouseButton(0))
            {
                break;
            }
            yield return null;
        }
		
		vsSprite.enabled = true;
		
		FillInfo(LeftRight.Right, GetRightHeroineID());
		yield return Challenge(LeftRight.Right, InOut.In, inDuration, false);
		
		VoiceRight();
		
		// Input is only accepted once both girls are in place.
		InOutHeroine = false;
	}
	
	/// <summary>
	/// Starts IChallenge and returns its Coroutine, so callers can either yield on it or run two at
	/// once.
	/// </summary>
	private Coroutine Challenge(LeftRight leftRight, InOut inOut, float duration, bool bWinnner = false)
	{
		return StartCoroutine(IChallenge(leftRight, inOut, duration, bWinnner));
	}

	/// <summary>
	/// Slides and fades one slot in or out over the given duration, with Enter/ExitSmoothLoading
	/// paired around it. The slot's collider stays off until the tweens should be done, so it
	/// cannot be tapped mid-motion.
	/// </summary>
	private IEnumerator IChallenge(LeftRight leftRight, InOut inOut, float duration, bool bWinnner = false)
	{
		PatchManager.EnterSmoothLoading();
		yield return new WaitForSeconds(0.1f);
		
		UITweener.Method easeMode = (int)inOut == (int)InOut.In ? UITweener.Method.EaseOut : UITweener.Method.EaseIn;
		int index = (int)leftRight;
		float startAlpha = (int)inOut == (int)InOut.In ? 0f : 1f;
		float endAlpha = (int)inOut == (int)InOut.In ? 1f : 0f;
		Vector3 startPos = (int)inOut == (int)InOut.In ? originPos[index] : targetPos[index];
		Vector3 endPos = (int)inOut == (int)InOut.In ? targetPos[index] : originPos[index];
		
		// A losing girl drops 600 units down instead of sliding back out to the side.
		if (inOut == InOut.Out && !bWinnner)
		{
			endPos = loserPos[index];
		}
		
		GirlColliderSwitch(index,false);
		GameObject obj = heroineObjList[index];
		obj.GetComponent<UIWidget>().alpha = startAlpha;
		TweenAlpha.Begin(obj, duration, endAlpha).method = easeMode;
		obj = heroineSpriteList[index].gameObject;
        obj.transform.localPosition = startPos;
        TweenPosition.Begin(obj, duration, endPos).method = easeMode;	
        // The extra 0.1 seconds gives the tweens time to settle before the collider is switched
        // back on.
        yield return new WaitForSeconds(duration + 0.1f);
		GirlColliderSwitch(index,true);
		PatchManager.ExitSmoothLoading();
	}

	/// <summary>
	/// Text keys are built from the heroine ID, for example "name_" + ID and ID + "_enterText", and
	/// the balloon of that slot is shown again.
	/// </summary>
	private void FillInfo(LeftRight leftRight, int heroineIndex)
	{
		int index = (int)leftRight;
		
		heroineNameList[index].text = GameData.Instance.GetPreContentText("name_" + heroineIndex);
		
		heroineDescList[index].text = GameData.Instance.GetPreGameText("heroine_worldcup_height") + ": " + GameData.Instance.GetPreContentText("height_" + heroineIndex) + "  " 
			+ GameData.Instance.GetPreGameText("heroine_worldcup_weight") + ": " + GameData.Instance.GetPreContentText("weight_" + heroineIndex) + "\n"
			+ GameData.Instance.GetPreGameText("heroine_worldcup_bodysize") + ": " + GameData.Instance.GetPreContentText("bodyShapes_" + heroineIndex) + "\n"
			+ GameData.Instance.GetPreGameText("heroine_worldcup_job") + ": " + GameData.Instance.GetPreContentText("occupation_" + heroineIndex);

		balloonObject[index].SetActive(true);
		UILabel ballton_label =	balloonObject[index].GetComponentInChildren<UILabel>();
		ballton_label.text = GameData.Instance.GetPreContentText (heroineIndex + "_enterText");
		
	}
	
	/// <summary>
	/// Moves the current pair to the back of the queue as (winner, -1). With [a,b,c,d] and Left
	/// chosen, the result is [c,d,a,-1].
	/// </summary>
	private void SetWin(LeftRight leftRight)
	{
		int leftID = (leftRight == LeftRight.Left) ? heroineIDList[0] : -1;
		int rightID = (leftRight == LeftRight.Right) ? heroineIDList[1] : -1;
		heroineIDList.RemoveAt(0);
		heroineIDList.RemoveAt(0);
		heroineIDList.Add(leftID);
		heroineIDList.Add(rightID);
		// A -1 reaches the front only once every pair of the round has been played. For example,
		// [a,-1,c,-1] becomes [a,c] and the survivor banner is flagged.
		if (heroineIDList[0] == -1 || heroineIDList[1] == -1)
		{
			bShowSurvObject = true;
			heroineIDList.RemoveAll(T => T == -1);
		}
	}
	
	/// <summary>
	/// Plays the tap voice first. With exactly two entries left this is the final; with more it is
	/// an ordinary match.
	/// </summary>
	public void OnSelectLeft()
	{
		OnVoiceLeft();

		if (!InOutHeroine)
		{
			if (heroineIDList.Count < 2)
			{
				return;
			}
			
			// The count is already known to be at least 2 here, so this branch runs only for
			// exactly two entries, the final pair.
			if (heroineIDList.Count <= 2)
			{
				SetWinHeroine(LeftRight.Left);
			}
			else
			{
				StartCoroutine(ISelect(LeftRight.Left));
			}
		}		
	}
	
	/// <summary>
	/// Mirror of OnSelectLeft for the right slot.
	/// </summary>
	public void OnSelectRight()
	{
		OnVoiceRight();

		if (!InOutHeroine)
		{
			if (heroineIDList.Count < 2)
			{
				return;
			}
			
			if (heroineIDList.Count <= 2)
			{
				SetWinHeroine(LeftRight.Right);
			}
			else
			{
				StartCoroutine(ISelect(LeftRight.Right));
			}
		}		
	}
	
	/// <summary>
	/// Shows the round banner with survivor icons: eliminated girls pulse once and turn grey. It
	/// then slides the banner out and restores the match view. Callers yield on it, so the next
	/// pair waits until it finishes.
	/// </summary>
	private IEnumerator IShowSurvivor()
	{
		PatchManager.EnterSmoothLoading();
		yield return new WaitForSeconds(1.0f);

		// The label is chosen by how many entries remain: 16 gives the 16 label, 8 gives 8, 3 or 4
		// gives 4, 2 gives the final, and 1 or fewer hides it.
		if (8 < heroineIDList.Count)
		{
			roundLabel.text = GameData.Instance.GetPreGameText("heroine_worldcup_16");
		}
		else if (4 < heroineIDList.Count)
		{
			roundLabel.text = GameData.Instance.GetPreGameText("heroine_worldcup_8");
		}
		else if (2 < heroineIDList.Count)
		{
			roundLabel.text = GameData.Instance.GetPreGameText("heroine_worldcup_4");
		}
		else if (1 < heroineIDList.Count)
		{
			roundLabel.text = GameData.Instance.GetPreGameText("heroine_worldcup_2");
		}
		else
		{
			roundLabel.enabled = false;
		}
		
		survivorObject.SetActive(true);
		leftSurvObject.SetActive(true);
		rightSurvObject.SetActive(true);
		
		vsSprite.enabled = false;
		bShowSurvObject = false;
		titleObject.SetActive(false);

		checkUpScene.ShowGaugePanel(false);
		
		TweenPosition leftTw = leftSurvObject.GetComponent<TweenPosition>();
		leftTw.method = UITweener.Method.EaseIn;
		leftTw.PlayCustom(true);
		TweenPosition rightTw = rightSurvObject.GetComponent<TweenPosition>();
		rightTw.method = UITweener.Method.EaseIn;
		rightTw.PlayCustom(true);
		// The loop ends as soon as either side's tween finishes, not when both do.
		while (leftTw.enabled && rightTw.enabled)
		{
			yield return null;
		}	
		
		// An icon counts as eliminated when its ID no longer appears anywhere in the queue.
		for (int i = 0; i < girlIDList.Length; ++i)
		{
			bool bFound = false;
			foreach (int v in heroineIDList)
			{
				if (v == girlIDList[i])
				{
					bFound = true;
				}
			}
			
			if (!bFound)
			{
				GameObject icon = girlIconList[i];
				TweenScale tw = TweenScale.Begin(icon, 0.2f, new Vector3(1.2f, 1.2f, 1.2f));
				tw.method = UITweener.Method.EaseOut;
				tw.style = UITweener.Style.PingPongOnce;
			}
			girlIconList[i].GetComponent<UISprite>().atlas = bFound ? girlAtlas : girlGrayScaleAtlas;
		}
		
		yield return new WaitForSeconds(2.0f);
		
		rightTw.duration = 0.5f;
		leftTw.duration = 0.5f;
		leftTw.method = UITweener.Method.EaseInOut;
		rightTw.method = UITweener.Method.EaseInOut;
		leftTw.PlayCustom(false);
		rightTw.PlayCustom(false);
		
		while (leftTw.enabled && rightTw.enabled)
		{
			yield return null;
		}
		
		PatchManager.ExitSmoothLoading();
		
		yield return new WaitForSeconds(0.5f);
		
		vsSprite.enabled = true;
		titleObject.SetActive(true);
		survivorObject.SetActive(false);
		
		// Once SetTapToStart has run, the gauge panel stays hidden.
		if (!bEndGame)
		{
			checkUpScene.ShowGaugePanel(true);
		}
	}

	/// <summary>
	/// Plays one non-final match. It enlarges the winner and shrinks and greys the loser, plays the
	/// heart effect, and sends both out. It then advances the queue, shows the round banner if a
	/// round ended, and brings in the next pair.
	/// </summary>
	private IEnumerator ISelect(LeftRight winner)
	{
		InOutHeroine = true;
		
		PatchManager.EnterSmoothLoading();
		
		foreach(var v in balloonObject)
		{
			v.SetActive (false);
		}

		int winnerIndex = (winner == LeftRight.Left) ? 0 : 1;
		int loserIndex = (winner == LeftRight.Left) ? 1 : 0;

		UISprite girlSprite = heroineSpriteList[winnerIndex];
		TweenScale.Begin(girlSprite.gameObject, 0.15f, girlWinnerScale).method = UITweener.Method.EaseOut;		
		girlSprite = heroineSpriteList[loserIndex];
		TweenScale.Begin(girlSprite.gameObject, 0.15f, girlLoserScale).method = UITweener.Method.EaseOut;
		SetGrayscale((LeftRight)loserIndex, true);
		// Both colliders stay off during the heart effect so a second tap cannot start another
		// selection.
		GirlColliderSwitch(false);
		
		yield return new WaitForSeconds(0.3f);
		
		PatchManager.ExitSmoothLoading();

		yield return StartCoroutine(IPlayHeartEffect(winnerIndex));
		
		GirlColliderSwitch(true);

		StopVoice();

		// Neither call is yielded, so both slots animate out at the same time while this routine
		// continues.
		Challenge(LeftRight.Left, InOut.Out, outDuration, winner == LeftRight.Left);
		Challenge(LeftRight.Right, InOut.Out, outDuration, winner == LeftRight.Right);
		
		// The queue advances only after the outgoing sprites have started moving; their sprite
		// names are not replaced until below.
		SetWin(winner);
		
		if (bShowSurvObject)
		{
			yield return StartCoroutine(IShowSurvivor());
		}
		
		yield return new WaitForSeconds(0.5f);

		SetGrayscale(LeftRight.Left, false);
		SetGrayscale(LeftRight.Right, false);
		
		yield return new WaitForSeconds(0.5f);
		
		// After SetWin these are the next pair, or the first pair of the new round.
		int nextHeroineIDLeft = GetLeftHeroineID();
		int nextHeroineIDRight = GetRightHeroineID();
		
		heroineSpriteList[0].spriteName = nextHeroineIDLeft.ToString();
		heroineSpriteList[0].transform.localScale = girlNormalScale;
		heroineSpriteList[1].spriteName = nextHeroineIDRight.ToString();
		heroineSpriteList[1].transform.localScale = girlNormalScale;
		
		FillInfo(LeftRight.Left, nextHeroineIDLeft);
		yield return Challenge(LeftRight.Left, InOut.In, inDuration);	
		VoiceLeft();
        while (IsPlayingVoice())
        {
            if (0 < Input.touchCount || Input.GetMouseButton(0))
            {
                break;
            }
            yield return null;
        }
				
		FillInfo(LeftRight.Right, nextHeroineIDRight);
		yield return Challenge(LeftRight.Right, InOut.In, inDuration);		
		VoiceRight();
		
		InOutHeroine = false;
	}
	
	/// <summary>
	/// Restarts the indicator poller by name, so only one copy ever runs.
	/// </summary>
	private void CheckPlayingVoice()
	{
		StopCoroutine("ICheckPlayingVoice");
		StartCoroutine("ICheckPlayingVoice");
	}
	
	/// <summary>
	/// Keeps the "voice playing" sprite in step with the voice channel, checking every 0.1 seconds
	/// until it is stopped.
	/// </summary>
	private IEnumerator ICheckPlayingVoice()
	{
		while (true)
		{
			playingVoiceSprite.enabled = voiceAudioSource.isPlaying;
			yield return new WaitForSeconds(0.1f);
		}
	}
	
	private void StopVoice()
	{
		voiceAudioSource.Stop();
	}
	
	/// <summary>
	/// Tap reaction voice for the left girl, ignored during transitions.
	/// </summary>
	public void OnVoiceLeft()
	{
		if(!InOutHeroine)
		{
			int heroineIndex = GetLeftHeroineID();
			
			if (heroineIndex == -1)
			{
				return;
			}
			
			StopVoice();
			
			string countryCode = GetVoiceCountryCode();
			// For ID 20101 and code KR this loads
			// "Sound/LoadingVoice/vo20101/KR/vo20101_Emotion_Joyful_1".
			string path = string.Format("Sound/LoadingVoice/vo{0}/{1}/vo{2}_Emotion_Joyful_1", 
				heroineIndex, countryCode ,heroineIndex);
			
			var c = Resources.Load(path) as AudioClip;
			
			// When no clip exists at that path the method returns silently, with the earlier voice
			// already stopped.
			if (c == null)
			{
				return;
			}
			
			voiceAudioSource.clip = c;
			voiceAudioSource.Play();
		}
	}
	
	/// <summary>
	/// Mirror of OnVoiceLeft for the right slot.
	/// </summary>
	public void OnVoiceRight()
	{
		if (!InOutHeroine)
		{
			int heroineIndex = GetRightHeroineID();
			
			if (heroineIndex == -1)
			{
				return;
			}
			
			StopVoice();
			
			string countryCode = GetVoiceCountryCode();
			string path = string.Format("Sound/LoadingVoice/vo{0}/{1}/vo{2}_Emotion_Joyful_1", 
				heroineIndex, countryCode ,heroineIndex);
			
			var c = Resources.Load(path) as AudioClip;
			
			if (c == null)
			{
				return;
			}
			
			voiceAudioSource.clip = c;
			voiceAudioSource.Play();
		}
	}
	
	/// <summary>
	/// Any voice country code other than EN, JP or KR falls back to EN.
	/// </summary>
	string GetVoiceCountryCode()
	{
		string country = Locale.GetVoiceCountryCode().ToString();
		if( (country.Equals("EN") == false) && (country.Equals("JP") == false) && 
			(country.Equals("KR") == false) )	
		{
			country = "EN";
		}
		return country;
	}
	
	/// <summary>
	/// Entry voice for the left girl. Unlike OnVoiceLeft it is not gated by InOutHeroine, because
	/// the coroutines call it while the flag is still set.
	/// </summary>
	public void VoiceLeft()
	{
		int heroineIndex = GetLeftHeroineID();
		
		if (heroineIndex == -1)
		{
			return;
		}
		
		StopVoice();
		
		string countryCode = GetVoiceCountryCode();
		string path = string.Format("Sound/LoadingVoice/vo{0}/{1}/vo{2}_enter", 
			heroineIndex, countryCode ,heroineIndex);
		var c = Resources.Load(path) as AudioClip;
		
		if (c == null)
		{
			return;
		}
		
		voiceAudioSource.clip = c;
		voiceAudioSource.Play();
	}
	
	/// <summary>
	/// Mirror of VoiceLeft for the right slot.
	/// </summary>
	public void VoiceRight()
	{
		int heroineIndex = GetRightHeroineID();
		
		if (heroineIndex == -1)
		{
			return;
		}
		
		StopVoice();
		
		string countryCode = GetVoiceCountryCode();
		string path = string.Format("Sound/LoadingVoice/vo{0}/{1}/vo{2}_enter",heroineIndex, countryCode ,heroineIndex);
		var c = Resources.Load(path) as AudioClip;
		
		if (c == null)
		{
			return;
		}
		
		voiceAudioSource.clip = c;
		voiceAudioSource.Play();
	}
	
	/// <summary>
	/// Records the retry event and restarts the bracket from sixteen.
	/// </summary>
	public void OnClickRetry()
	{
		GameData.Instance.TraceMATEvent("TRACE_RETRY_WORLDCUP");
		StartWorldcup();
	}
	
	/// <summary>
	/// Started by name so that StartWorldcup's StopCoroutine("ISetWinHeroine") can cancel it.
	/// </summary>
	private void SetWinHeroine(LeftRight winner)
	{
		StartCoroutine("ISetWinHeroine", winner);
	}
	
	/// <summary>
	/// Plays the final, then shows the champion panel with her name, stats and description.
	/// </summary>
	private IEnumerator ISetWinHeroine(LeftRight winner)
	{	
		// SetWin runs first so the queue shrinks to the champion alone. For example, [a,b] with
		// Right chosen becomes [-1,b] and then [b], so heroineIDList[0] below is b.
		SetWin(winner);
		PatchManager.EnterSmoothLoading();
		vsSprite.enabled = false;
		
		InOutHeroine = true;
		
		int winnerIndex = (winner == LeftRight.Left) ? 0 : 1;
		int loserIndex = (winner == LeftRight.Left) ? 1 : 0;
		
		UISprite girlSprite = heroineSpriteList[winnerIndex];
		TweenScale.Begin(girlSprite.gameObject, 0.15f, girlWinnerScale).method = UITweener.Method.EaseOut;
		
		girlSprite = heroineSpriteList[loserIndex];
		TweenScale.Begin(girlSprite.gameObject, 0.1f, girlLoserScale).method = UITweener.Method.EaseOut;

		yield return new WaitForSeconds(0.3f);
		
		StopVoice();
		
		Challenge(LeftRight.Left, InOut.Out, 0.5f, winner == LeftRight.Left);
		Challenge(LeftRight.Right, InOut.Out, 0.5f, winner == LeftRight.Right);
		
		yield return new WaitForSeconds(0.7f);
		
		int heroineIndex = heroineIDList[0];
		titleLabel.text = string.Format(GameData.Instance.GetPreGameText("loading_u_select_girl"), GameData.Instance.GetPreContentText("name_" + heroineIndex));
		
		winnnerMsgSprite.enabled = true;		
		winnnerMsgSprite.alpha = 0f;
		TweenAlpha.Begin(winnnerMsgSprite.gameObject, 0.2f, 1f).method = UITweener.Method.EaseOut;
		winnnerMsgSprite.transform.localScale = Vector3.one * 4f;
		TweenScale.Begin(winnnerMsgSprite.gameObject, 0.25f, Vector3.one).method = UITweener.Method.EaseOut;
		
		yield return new WaitForSeconds(1.0f);
		
		GameData.Instance.TraceMATEvent("TRACE_FINISH_WORLDCUP");
		winnerNameLabel.text = GameData.Instance.GetPreContentText("name_" + heroineIndex);
		winnerDescLabel.text = GameData.Instance.GetPreGameText("heroine_worldcup_height") + ": " + GameData.Instance.GetPreContentText("height_" + heroineIndex) + "  " 
			+ GameData.Instance.GetPreGameText("heroine_worldcup_weight") + ": " + GameData.Instance.GetPreContentText("weight_" + heroineIndex) + "\n"
			+ GameData.Instance.GetPreGameText("heroine_worldcup_bodysize") + ": " + GameData.Instance.GetPreContentText("bodyShapes_" + heroineIndex);
		winnerDesc2Label.text = GameData.Instance.GetPreContentText("desc_" + heroineIndex);
		
		winnnerGirlSprite.spriteName = heroineIndex.ToString();
		winnnerGirlSprite.transform.localScale = Vector3.one * 3f;
		TweenScale.Begin(winnnerGirlSprite.gameObject, 0.25f, Vector3.one * 1.3f).method = UITweener.Method.EaseOut;
		
		// After SetTapToStart, the tap-to-start button replaces retry.
		if (!bEndGame)
		{
			retryButton.gameObject.SetActive(true);
		}
		
		winnerObj.SetActive(true);
		winnerObj.GetComponent<UIWidget>().alpha = 0f;
		TweenAlpha.Begin(winnerObj, 0.3f, 1.0f).method = UITweener.Method.EaseOut;
		winnerDescObj.transform.localPosition = Vector3.right * 300.0f;
		TweenPosition.Begin(winnerDescObj, 0.4f, Vector3.zero).method = UITweener.Method.EaseOut;
		
		GameData.Instance.TraceMATEvent(string.Format("Heroine_WorldCup_Winner_{0}", heroineIndex));

		yield return new WaitForSeconds(0.5f);
		PatchManager.ExitSmoothLoading();
	}
	
	/// <summary>
	/// Places the heart over the winner's side, at x -450 or +450 and y 240. It plays every child
	/// sprite's Animation and hides the heart when they are done.
	/// </summary>
	private IEnumerator IPlayHeartEffect(int index)
	{
		heartObject.SetActive(true);
		
		var x = (index == 0) ? 450.0f * -1 : 450.0f;
		
		heartObject.transform.localPosition = new Vector3(x, 240f, 1f);
		
		UISprite[] spriteArray = heartObject.GetComponentsInChildren<UISprite>();
		
		foreach (var v in spriteArray)
		{
			v.GetComponent<Animation>().Play();
		}
		
		// Only the first child's animation is waited on.
		while (spriteArray[0].GetComponent<Animation>().isPlaying)
		{
			yield return null;
		}
		
		heartObject.SetActive(false);
			
	}

	/// <summary>
	/// Stores the callback and shows the tap-to-start controls. If the player is still on the help
	/// page, it continues at once without waiting for a tap.
	/// </summary>
	public void SetTapToStart(System.Action _startCallback)
	{
		startCallback = _startCallback;
		
		retryButton.SetActive(false);
		tapToStartButton.SetActive(true);
		completedInstallLabel.enabled = true;
		
		bEndGame = true;
		
		if (!bStartGame)
		{
			OnClickTabToStart();
		}
		
		PatchManager.EnterSmoothLoading();
	}
	
	/// <summary>
	/// Turns tapping on or off for both girl sprites at once.
	/// </summary>
	void GirlColliderSwitch(bool b)
	{
		foreach(var litem in heroineSpriteList)
		{
			litem.GetComponent<BoxCollider>().enabled =b;
		}
	}
	
	/// <summary>
	/// Single-slot version used by IChallenge.
	/// </summary>
	void GirlColliderSwitch(int index, bool b)
	{
		heroineSpriteList[index].GetComponent<BoxCollider>().enabled= b;	
	}
	
	/// <summary>
	/// Does nothing until SetTapToStart has supplied a callback, so an early tap is ignored.
	/// </summary>
	public void OnClickTabToStart()
	{
		if (startCallback != null)
		{
			// Coroutines are stopped and objects destroyed before the callback runs, and
			// afterwards this GameObject is deactivated.
			DestroyObject();
			startCallback();
			startCallback = null;
			gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Releases the wait loop in IStartWorldcup.
	/// </summary>
	public void OnClickGameStart()
	{
		bStartGame = true;
	}
	
	public void OnClickSkipVoice()
	{
		StopVoice();
	}
	
	/// <summary>
	/// StopAllCoroutines comes first so no running routine touches the objects destroyed below.
	/// </summary>
	private void DestroyObject()
	{
		StopAllCoroutines();
		
		foreach (GameObject v in girlIconList)
		{
			Destroy(v);
		}
		
		foreach (UISprite v in heroineSpriteList)
		{
			// Destroy on a UISprite removes the component, not its GameObject.
			Destroy(v);
		}
		
		foreach (GameObject v in heroineObjList)
		{
			Destroy(v);
		}		
		
		Destroy(voiceAudioSource);
		Destroy(bgmAudioSource);
		Destroy(girlAtlasObject);
		Destroy(girlGrayScaleObject);
	}
	
	/// <summary>
	/// Drops references to the atlases, audio sources and check-update scene when this object is
	/// destroyed.
	/// </summary>
	void OnDestroy()
	{
		girlAtlas = null;
		girlGrayScaleAtlas = null;
		
		checkUpScene = null;
		
		voiceAudioSource = null;
		bgmAudioSource = null;
	}
}
