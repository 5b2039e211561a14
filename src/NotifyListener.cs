/*
 * Receives server notify events and turns them into queued or immediate UI actions.
 * NotifyListener.Listen sorts each event by type. Achievement and package-reward events are queued
 * and their data stored in GameData or AchievementManager, while spot sales go straight to the
 * registered SpotSaleNotify. Notify later drains the queue through Process, which shows
 * achievement banners or a reward popup, and SelectiveNotify runs one registered ListenProc chosen
 * by its procID. SpotSaleNotify shows entries with DisplaySpot above 1 at once and keeps the rest
 * until its own Process is called.
 */
using System.Collections;
using System.Collections.Generic;

public abstract class Notify : ListenProc
{
    public abstract int procID { get; }
    public abstract void Process();
}

public class SpotSaleNotify : Notify
{
    List<SpotSaleInfo> spotSaleInfo = new List<SpotSaleInfo>();
    List<SpotSaleInfo> immedSpotSale = new List<SpotSaleInfo>(); 

    public override int procID
    {
        get { return (int)NOTIFY_TYPE.SPOTSALE; }
    }

    /// <summary>
    /// Shows the kept entries once and empties the list, so a second call does nothing until new
    /// data arrives.
    /// </summary>
    public override void Process()
    {
        if (spotSaleInfo.Count > 0)
        {
            GameData.Instance.SetSpotSaleInfo(spotSaleInfo);
            GameData.Instance.ShowNPUPopup();
            spotSaleInfo.Clear();
        }
    }

    /// <summary>
    /// Replaces the kept list only when the incoming list is non-empty. Entries shown at once here
    /// are not kept.
    /// </summary>
    public void SetSpotSaleInfo(IList<SpotSaleInfo> _spotSaleInfo)
    {
        if (_spotSaleInfo.Count > 0)
        {
            spotSaleInfo.Clear();
            for (int i = 0; i < _spotSaleInfo.Count; i++)
            {
                if (_spotSaleInfo[i].DisplaySpot > 1)  // 당장 표시해야함
                {
                    immedSpotSale.Add(_spotSaleInfo[i]);    
                }
                else
                {
                    spotSaleInfo.Add(_spotSaleInfo[i]);
                }
            }

            if (immedSpotSale.Count > 0)
            {
                GameData.Instance.SetSpotSaleInfo(immedSpotSale);
                GameData.Instance.ShowNPUPopup();
                immedSpotSale.Clear();
            }
        }
    }

    public SpotSaleInfo GetSpotSaleInfo(int index)
    {
        if (spotSaleInfo.Count > index)
        {
            return spotSaleInfo[index];
        }

        return null;
    }

    public void RemoveSpotSaleInfo(int index)
    {
        if (spotSaleInfo.Count > index)
        {
            spotSaleInfo.Remove(spotSaleInfo[index]);
        }
    }

    public void ClearSpotSaleInfo()
    {
        spotSaleInfo.Clear();
    }
}

public class NotifyListener : IListener 
{
    List<ListenProc> _listeners = new List<ListenProc>();
    Queue<int> _listenQueue = new Queue<int>();

    public MsgNotifyEvent backupNotifyEvent = null; // 최초 로딩시 업적이면 background task가 완료되지 않았으므로 이벤트 누락 방지를 위해

    public NotifyListener()
    {
        listeners.Add(new SpotSaleNotify());
    }
    
    public List<ListenProc> listeners
    {
        get { return _listeners; }
    }

    /// <summary>
    /// Recreates the queue if it is null.
    /// </summary>
    public Queue<int> listenQueue
    {
        get 
        { 
            if (_listenQueue == null)
            {
                _listenQueue = new Queue<int>();
            }
            return _listenQueue; 
        }
    }

    private bool _bEnable = true;
    public bool bEnable
    {
        get { return _bEnable; }
        set { _bEnable = value; }
    }

    public void Notify()
    {
        while (listenQueue.Count > 0)
        {
            int listenType = listenQueue.Dequeue();
            Process(listenType);
        }
    }

    public void SelectiveNotify(int listenType)
    {
        // Types at or above COUNT are ignored.
        if (listenType < (int)NOTIFY_TYPE.COUNT)
        {
            // Does nothing when no registered proc has this id. The constructor registers only the
            // SPOTSALE proc.
            ListenProc notifyProc = GetNotifyProc(listenType);
            if (notifyProc != null)
            {
                notifyProc.Process();
            }
        }
    }

    /// <summary>
    /// For achievements, a set saved before AchievementManager existed is handed over first, then
    /// the display loop starts. While the manager is still missing, nothing runs and the saved set
    /// stays in backupNotifyEvent.
    /// </summary>
    public void Process(int listenType)
    {
        switch (listenType)
        {
            case (int)NOTIFY_TYPE.ACHIEVEMENT:
                if (AchievementManager.Instance != null)
                {
                    if (backupNotifyEvent != null)
                    {
                        AchievementManager.Instance.GetData(backupNotifyEvent.Memoryset);
                        backupNotifyEvent = null;
                    }

                    AchievementManager.Instance.Execute();
                }

                break;
            case (int)NOTIFY_TYPE.PACKAGEREWARD:
                {
                    DayGifts packageReward = GameData.Instance.packageReward;
                    if (packageReward != null)
                    {
                        // Only the first item of the package reward is shown in a popup.
                        if (packageReward.ItemInfoCount > 0)
                        {
                            PopupManager.GetInstance().AddRewardListPopup(packageReward.ItemInfoList[0]);
                        }
                        packageReward = null;
                    }
                }
                break;
        }
    }

    public void Listen(NOTIFY_TYPE notifyType, MsgNotifyEvent msg)
    {
        switch (notifyType)
        {
            // Queues the type for Notify and passes the set to AchievementManager now, or stores
            // it in backupNotifyEvent while the manager is absent. Only the latest set is stored.
            // The set is applied to GameData in both cases.
            case NOTIFY_TYPE.ACHIEVEMENT: 
                if (msg.HasMemoryset)
                {
                    listenQueue.Enqueue((int)notifyType);

                    if (AchievementManager.Instance == null) // 최초로딩시 업적 이벤트 누락방지를 위해
                    { 
                        backupNotifyEvent = msg;
                    }
                    else
                    {
                        AchievementManager.Instance.GetData(msg.Memoryset);
                    }
                    GameData.Instance.ApplyMyAchievement(msg.Memoryset);
                }
                break;
            case NOTIFY_TYPE.PACKAGEREWARD: 
                if(msg.HasPackageGift)
                {
                    listenQueue.Enqueue((int)notifyType);
                    GameData.Instance.packageReward = msg.PackageGift; 
                }
                break;
            case NOTIFY_TYPE.SPOTSALE:
                if (msg.SpotSaleCount > 0)
                {
                    // Spot sales are not queued, because SetSpotSaleInfo handles them right away.
                    SpotSaleNotify notify = GetNotifyProc((int)notifyType) as SpotSaleNotify;
                    notify.SetSpotSaleInfo(msg.SpotSaleList);
                }
                break;

        }
        
    }

    /// <summary>
    /// Searches listeners in order by procID and returns null when none matches.
    /// </summary>
    public ListenProc GetNotifyProc(int notifyType)
    {
        for (int i = 0; i < listeners.Count; i++)
        {
            if (listeners[i].procID == notifyType)
            {
                return listeners[i];
            }
        }
        return null;
    }
}
