/*
 * Shows the rewards of one event race zone, either for viewing or for receiving. SetData chooses a
 * layout from the given list: a fixed ten-slot grid for normal rewards, or a single repeat slot
 * when any listed reward has type 2. The accept button sends a reward request for the stored zone
 * ID, shows a network loading dialog and closes the popup. Update watches for a new touch on a
 * reward icon and either opens a linked tooltip popup or shows a name bubble beside the icon while
 * the touch is held.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Google.ProtocolBuffers;

public class EventRaceRewardPopup : Popup
{
    [SerializeField]
    private GameObject rewardNormalObject;
    [SerializeField]
    private UILabel rewardNormalTitleLabel;
    [SerializeField]
    private GameObject rewardSlotNormalListRoot;
    [SerializeField]
    private UISprite rewardNormalViewBGSprite;
    [SerializeField]
    private UISprite rewardNormalReceiveBGSprite;
    [SerializeField]
    private GameObject rewardNormalAcceptButton;
    [SerializeField]
    private GameObject rewardNormalCloseButton;
    [SerializeField]
    private UILabel rewardNormalMsgLabel;
    [SerializeField]
    private UILabel rewardNormalScoreLabel;

    [SerializeField]
    private GameObject rewardRepeatObject;
    [SerializeField]
    private UILabel rewardRepeatTitleLabel;
    [SerializeField]
    private GameObject rewardSlotObj;
    [SerializeField]
    private UISprite rewardRepeatViewBGSprite;
    [SerializeField]
    private UISprite rewardRepeatReceiveBGSprite;
    [SerializeField]
    private GameObject rewardRepeatAcceptButton;
    [SerializeField]
    private GameObject rewardRepeatCloseButton;

    [SerializeField]
    private GameObject itemInfoObject;
    [SerializeField]
    private UILabel itemNameLabel;
    [SerializeField]
    private UISprite itemBGSprite;

    private int zoneID;
    /// <summary>
    /// Set while a linked tooltip popup is open so that Update ignores touches. The popup's close
    /// callback clears it.
    /// </summary>
    private bool bOpenTooltipLinkPopup = false;

    /// <summary>
    /// Touch count from the last frame that reached the end of Update. It is used to detect the
    /// frame a touch begins.
    /// </summary>
    private int prevTouchCount;

    /// <summary>
    /// Reward type 2 selects the repeat layout. A reward that cannot be found counts as normal.
    /// </summary>
    private bool IsAdditionalReward(int zoneId, int rewardId)
    {
        S_EventRaceReward s_event_race_reward = SSEventRace.GetEventRaceReward(zoneId, rewardId);
        if(s_event_race_reward != null)
        {
            return (s_event_race_reward.Type == 2);
        }
        return false;
    }

    public void SetData(RaceZoneInfo raceZoneInfo, bool bView)
    {
        zoneID = raceZoneInfo.ZoneId;

        // View mode lists all rewards and shows a close button. Receive mode lists only the
        // rewards to receive and shows an accept button.
        IList<EventRaceRewardInfo> eventRaceRewardInfo = bView ? raceZoneInfo.RewardInfoList : raceZoneInfo.RewardToReceiveList;
        int rewardInfoCount = eventRaceRewardInfo.Count;
        bool bNormalReward = true;
        for(int rewardIndex = 0; rewardIndex < rewardInfoCount; ++rewardIndex)
        {
            if(IsAdditionalReward(raceZoneInfo.ZoneId, eventRaceRewardInfo[rewardIndex].RewardId))
            {
                bNormalReward = false;
                break;
            }
        }

        rewardNormalObject.SetActive(bNormalReward);
        rewardNormalViewBGSprite.enabled = !bView;
        rewardNormalReceiveBGSprite.enabled = bView;
        rewardNormalAcceptButton.SetActive(!bView);
        rewardNormalCloseButton.SetActive(bView);
        rewardNormalMsgLabel.enabled = bView;

        // In receive mode with normal rewards, the score shows the zone's clear point at index
        // Min(count - 1, 0), which is 0 for any positive count, instead of the current points.
        int clearPoint = raceZoneInfo.CurrentPoint;
        if(!bView && bNormalReward)
        {
            S_BattleArea s_battle_area = SSEventRace.GetEventBattleArea(zoneID);
            if(s_battle_area != null && raceZoneInfo != null)
            {
                if(0 < s_battle_area.ZoneClearPointCount)
                    clearPoint = s_battle_area.GetZoneClearPoint(Mathf.Min(s_battle_area.ZoneClearPointCount - 1, 0));
            }
        }
        rewardNormalScoreLabel.text = clearPoint.ToString();

        rewardRepeatObject.SetActive(!bNormalReward);
        rewardRepeatViewBGSprite.enabled = !bView;
        rewardRepeatReceiveBGSprite.enabled = bView;
        rewardRepeatAcceptButton.SetActive(!bView);
        rewardRepeatCloseButton.SetActive(bView);

        if(bNormalReward)
        {
            List<EventRaceRewardViewSlot> rewardViewSlotList = new List<EventRaceRewardViewSlot>();

            int index = 0;
            float listWidth = 515f;
            // Two columns, each 515 wide, centred on zero: x starts at -257.5 and then moves to
            // 257.5.
            float offsetX = -listWidth*2 * 0.5f + listWidth*0.5f;
            for(int row = 0; row < 2; ++row)
            {
                float listHeight = 95f;
                // Five rows, each 95 high, at y = 198, 103, 8, -87 and -182, so slots fill column
                // by column.
                float offsetY = listHeight*5 * 0.5f - listHeight*0.5f + 8;
                for(int col = 0; col < 5; ++col)
                {  
                    GameObject obj = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/RewardViewSlotNormal")) as GameObject;
                    obj.transform.parent = rewardSlotNormalListRoot.transform;
                    obj.transform.localScale = Vector3.one;
                    obj.transform.localPosition = new Vector3(offsetX, offsetY, 0f);
                    offsetY -= listHeight;

                    EventRaceRewardViewSlot rewardViewSlot = obj.GetComponent<EventRaceRewardViewSlot>();
                    rewardViewSlotList.Add(rewardViewSlot);

                    // Slots show reward IDs 1 to 10 in order. Each is paired with the matching
                    // entry of the chosen list, or with null when the list lacks it, and reward 10
                    // is passed true.
                    S_EventRaceReward s_event_race_reward = SSEventRace.GetEventRaceReward(raceZoneInfo.ZoneId, index+1);
                    EventRaceRewardInfo receiveReward = null;
                    for(int rewardIndex = 0; rewardIndex < rewardInfoCount; ++rewardIndex)
                    {
                        if(eventRaceRewardInfo[rewardIndex].RewardId == s_event_race_reward.RewardId)
                        {
                            receiveReward = eventRaceRewardInfo[rewardIndex];
                            break;
                        }
                    }

                    rewardViewSlot.SetRewardInfo(s_event_race_reward, receiveReward, (s_event_race_reward.RewardId == 10));
                    rewardViewSlot.gameObject.SetActive(true);

                    ++index;
                }
                offsetX += listWidth;
            }
        }
        else
        {
            EventRaceRewardViewSlot rewardViewSlot = rewardSlotObj.GetComponent<EventRaceRewardViewSlot>();

            // The repeat layout always shows reward 11, with the current points and the zone's
            // clear point for its progress.
            S_EventRaceReward s_event_race_reward = SSEventRace.GetEventRaceReward(raceZoneInfo.ZoneId, 11);
            EventRaceRewardInfo receiveReward = null;
            for(int rewardIndex = 0; rewardIndex < rewardInfoCount; ++rewardIndex)
            {
                if(eventRaceRewardInfo[rewardIndex].RewardId == s_event_race_reward.RewardId)
                {
                    receiveReward = eventRaceRewardInfo[rewardIndex];
                    break;
                }
            }

            S_BattleArea s_battle_area = SSEventRace.GetEventBattleArea(raceZoneInfo.ZoneId);
            rewardViewSlot.SetRewardInfo(s_event_race_reward, receiveReward, false, raceZoneInfo.CurrentPoint, GameData.Instance.GetRaceZoneClearPoint(s_battle_area, raceZoneInfo));
        }
    }

    public void OnClickClose()
    {
        Close();
    }

    public void OnClickReceiveReward()
    {                
        MsgEventRaceRewardReq.Builder builder = MsgEventRaceRewardReq.CreateBuilder();
        builder.SetZoneId(zoneID);
        Session.Instance.Connection.Send(builder.Build());

        // Shows a network loading dialog with a 10 s timeout; on timeout it calls NetworkTimeout.
        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f,
            delegate()
            {
                GameData.Instance.NetworkTimeout();
            }
        );

        Close();
    }

    private void Update()
    {
        if(!bOpenTooltipLinkPopup)
        {
            UITexture uiTexture = null;
            // Acts only on the frame a touch begins, when the count rises from zero.
            if (UICamera.touchCount > 0 && prevTouchCount == 0)
            {
                if (UICamera.hoveredObject != null)
                {
                    uiTexture = UICamera.hoveredObject.GetComponent<UITexture>();
                    if (uiTexture != null)
                    {
                        EventRaceRewardViewSlot clickedSlot = uiTexture.GetComponentInParent<EventRaceRewardViewSlot>();

                        if (clickedSlot != null)
                        {
                            int index = -1;
                            // Only enabled icons named Reward1IconTexture or Reward2IconTexture
                            // map to item indexes 0 and 1.
                            if (uiTexture.enabled && uiTexture.name.Equals("Reward1IconTexture"))
                            {
                                index = 0;
                            }
                            else if (uiTexture.enabled && uiTexture.name.Equals("Reward2IconTexture"))
                            {
                                index = 1;
                            }

                            if (index != -1)
                            {
                                int itemId = clickedSlot.GetItemId(index);
                                if (UITooltipInfo.CheckNeedPopup(itemId) == true)
                                {
                                    ItemInfo tempItemInfo = ItemInfo.CreateBuilder().SetItemtype(itemId).Build();
                                    PopupManager.GetInstance().AddTooltipLinkPopup(tempItemInfo, delegate() { bOpenTooltipLinkPopup = false; });
                                    bOpenTooltipLinkPopup = true;
                                }
                                else
                                {
                                    SetItemInfoObject(clickedSlot.GetItemName(index), uiTexture.gameObject, uiTexture.width);

                                    if (!itemInfoObject.activeSelf)
                                    {
                                        itemInfoObject.SetActive(true);
                                    }
                                }

                                // Returning here skips the prevTouchCount update. While the touch
                                // is held the start condition stays true, so the bubble is placed
                                // again every frame; after release the code below hides it.
                                return;
                            }
                        }
                    }
                }
            }
        }

        prevTouchCount = UICamera.touchCount;
        if (itemInfoObject.activeSelf)
        {
            itemInfoObject.SetActive(false);
        }
        
    }

    /// <summary>
    /// Sizes the bubble to the name and places it beside the icon, on the side toward the popup's
    /// centre. For example, a 100-wide label gives a 140-wide bubble; with an 80-wide icon at x =
    /// 200, the offset is (140 + 80) / 2 + 20 = 130, so the bubble sits at x = 70.
    /// </summary>
    private void SetItemInfoObject(string componentName, GameObject position, float width)
    {
        itemNameLabel.text = componentName;

        Vector3 newPosition = transform.InverseTransformPoint(position.transform.position);
        itemBGSprite.width = (int)Mathf.Max(120, itemNameLabel.printedSize.x + 40);
        int offset = (int)((itemBGSprite.width + width) * 0.5f + 20);
        offset *= (newPosition.x > 0) ? -1 : 1;
        newPosition.x += offset;
        itemInfoObject.transform.localPosition = newPosition;
    }
}
