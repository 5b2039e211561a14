/*
 * Drives one event race zone cell in a list. SetData binds a zone's info and its battle area, then
 * starts coroutines that fill a progress bar, show gift or new badges, and count down to the
 * zone's expiry. The owning SSEventRace supplies the cell list, so opening or closing a help
 * window reaches every sibling cell and only one limit tooltip stays open. The countdown sets a
 * flag that a separate shake coroutine watches, so the timer icon jitters and turns the warning
 * colour during the last day. Tapping an unlocked cell plays a scale tween and, when the tween
 * finishes, records the zone and switches scenes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventRaceCell : MonoBehaviour
{
    [SerializeField]
    private GameObject unlockObject;
    [SerializeField]
    private GameObject lockObject;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private UILabel limitDescLabel;
    [SerializeField]
    private UITexture girlTexture;
    [SerializeField]
    private GameObject timerObject;
    [SerializeField]
    private UISprite timerIconSprite;
    [SerializeField]
    private UILabel timerLabel;
    [SerializeField]
    private UISprite timerBGSprite;

    [SerializeField]
    private UISprite clearIconSprite;
    [SerializeField]
    private UILabel clearCountLabel;
    [SerializeField]
    private UISprite[] clearMarkSpriteList;

    [SerializeField]
    private UISprite progressbarSprite;
    [SerializeField]
    private UILabel progressbarLabel;

    [SerializeField]
    private GameObject limitHelpWindowObject;
    [SerializeField]
    private UIScrollView limitListScrollView;
    [SerializeField]
    private UILabel limitTitleLabel;
    [SerializeField]
    private UILabel limitListLabel;
    [SerializeField]
    private UISprite limitListBackSprite;

    [SerializeField]
    private UISprite glowSprite;
    [SerializeField]
    private UISprite giftSprite;
    [SerializeField]
    private UISprite newSprite;

    /// <summary>
    /// Owner of the cell list. It must be set through SetEventRace before SetData or any click
    /// handler runs, because they all read its cell list.
    /// </summary>
    private SSEventRace eventRace;
    private S_BattleArea s_battleArea;

    private RaceZoneInfo raceZoneInfo;
    private double eventRemainSec;
    private int zoneIndex;

    private int MAX_CLEAR_COUNT = 5;
    /// <summary>
    /// Unity's Color takes 0–1 fractions, so each 0–255 channel is divided by 255.
    /// </summary>
    private Color warningTimerColor = new Color(255/255.0f, 82/255.0f, 64/255.0f, 255/255.0f);
    /// <summary>
    /// IUpdateTimer writes this flag and IShakeTimer reads it. It is true while less than a day
    /// remains.
    /// </summary>
    private bool bShakeTimer;
    /// <summary>
    /// Filled on the first RestoreTimerColor call and reused after that, so it keeps the colours
    /// from before any warning tint.
    /// </summary>
    private Dictionary<UIWidget, Color> timerDefaultColorDict;

    public void SetEventRace(SSEventRace _eventRace)
    {
        eventRace = _eventRace;
    }

    public void SetLock(bool bLock)
    {
        unlockObject.SetActive(!bLock);
        lockObject.SetActive(bLock);
    }

    public void SetGift(bool bOn)
    {
        RunSpriteTweener(giftSprite, bOn);
    }

    public void SetNew(bool bOn)
    {
        RunSpriteTweener(newSprite, bOn);
    }

    /// <summary>
    /// Turning a badge on starts each child tweener and rewinds it, so the animation replays from
    /// its start on every call. Turning it off only hides the sprite.
    /// </summary>
    private void RunSpriteTweener(UISprite sprite, bool bOn)
    {
        if(bOn)
        {
            sprite.gameObject.SetActive(true);

            UITweener[] tweenList = sprite.GetComponentsInChildren<UITweener>();
            foreach(UITweener tweener in tweenList)
            {
                tweener.Play();
                tweener.ResetToBeginning();
            }
        }
        else
        {
            sprite.gameObject.SetActive(false);
        }
    }

    public void SetData(int _listIndex, RaceZoneInfo _raceZoneInfo)
    {
        // Ends the timer, shake and progress coroutines from any earlier binding, because a cell
        // can be rebound to another zone.
        StopAllCoroutines();

        raceZoneInfo = _raceZoneInfo;
        s_battleArea = SSEventRace.GetEventBattleArea(raceZoneInfo.ZoneId);

        // Closes the help window on every sibling cell and clears both badges. The progress
        // coroutine may turn the badges back on.
        OnClickLimitWindowClose();
        SetGift(false);
        SetNew(false);

        // The list index is one-based and zero-padded in the path, so index 0 loads
        // eventrace_back_01 and index 11 loads eventrace_back_12.
        string imageName = string.Format("Image/EventRace/eventrace_back_{0}", (_listIndex+1).ToString("00"));        
        girlTexture.mainTexture = ResourceManager.Instance.Load(imageName) as Texture;
        
        titleLabel.text = GameData.Instance.GetGameText(s_battleArea.Name);
        limitDescLabel.text = GameData.Instance.GetGameText(s_battleArea.LimitDesc);

        bool bInit = true;
        // Share of the clear point reached, capped at 1. For example, 150 points against a
        // 100-point clear gives 1.0, and 40 points gives 0.4.
        float currentPer = Mathf.Min(1.0f, (float)raceZoneInfo.CurrentPoint / (float)GameData.Instance.GetRaceZoneClearPoint(s_battleArea, raceZoneInfo));
        StartCoroutine(IUpdateProgressbar(currentPer, bInit));

        StartCoroutine(IUpdateTimer());
    }

    private IEnumerator IUpdateGlow()
    {
        glowSprite.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.0f);

        TweenAlpha tweener = glowSprite.GetComponent<TweenAlpha>();
        tweener.Play();
        tweener.ResetToBeginning();
    }

    /// <summary>
    /// Shows the gift badge when an unreceived reward exists, meaning state A_RECEIVING or
    /// F_ADDITIONAL_RECEIVING. An expired zone checks its full reward list; a ready zone resets the
    /// flag and checks its to-receive list instead. With no gift, a ready zone with zero points
    /// shows the new badge.
    /// </summary>
    private void UpdateGiftAndNew()
    {
        bool bGift = false;

        if(SSEventRace.IsExpiredEventRace(raceZoneInfo.ZoneId))
        {
            for(int rewardIndex = 0; rewardIndex < raceZoneInfo.RewardInfoCount; ++rewardIndex)
            {
                int rewardState = raceZoneInfo.GetRewardInfo(rewardIndex).State;
                if( rewardState == EventRaceDataState.A_RECEIVING ||
                    rewardState == EventRaceDataState.F_ADDITIONAL_RECEIVING) // 수령하지 않은 보상이 있는지
                {
                    bGift = true;
                    break;
                }
            }
        }
    
        if(SSEventRace.IsReadyEventRace(raceZoneInfo.ZoneId))
        {
            bGift = false;

            for(int rewardIndex = 0; rewardIndex < raceZoneInfo.RewardToReceiveCount; ++rewardIndex)
            {
                int rewardState = raceZoneInfo.GetRewardToReceive(rewardIndex).State;
                if( rewardState == EventRaceDataState.A_RECEIVING ||
                    rewardState == EventRaceDataState.F_ADDITIONAL_RECEIVING) // 수령하지 않은 보상이 있는지
                {
                    bGift = true;
                    break;
                }
            }
        }
        
        if(bGift)
        {
            SetGift(true);
        }
        else
        {
            if(SSEventRace.IsReadyEventRace(raceZoneInfo.ZoneId) && raceZoneInfo.CurrentPoint == 0)
            {
                SetNew(true);
            }
        }
    }

    private IEnumerator IUpdateProgressbar(float targetPercent, bool bInit)
    {
        // The bar and label are reset to 0 on every run, and start is read from fillAmount below,
        // so the animation always rises from empty.
        progressbarSprite.fillAmount = 0f;
        progressbarLabel.text = string.Format(GameData.Instance.GetGameText("EVENT_RACE_Progressive"), 0);

        if(bInit)
        {
            // When bInit is false, this wait and the badge checks are skipped and the bar animates
            // at once.
            yield return new WaitForSeconds(1.0f);

            bool bGift = false;

            if(SSEventRace.IsExpiredEventRace(raceZoneInfo.ZoneId))
            {
                for(int rewardIndex = 0; rewardIndex < raceZoneInfo.RewardInfoCount; ++rewardIndex)
                {
                    int rewardState = raceZoneInfo.GetRewardInfo(rewardIndex).State;
                    if( rewardState == EventRaceDataState.A_RECEIVING ||
                        rewardState == EventRaceDataState.F_ADDITIONAL_RECEIVING) // 수령하지 않은 보상이 있는지
                    {
                        bGift = true;
                        break;
                    }
                }
            }
        
            // Both lists feed the same flag here, so an unreceived reward found in either one
            // shows the gift badge.
            if(SSEventRace.IsReadyEventRace(raceZoneInfo.ZoneId))
            {
                for(int rewardIndex = 0; rewardIndex < raceZoneInfo.RewardToReceiveCount; ++rewardIndex)
                {
                    int rewardState = raceZoneInfo.GetRewardToReceive(rewardIndex).State;
                    if( rewardState == EventRaceDataState.A_RECEIVING ||
                        rewardState == EventRaceDataState.F_ADDITIONAL_RECEIVING) // 수령하지 않은 보상이 있는지
                    {
                        bGift = true;
                        break;
                    }
                }
            }

            if(bGift)
            {
                SetGift(true);
            }
            else
            {
                if(SSEventRace.IsReadyEventRace(raceZoneInfo.ZoneId) && raceZoneInfo.CurrentPoint == 0)
                {
                    SetNew(true);
                }
            }
        }

        string progressiveText = GameData.Instance.GetGameText("EVENT_RACE_Progressive");
        float start = progressbarSprite.fillAmount;
        float end = targetPercent;
        float curTime = 0f;
		float endTime = .5f;

        // Runs for about half a second of smoothed frame time. The fill eases with SmoothStep
        // while the percent text rises linearly; for example, target 0.8 at ratio 0.5 shows
        // floor(40) = 40.
        while(curTime < endTime)
        {
            float ratio = curTime / endTime;

            progressbarSprite.fillAmount = Mathf.SmoothStep(start, end, ratio);
            progressbarLabel.text = string.Format(progressiveText, (Mathf.FloorToInt(targetPercent * ratio * 100)));

            curTime += Time.smoothDeltaTime;
            yield return null;
        }

        // The loop exits before ratio reaches 1, so the exact final fill and percent are set here.
        progressbarSprite.fillAmount = end;
        progressbarLabel.text = string.Format(progressiveText, (Mathf.FloorToInt(end * 100)));
    }

    public void OnClickLimitCarHelp()
    {
        StartCoroutine(IOnClickLimitCarHelp());
    }

	// 이벤트 제한 자동차 도움tooltip이 열림
	private IEnumerator IOnClickLimitCarHelp()
    {
        bool bActive = limitHelpWindowObject.activeSelf;

        // Closes the tooltip on every sibling cell, this one included, before this one is
        // reopened.
        List<EventRaceCell> cellList = eventRace.GetCellList();
        foreach(EventRaceCell cell in cellList)
        {
            cell.CloseLimitHelpWindow();
        }

        limitHelpWindowObject.SetActive(true);

        limitTitleLabel.text = GameData.Instance.GetGameText(s_battleArea.LimitDesc);
        limitListLabel.text = string.Empty;

        // 모델제한
        if(0 < s_battleArea.CarLimitModelCount)
        {
            // A model list takes priority. When it has entries, only those names are listed, one
            // per line, and the flag rules below are not used.
            for(int modelIndex = 0; modelIndex < s_battleArea.CarLimitModelCount; ++modelIndex)
            {
                string carLimitModel = s_battleArea.GetCarLimitModel(modelIndex);
                limitListLabel.text += (0 < modelIndex ? "\n" : string.Empty) + carLimitModel;
            }            
        }
		// 특성제한
        else
        {
            // Counts the names added so far, so that only the first name lacks a leading newline.
            int listIndex = 0;
            
            int carCount = GameData.Instance.GetCarCount();
            for(int carIndex = 0; carIndex < carCount; ++carIndex)
            {
                S_Car s_car = GameData.Instance.GetSCarAtIndex(carIndex);
           
                // If neither flag is set, every car in the game data passes and is listed.
                bool bLimitFlag = true;
                if(s_battleArea.HasCarLimitAndFlag) // and연산
                {
                    // The AND flag needs all of its bits. With CarLimitAndFlag 0b0110, a car flag
                    // of 0b0111 passes and 0b0100 fails.
                    bLimitFlag = (s_battleArea.CarLimitAndFlag & s_car.CarFlag) == s_battleArea.CarLimitAndFlag;
                }
                if(s_battleArea.HasCarLimitOrFlag) // or연산
                {
                    // The OR flag needs at least one shared bit, on top of the AND result.
                    // CarLimitOrFlag 0b1001 against car flag 0b0111 shares 0b0001, so the car
                    // passes.
                    bLimitFlag = bLimitFlag && (s_battleArea.CarLimitOrFlag & s_car.CarFlag) != 0;
                }

                if(bLimitFlag)
                {
                    limitListLabel.text += (0 < listIndex ? "\n" : string.Empty) + GameData.Instance.GetCarName(s_car.Name); 
                    ++listIndex;
                }
            }
        }  
        
        // Waits one frame so the label text set above is in place before the scroll view position
        // is reset.
        yield return null;
        limitListScrollView.ResetPosition();
    }

    public void OnClickLimitGirlHelp()
    {
        StartCoroutine(IOnClickLimitGirlHelp());
    }

	// 이벤트 제한 히로인 도움tooltip이 열림
    private IEnumerator IOnClickLimitGirlHelp()
    {
        bool bActive = limitHelpWindowObject.activeSelf;

        List<EventRaceCell> cellList = eventRace.GetCellList();
        foreach(EventRaceCell cell in cellList)
        {
            cell.CloseLimitHelpWindow();
        }

        limitHelpWindowObject.SetActive(true);

        limitTitleLabel.text = GameData.Instance.GetGameText("EVENT_RACE_HeroineCond_Title");
        limitListLabel.text = string.Empty;

        // Adds one line per required heroine, with her localized name and the minimum familiarity
        // level.
        for(int index = 0; index < s_battleArea.LimitGirlIdCount; ++index)
        {
            int girlId = s_battleArea.GetLimitGirlId(index);
            int limitFamiliarityLevel = s_battleArea.GetLimitGirlFMLevel(index);

            S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlId);
            string girlName = GameData.Instance.GetContentText(girlInfo.Name);
            limitListLabel.text +=
                (0 < index ? "\n" : string.Empty)
                + string.Format(GameData.Instance.GetGameText("EVENT_RACE_HeroineCond"), girlName, limitFamiliarityLevel.ToString());
        }      
        
        yield return null;
        limitListScrollView.ResetPosition();
    }

    /// <summary>
    /// Hides the limit window on every cell in the owner's list, this one included.
    /// </summary>
    public void OnClickLimitWindowClose()
    {
        List<EventRaceCell> cellList = eventRace.GetCellList();
        foreach(EventRaceCell cell in cellList)
        {
            cell.CloseLimitHelpWindow();
        }
    }

    public void CloseLimitHelpWindow()
    {
        limitHelpWindowObject.SetActive(false);
    }

    public delegate void ClickDelegate();

    public void OnClickEvent()
    {
        // A tap is ignored while this cell's own help window is open. Otherwise it first closes
        // any sibling help window.
        if(limitHelpWindowObject.activeSelf)
            return;

        OnClickLimitWindowClose();

        // Locked cells stop here. An unlocked cell plays its scale tween from the start, and moves
        // to the battle map only when onFinished calls StartClickEvent.
        if(unlockObject.activeSelf)
        {
            TweenScale tweenScale = GetComponent<TweenScale>();
            tweenScale.Play();
            tweenScale.ResetToBeginning();
            EventDelegate.Add(tweenScale.onFinished, StartClickEvent);
        }
    }

    private void StartClickEvent()
    {
        // Stores the zone in the static SSEventRace field, then fades to black into the battle map
        // sub-scene.
        SSEventRace.selectedZoneId = raceZoneInfo.ZoneId;
        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.EVENT_RACE_BATTLE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    private IEnumerator IUpdateTimer()
    {
        timerObject.SetActive(true);

        bShakeTimer = false;
        // Runs before the warning colour can be applied, so the first call captures the normal
        // colours; later SetData calls restore them.
        RestoreTimerColor();
        // The shake coroutine starts idle and waits on bShakeTimer, which the loop below sets.
        StartCoroutine(IShakeTimer());
        // A zone that has already expired skips the countdown and hides the timer at once.
        if(!SSEventRace.IsExpiredEventRace(raceZoneInfo.ZoneId))
        {
            string timeMS = GameData.Instance.GetGameText("eventrace_expireday_min");
            string timeHM = GameData.Instance.GetGameText("eventrace_expireday_hour");
            string timeDH = GameData.Instance.GetGameText("eventrace_expireday_day");

            while(true)
            {
                // Recomputed from server time every second, so the display follows the server
                // clock instead of counting down locally.
                double remainSec = raceZoneInfo.ExpireTime - Session.Instance.GetServerTime();             
                if(remainSec < 0)
                    break;

                // Splits the remaining seconds into days, hours, minutes and seconds. For example,
                // 90061 gives 1 day, 1 hour, 1 minute and 1 second.
                int dd = (int)(remainSec / 86400);
                int hh = (int)((remainSec - dd * 86400) / 3600);
                int mm = (int)((remainSec - dd * 86400 - hh * 3600) / 60);
                int ss = (int)(remainSec - dd * 86400 - hh * 3600 - mm * 60);
                // Less than one day left turns on the shake and the warning colour.
                bShakeTimer = (dd < 1);

                // Only the two largest units are shown: days and hours while a day or more
                // remains, hours and minutes under a day, and minutes and seconds under an hour.
                if(0 < dd)
                {
                    timerLabel.text = string.Format(timeDH, dd.ToString(), hh.ToString());
                }
                else if(0 < hh)
                {
                    timerLabel.text = string.Format(timeHM, hh.ToString(), mm.ToString());
                }
                else
                {
                    timerLabel.text = string.Format(timeMS, mm.ToString(), ss.ToString());
                }

                yield return new WaitForSeconds(1f);
            }
        }

        // Reached once expiry passes. Hiding the timer and clearing the flag ends the shake loop,
        // which puts the icon back in place.
        timerObject.SetActive(false);
        bShakeTimer = false;
    }

    /// <summary>
    /// Checks the flag every frame until it turns on. It then tints the timer and moves the icon
    /// randomly within ±2 by ±1 units every 0.05 s, around the position the icon had when shaking
    /// began.
    /// </summary>
    private IEnumerator IShakeTimer()
    {
        while(!bShakeTimer)
            yield return null;

        Vector3 localPos = timerIconSprite.transform.localPosition;    

        SetTimerWarningColor();

        while(bShakeTimer)
        {
            timerIconSprite.transform.localPosition = localPos + new Vector3(Random.Range(-2f, 2f), Random.Range(-1f, 1f), 0f);
            yield return new WaitForSeconds(0.05f);
        }

        // Restores the recorded base position once the flag clears.
        timerIconSprite.transform.localPosition = localPos;
    }

    private void RestoreTimerColor()
    {
        // Includes inactive children, so defaults are captured for widgets that are hidden at the
        // first call.
        UIWidget[] widgetList = timerObject.GetComponentsInChildren<UIWidget>(true);
        if(timerDefaultColorDict == null)
        {
            timerDefaultColorDict = new Dictionary<UIWidget, Color>();
            foreach(UIWidget widget in widgetList)
                timerDefaultColorDict[widget] = widget.color;
            // The first call only records colours; nothing needs restoring yet.
            return;
        }
        foreach(UIWidget widget in widgetList)
        {
            Color color;
            if(timerDefaultColorDict.TryGetValue(widget, out color))
                widget.color = color;
        }
    }

    private void SetTimerWarningColor()
    {
        // Only active child widgets are tinted.
        UIWidget[] widgetList = timerObject.GetComponentsInChildren<UIWidget>();
        foreach(UIWidget widget in widgetList)
        {
            widget.color = warningTimerColor;
        }
    }
}
