/*
 * Tracks in-battle progress toward four achievement conditions and hands the achievements they
 * reach to a banner display. BattleAchListener.InitCurrentCount loads stored progress and
 * completion flags. Listen queues condition ids outside prologue and tutorial modes, and Notify
 * drains that queue through Process. Process compares the new count or speed with the achievement
 * table and passes a matching achievement index to AchievementManager. AchievementManager is a
 * scene singleton that buffers achievement ids, holds conditions 204 and 205 back until
 * DefferedExecute, and plays one slide-in banner per id through a single coroutine guarded by
 * bShowing. InitCurrentCount must run before Process, because Process reads the counters and
 * cached states it sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class BattleAchListener : IListener
{
    private int pfCount;
    private int linearCount;
    private int cornerCount;
    private int nitroCount;
    /// <summary>
    /// These are the running counts for PFSTART and NITRO and the best speeds so far for LINEAR and
    /// CORNER. InitCurrentCount seeds them from stored progress.
    /// </summary>
    private int currentpfCount;
    private int currentlinearCount;
    private int currentcornerCount;
    private int currentnitroCount;
    /// <summary>
    /// Holds the highest threshold already announced for each speed condition. Process only fires
    /// achievements whose Value1 is above it, so a threshold is shown at most once per listener.
    /// </summary>
    private int nextLineSpeed;
    private int nextCornerSpeed;
    /// <summary>
    /// Holds the progress entries cached by InitCurrentCount. For the two count conditions, a null
    /// entry switches Process to a different matching rule.
    /// </summary>
    private MyMemoryState curpfState;
    private MyMemoryState curlinearState;
    private MyMemoryState curcornerState;
    private MyMemoryState curnitroState;
    /// <summary>
    /// These completion flags are read once in InitCurrentCount. While a flag is true, Process
    /// ignores that condition.
    /// </summary>
    private bool bCompf;
    private bool bComLin;
    private bool bComCor;
    private bool bComNit;

    /// <summary>
    /// The values are condition ids used for GameData lookups and for the listen queue.
    /// </summary>
    public enum BattleAch
    {
        PFSTART = 105,
        LINEAR = 106,
        CORNER = 107,
        NITRO = 108
    }
    private bool _bEnable = true;
    public bool bEnable
    {
        get { return _bEnable; }
        set { _bEnable = value; }
    }

    /// <summary>
    /// Listen fills this queue and Notify drains it in arrival order.
    /// </summary>
    private Queue<int> _listenQueue = new Queue<int>();

    /// <summary>
    /// Returns null. This listener dispatches in its own Process method and registers no ListenProc
    /// entries.
    /// </summary>
    public List<ListenProc> listeners
    {
        get { return null; }
    }
    public Queue<int> listenQueue
    {
        get { return _listenQueue; }
    }

    /// <summary>
    /// Reads the four completion flags and seeds counters for each incomplete condition. Count
    /// conditions use the first stored entry whose State is 1, and speed conditions use the last
    /// stored entry. A missing entry gives zero. Speed thresholds start equal to the stored speed,
    /// so only thresholds above it can fire later.
    /// </summary>
    public void InitCurrentCount()
    {
        bCompf = GameData.Instance.IsCompleteAchCond((int)BattleAch.PFSTART);
        bComLin = GameData.Instance.IsCompleteAchCond((int)BattleAch.LINEAR);
        bComCor = GameData.Instance.IsCompleteAchCond((int)BattleAch.CORNER);
        bComNit = GameData.Instance.IsCompleteAchCond((int)BattleAch.NITRO);

        if (bCompf == false)
        {
            curpfState = GetCountState((int)BattleAch.PFSTART);
            currentpfCount = curpfState != null ? curpfState.Count : 0;
        }

        if (bComLin == false)
        {
            curlinearState = GetSpeedState((int)BattleAch.LINEAR);
            currentlinearCount = curlinearState != null ? curlinearState.Count : 0;
            nextLineSpeed = currentlinearCount;
        }
        

        if (bComCor == false)
        {
            curcornerState = GetSpeedState((int)BattleAch.CORNER);
            currentcornerCount = curcornerState != null ? curcornerState.Count : 0;
            nextCornerSpeed = currentcornerCount;
        }
        

        if (bComNit == false)
        {
            curnitroState = GetCountState((int)BattleAch.NITRO);
            currentnitroCount = curnitroState != null ? curnitroState.Count : 0;
        }
    }
                                         
    /// <summary>
    /// Processes every queued condition id in order until the queue is empty.
    /// </summary>
    public void Notify()
    {
        while (listenQueue.Count > 0)
        {
            var listenType = listenQueue.Dequeue();
            Process(listenType);
        }
    }

    public void SelectiveNotify(int listenType)
    {
        
    }

    /// <summary>
    /// Handles one condition id. Ids other than the four enum values do nothing.
    /// </summary>
    public void Process(int listenType)
    {
        switch (listenType)
        {
            case (int)BattleAch.PFSTART:
                {
                    if (bCompf == true) break;

                    // Each PFSTART event adds one to the count. With a cached state, the only
                    // achievement that fires is one at or after the state's Id whose Value1 equals
                    // the new count. For example, with state Id 12 and the count rising from 2 to
                    // 3, entry 13 with Value1 3 fires. Without a state, the first entry in table
                    // order with Value1 at or below the count fires.
                    currentpfCount++;
                    int start;
                    int finish = 0;
					// GetAchievementByCond supplies the index range for this condition. Each loop
					// stops at its first match, so at most one achievement fires per event.
					if (GameData.Instance.GetAchievementByCond(listenType, out start, out finish))
					{
                        for (int i = start; i < finish; i++)
                        {
							S_Achievement ach = GameData.Instance.GetAchievement(i);
                            if (curpfState != null)
                            {
                                if (ach.Index >= curpfState.Id && ach.Value1 == currentpfCount)
                                {
                                    AchievementManager.Instance.GetData(ach.Index);
                                    AchievementManager.Instance.Execute();
                                    break;
                                }
                            }
                            else if (ach.Value1 <= currentpfCount)
                            {
                                AchievementManager.Instance.GetData(ach.Index);
                                AchievementManager.Instance.Execute();
                                break;
                            }
                        }
					}
                    break;
                }
            case (int)BattleAch.LINEAR:
                {
                    if (bComLin == true) break;

                    // Scales the best straight speed by 3.6, the factor for converting metres per
                    // second to kilometres per hour, so 25 becomes 90.
                    float tempLinearCount = BattleManager.Instance.battleResultUserStraightBestSpeed * 3.6f;                  
                    // Only a new best is considered. The float is truncated when stored, so 90.7
                    // is kept as 90.
                    if(currentlinearCount < tempLinearCount)
                    {
                        currentlinearCount = (int)tempLinearCount;

                        int start;
                        int finish = 0;
                        if (GameData.Instance.GetAchievementByCond(listenType, out start, out finish))
                        {
                            for (int i = start; i <= finish; i++)
                            {
                                S_Achievement ach = GameData.Instance.GetAchievement(i);
                                // Fires the first threshold in range that the new speed reaches
                                // and that is above the last announced one, then raises
                                // nextLineSpeed to it. For example, with nextLineSpeed 100, speed
                                // 210 and thresholds 100, 150, 200, only 150 fires on this call.
                                // 200 can fire once a later call brings a higher best.
                                if (ach != null && ach.Value1 <= currentlinearCount && ach.Value1 > nextLineSpeed)
                                {
                                    nextLineSpeed = ach.Value1;

                                    AchievementManager.Instance.GetData(ach.Index);
                                    AchievementManager.Instance.Execute();
                                    break;
                                }
                            }
                        }
                    }                 
                    break;
                }
            case (int)BattleAch.CORNER:
                {
                    if (bComCor == true) break;

                    // Follows the same flow as LINEAR, using the best drift speed and
                    // nextCornerSpeed.
                    float tempCornerCount = BattleManager.Instance.battleResultUserDriftBestSpeed * 3.6f;
                    if(currentcornerCount < tempCornerCount)
                    {
                        currentcornerCount = (int)tempCornerCount;

                        int start;
                        int finish = 0;
                        if (GameData.Instance.GetAchievementByCond(listenType, out start, out finish))
                        {
                            for (int i = start; i < finish; i++)
                            {
                                S_Achievement ach = GameData.Instance.GetAchievement(i);
                                if (ach != null && ach.Value1 <= currentcornerCount && ach.Value1 > nextCornerSpeed)
                                {
                                    nextCornerSpeed = ach.Value1;

                                    AchievementManager.Instance.GetData(ach.Index);
                                    AchievementManager.Instance.Execute();
                                    break;
                                }
                            }
                        }
                    }                  
                    break;
                }
            case (int)BattleAch.NITRO:
                {
                    if (bComNit == true) break;

                    // Counts one nitro event per call and matches thresholds the same way PFSTART
                    // does.
                    currentnitroCount++;
                    int start;
                    int finish = 0;
                    if (GameData.Instance.GetAchievementByCond(listenType, out start, out finish))
                    {
                        for (int i = start; i < finish; i++)
                        {
                            S_Achievement ach = GameData.Instance.GetAchievement(i);
                            if (curnitroState != null)
                            {
                                if (ach.Index >= curnitroState.Id && ach.Value1 == currentnitroCount)
                                {
                                    AchievementManager.Instance.GetData(ach.Index);
                                    AchievementManager.Instance.Execute();
                                    break;
                                }
                            }
                            else if (ach.Value1 <= currentnitroCount)
                            {
                                AchievementManager.Instance.GetData(ach.Index);
                                AchievementManager.Instance.Execute();
                                break;
                            }
                        }
                    }
                    break;
                }
        }
    }

	// 튜토리얼, 프롤로그에서는 업적비활성
	public void Listen(BattleAch achType)
    {
        // Besides the mode check, a condition GameData already reports as complete is not queued.
        // Nothing is processed until Notify drains the queue.
        if (BattleManager.Instance.battleMode != BATTLE_MODE.PROLOGUE && 
			BattleManager.Instance.battleMode!=BATTLE_MODE.TUTORIAL &&
           !GameData.Instance.IsCompleteAchCond((int)achType))
        {
            listenQueue.Enqueue((int)achType);
        }
    }

    /// <summary>
    /// Returns the first stored entry for the condition whose State is 1. Returns null when no
    /// entry matches or the list is empty.
    /// </summary>
    public MyMemoryState GetCountState(int condID)
    {
        int startIdx = 0;
        int finishIdx = 0;
        List<MyMemoryState> msList = new List<MyMemoryState>();
		GameData.Instance.GetMyAchListByCond(condID, out startIdx, out finishIdx, out msList);

        MyMemoryState state = null;
        if (msList != null && msList.Count > 0)
        {
            for (int i = 0; i < msList.Count; i++)
            {
                if (msList[i].State == 1)
                {
                    state = msList[i];
                    break;
                }
            }
        }
        return state;
    }

    /// <summary>
    /// Returns the last stored entry for the condition whatever its State, or null when the list is
    /// empty. InitCurrentCount reads its Count as the best speed so far.
    /// </summary>
    public MyMemoryState GetSpeedState(int condID)
    {
        int startIdx = 0;
        int finishIdx = 0;
        List<MyMemoryState> msList = new List<MyMemoryState>();
        GameData.Instance.GetMyAchListByCond(condID, out startIdx, out finishIdx, out msList);

        MyMemoryState state = null;
        if (msList != null && msList.Count > 0)
        {
            state = msList[msList.Count - 1];
        }
        return state;
    }
}

/// <summary>
/// Instance is set in Awake and cleared in OnDestroy, so callers such as NotifyListener check it
/// for null first.
/// </summary>
public class AchievementManager : MonoBehaviour
{
    private static AchievementManager instance = null;
    public static AchievementManager Instance
    {
        get { return instance; }
    }

    private UIController uiController = new UIController(true);
    /// <summary>
    /// achQueue feeds the display coroutine. deferredQueue holds ids that only DefferedExecute
    /// moves into achQueue.
    /// </summary>
    private Queue<int> achQueue = new Queue<int>();
    private Queue<int> deferredQueue = new Queue<int>();
    /// <summary>
    /// Stays true while IExecuteAchievementQ is running, so Execute does not start a second display
    /// loop.
    /// </summary>
    private bool bShowing = false;

    private UISprite backSprite;
    private UISprite iconSprite;
    private UILabel descLabel;
    private GameObject panelObject;

    /// <summary>
    /// GetData(MyMemorySet) never queues achievement ids listed here for display.
    /// </summary>
    private int[] exceptionIndex = {
		(int)EN_ACH.RACEBP1_START1,(int)EN_ACH.RACEBP1_START2, (int)EN_ACH.RACEBP1_START3,(int)EN_ACH.RACEBP1_START4,(int)EN_ACH.RACEBP1_START5,
		(int)EN_ACH.RACEBP2_STR1,(int)EN_ACH.RACEBP2_STR2,(int)EN_ACH.RACEBP2_STR3,(int)EN_ACH.RACEBP2_STR4,
		(int)EN_ACH.RACEBP2_DRIFT1,(int)EN_ACH.RACEBP2_DRIFT2,(int)EN_ACH.RACEBP2_DRIFT3,(int)EN_ACH.RACEBP2_DRIFT4,
		(int)EN_ACH.RACEBP3_NITRO1,(int)EN_ACH.RACEBP3_NITRO2,(int)EN_ACH.RACEBP3_NITRO3,(int)EN_ACH.RACEBP3_NITRO4,(int)EN_ACH.RACEBP3_NITRO5
    };

    private void Awake()
    {
        instance = this;
        // Binds the four named child widgets that SetUIData and ShowAch use.
        uiController.LoadUI(gameObject, new []{"IconSprite", "DescLabel", "PanelObject", "BackSprite"});
        iconSprite = uiController.GetUI<UISprite>("IconSprite");
        backSprite = uiController.GetUI<UISprite>("BackSprite");
        descLabel = uiController.GetUI<UILabel>("DescLabel");
        panelObject = uiController.GetUI("PanelObject").gameObject;
    }

    /// <summary>
    /// Queues entries whose State is 2 and whose Id is not in exceptionIndex, but only while
    /// achQueue holds fewer than four ids. Later entries in the same set are dropped. Ids routed to
    /// deferredQueue do not count toward that limit.
    /// </summary>
    public void GetData(MyMemorySet achSet)
    {
        if(achSet.MemoryCount == 0)
        {
            return;
        }

        for (int i = 0; i < achSet.MemoryCount; i++)
        {
            MyMemoryState achState = achSet.MemoryList[i];

            if (achState.State == 2)
            {
                bool isException = false;
                foreach (var exceptionId in exceptionIndex)
                {
                    if (exceptionId == achState.Id)
                    {
                        isException = true;
                    }
                }

                if (!isException)
                {
                    if (achQueue.Count < 4)
                    {
                        EnterQueue(achState);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Ids with no achievement record are dropped.
    /// </summary>
    private void EnterQueue(MyMemoryState achState)
    {
		S_Achievement achievement =  GameData.Instance.GetAchievement(achState.Id);
        if (achievement != null)
        {
            // Conditions 204 and 205 wait in deferredQueue until DefferedExecute.
            if (achievement.Condition == 204 || achievement.Condition == 205)
            {
                deferredQueue.Enqueue(achState.Id);
            }
            else
            {
                achQueue.Enqueue(achState.Id);
            }
        }
    }

    /// <summary>
    /// Queues the id directly, with no State, exception or size checks. Callers follow it with
    /// Execute.
    /// </summary>
    public void GetData(int id)
    {
        achQueue.Enqueue(id);
    }

    /// <summary>
    /// Starts the display loop only when none is running. Ids queued while a loop runs are picked
    /// up by that loop's while check.
    /// </summary>
    public void Execute()
    {
        if (!bShowing)
            StartCoroutine(IExecuteAchievementQ());
    }

    /// <summary>
    /// Moves every deferred id behind any ids already waiting, then starts the display loop if it
    /// is idle.
    /// </summary>
    public void DefferedExecute()
    {
        if (deferredQueue.Count > 0)
        {
            while (deferredQueue.Count > 0)
            {
                int deferredId = deferredQueue.Dequeue();
                achQueue.Enqueue(deferredId);
            }
        }

        deferredQueue.Clear();
        if (!bShowing)
            StartCoroutine(IExecuteAchievementQ());
    }

    /// <summary>
    /// Shows queued ids one at a time and waits for each banner to finish before dequeuing the
    /// next.
    /// </summary>
    private IEnumerator IExecuteAchievementQ()
    {
        bShowing = true;
        while (achQueue.Count > 0)
        {
            int id = achQueue.Dequeue();
            SetUIData(id);

            StopCoroutine(ShowAch());
            yield return StartCoroutine(ShowAch());
        }
        achQueue.Clear();
        bShowing = false;
    }

    /// <summary>
    /// When the text is wider than 180, the background width becomes 270 plus the overflow plus 30.
    /// For example, a printed width of 230 gives 270 + 50 + 30 = 350. Otherwise backSprite.width is
    /// left as it was.
    /// </summary>
    private void SetUIData(int id)
    {
        panelObject.SetActive(true);
		S_Achievement achievement = GameData.Instance.GetAchievement(id);
        if (achievement != null)
        {
            descLabel.text = GameData.Instance.GetContentText(achievement.Achievement);
            iconSprite.spriteName = achievement.Icon;

            if(descLabel.printedSize.x > 180f)
            {
                backSprite.width = 270;
                float overFlowSize = descLabel.printedSize.x - 180;
                backSprite.width += (int)overFlowSize + 30;
            }
        }
    }

    private IEnumerator ShowAch()
    {
        TweenPosition tw = panelObject.GetComponent<TweenPosition>();
        tw.ResetToBeginning();

        // The banner stops at y 140 when the main scene's fuel/credit/gold panel is visible and at
        // 210 otherwise. It always slides in from y 290 and back out to it.
        if (MainsceneUIManager.GetInstance() != null)
        {
            FuelCreditGoldPanel fuelCreditGoldPanel = MainsceneUIManager.GetInstance().fuelCreditGoldPanel;
            if (fuelCreditGoldPanel != null && fuelCreditGoldPanel.gameObject.activeSelf)
            {
                tw.to = new Vector3(0f, 140f, 0f);
            }
            else
            {
                tw.to = new Vector3(0f, 210f, 0f);
            }
        }
        else
        {
            tw.to = new Vector3(0f, 210f, 0f);
        }


        tw.from = new Vector3(0f, 290f, 0f);
        tw.PlayCustom(true);
        // Waits for the tween to disable itself when it finishes, then holds the banner for two
        // seconds before sliding it back.
        while(tw.enabled == true)
        {
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        tw.from = tw.to;
        tw.to = new Vector3(0f, 290f, 0f);
        tw.PlayCustom(true);
        while (tw.enabled == true)
        {
            yield return null;
        }

        panelObject.SetActive(false);
    }

    private void OnDisable()
    {
        // Coroutines stop when the object is disabled, so the next Execute may start a new run.
        bShowing = false;
    }

    /// <summary>
    /// Clears the singleton so later Instance checks see null.
    /// </summary>
    private void OnDestroy()
    {
        instance = null;
        achQueue.Clear();
        uiController.Destroy();
    }
}
