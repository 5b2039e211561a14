/*
 * Shows a row of icons for the user's events whose end time has not yet passed, and lets the
 * player tap an icon to open an info window with that event's title, value and remaining time.
 * Open restarts a coroutine that filters the user's event data into eventDataInfoList and hides
 * every icon slot. It then copies tween settings from the first slot with a small per-slot
 * duration step, and turns on and animates one slot per live event. Click handlers map icon n to
 * list index n-1, so slot positions and eventDataInfoList indices must line up. prevIndex lets a
 * second tap on the same icon close the window.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventBuffIconArrayRoot : MonoBehaviour {
	const string buffIconSpriteNamePrefix = "bufficon_";
	[SerializeField]
	List<GameObject> eventBuffIconObjectArray;

	[SerializeField]
	GameObject eventBuffIconInfoWindow;
	[SerializeField]
	UILabel eventBuffTitleLabel;
	[SerializeField]
	UILabel eventBuffDescLabel;

	/// <summary>
	/// Filled by ShowEventBuffIcons in the order the user data returns events; entry i is shown by
	/// icon slot i.
	/// </summary>
	List<EventDataInfo> eventDataInfoList = new List<EventDataInfo> ();

	/// <summary>
	/// -1 means no icon has been tapped yet.
	/// </summary>
	int prevIndex = -1;

	void Awake () {
		
	}

	void Start()
	{
	}

	public void Open()
	{
		// Stopping first keeps two ShowEventBuffIcons runs from interleaving when Open is called
		// again mid-animation.
		StopAllCoroutines ();
		StartCoroutine (ShowEventBuffIcons ());
	}

	IEnumerator ShowEventBuffIcons()
	{
		MsgUserData user = GameData.Instance.user;
		if (user.HasEventdata) {
			eventBuffIconInfoWindow.SetActive(false);

			eventDataInfoList.Clear();
			for(int i=0; i < user.Eventdata.EventDataCount; i++)
			{
				EventDataInfo info = user.Eventdata.GetEventData(i);
				// Events with exactly zero seconds left are still kept, since the check below is 0
				// <= rewardLeftSec.
				float rewardLeftSec = (float)(info.EventTime - Session.Instance.GetServerTime());
				if (0.0f <= rewardLeftSec) {
					eventDataInfoList.Add(info);
				}
			}

			TweenPosition firstTweenPosion = eventBuffIconObjectArray[0].GetComponent<TweenPosition>();
			TweenAlpha firstTweenAlpha = eventBuffIconObjectArray[0].GetComponent<TweenAlpha>();
			TweenScale firstTweenScale = eventBuffIconObjectArray[0].GetComponent<TweenScale>();
			for(int i=0; i < eventBuffIconObjectArray.Count; i++)
			{
				GameObject buff = eventBuffIconObjectArray[i];
				buff.SetActive(false);

				TweenPosition tp = buff.GetComponent<TweenPosition>();
				// Durations step by 0.01s per slot, so slot 3 gets the first slot's duration plus
				// 0.03s and the icons finish slightly staggered.
				tp.duration = firstTweenPosion.duration+(i*0.01f);
				tp.delay = firstTweenPosion.delay;
				tp.animationCurve = firstTweenPosion.animationCurve;

				TweenAlpha ta = buff.GetComponent<TweenAlpha>();
				ta.duration = firstTweenAlpha.duration+(i*0.01f);
				ta.delay = firstTweenAlpha.delay;
				ta.animationCurve = firstTweenAlpha.animationCurve;

				buff.collider.enabled = false;
			}

			// Slot i shows eventDataInfoList[i], so the number of live events must not exceed the
			// number of icon slots.
			for(int i=0; i < eventDataInfoList.Count; i++)
			{
				GameObject buff = eventBuffIconObjectArray[i];
				buff.SetActive(true);

				EventDataInfo info = eventDataInfoList[i];
				// EventType is offset by 2 to pick the sprite; for example, EventType 5 gives
				// buffIndex 3 and the sprite name bufficon_03.
				int buffIndex = info.EventType-2;
				GameObject buffIconObject = eventBuffIconObjectArray[i];

				UISprite backgrondSprite = buffIconObject.transform.FindChild("Background").GetComponent<UISprite>();
				backgrondSprite.spriteName = string.Format ("{0}{1}", buffIconSpriteNamePrefix, buffIndex.ToString ("00"));
				backgrondSprite.MakePixelPerfect ();

				// Play followed by ResetToBeginning restarts the tween from its start values each
				// time Open runs.
				buffIconObject.GetComponent<TweenPosition>().Play();
				buffIconObject.GetComponent<TweenPosition>().ResetToBeginning();
				
				buffIconObject.GetComponent<TweenAlpha>().Play();
				buffIconObject.GetComponent<TweenAlpha>().ResetToBeginning();

				buffIconObject.collider.enabled = true;
			}

			yield return new WaitForSeconds(0.3f);

			for(int i=0; i < eventDataInfoList.Count; i++)
			{
				GameObject buffIconObject = eventBuffIconObjectArray[i];
				buffIconObject.collider.enabled = true;
			}
		}else{
			eventBuffIconInfoWindow.SetActive(false);
		}
	}

	void HideEventBuffInfoWindow()
	{
		eventBuffIconInfoWindow.SetActive (false);
	}


	void OnClickEventBuffIcon01()
	{
		ShowEventBuffInfoWindow(0);
	}
	void OnClickEventBuffIcon02()
	{
		ShowEventBuffInfoWindow(1);
	}
	void OnClickEventBuffIcon03()
	{
		ShowEventBuffInfoWindow(2);
	}
	void OnClickEventBuffIcon04()
	{
		ShowEventBuffInfoWindow(3);
	}
	void OnClickEventBuffIcon05()
	{
		ShowEventBuffInfoWindow(4);
	}
	void OnClickEventBuffIcon06()
	{
		ShowEventBuffInfoWindow(5);
	}
	void OnClickEventBuffIcon07()
	{
		ShowEventBuffInfoWindow(6);
	}
	void OnClickEventBuffIcon08()
	{
		ShowEventBuffInfoWindow(7);
	}
	void OnClickEventBuffIcon09()
	{
		ShowEventBuffInfoWindow(8);
	}
	void OnClickEventBuffIcon10()
	{
		ShowEventBuffInfoWindow(9);
	}

	void ShowEventBuffInfoWindow(int index)
	{
		// Tapping the icon whose window is already open closes the window instead of refreshing
		// it.
		if (eventBuffIconInfoWindow.activeSelf && prevIndex != -1 && index == prevIndex)
		{
			CloseEventBuffInfoWindow ();
			prevIndex = index;
			
			return;
		}

		prevIndex = index;

		EventDataInfo info = eventDataInfoList[index];
		int buffIndex = info.EventType-2;

		eventBuffTitleLabel.text = GameData.Instance.GetGameText ("buff_infowindow_title_" + buffIndex.ToString("00"), null);

		float rewardLeftSec = (float)(info.EventTime - Session.Instance.GetServerTime());
		// Clamped to zero so an event that expired after Open shows 00:00 rather than a negative
		// time.
		rewardLeftSec = Mathf.Max(rewardLeftSec, 0.0f);

		// Seconds are rounded up, then split into hours and minutes; for example, 3725.2s becomes
		// 3726, giving 01:02.
		string v = string.Format("{0}:{1}", (Mathf.CeilToInt(rewardLeftSec)/3600).ToString("00"), ((Mathf.CeilToInt(rewardLeftSec)%3600)/60).ToString("00"));
		// The localized text is used as a format string, with the event's value as {0} and the
		// time string as {1}.
		eventBuffDescLabel.text = string.Format(GameData.Instance.GetGameText ("buff_info_" + buffIndex.ToString("00"), null), info.EventVar.ToString(), v);
		eventBuffIconInfoWindow.SetActive (true);
		// Places the window at a fixed offset from the tapped icon.
		eventBuffIconInfoWindow.transform.localPosition = eventBuffIconObjectArray [index].transform.localPosition + new Vector3 (235.0f, 36.0f, 0.0f);

		TweenAlpha ta = eventBuffIconInfoWindow.GetComponent<TweenAlpha> ();
		ta.Play ();
		ta.ResetToBeginning ();
	}

	public void CloseEventBuffInfoWindow()
	{
		eventBuffIconInfoWindow.SetActive(false);
	}

}
