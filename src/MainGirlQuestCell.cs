/*
 * Fills one quest row from a QuestInfo and shows a detail popup while the row is held. SetData
 * stores the quest for OnPress and fills the portrait, title, description and progress. It then
 * picks one status marker and calls SetReward to show the reward icons and lay them out from right
 * to left. OnPress is NGUI's press callback: on press it moves uiObject under questPopupPanel, and
 * on release it moves uiObject back under the cell. Releasing a quest in state 1 sends a state-2
 * update to the server and starts a network loading dialog, while pressing a completed quest opens
 * a completion popup instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class MainGirlQuestCell : MonoBehaviour
{
    [SerializeField]
    private UITexture girlFaceTexture;
    [SerializeField]
    private UISprite questIconSprite;
    [SerializeField]
    private UISprite newSprite;
    [SerializeField]
    private UILabel completeLabel;
    [SerializeField]
    private GameObject uiObject;

    [SerializeField]
    private UIPanel questPopupPanel;
    [SerializeField]
    private UILabel questTitleLabel;
    [SerializeField]
    private UILabel questTextLabel;
    [SerializeField]
    private UILabel questProgressCurrentLabel;
    [SerializeField]
    private UILabel questProgressMaxLabel;
    [SerializeField]
    private UISprite expSprite;
    [SerializeField]
    private UISprite creditSprite;
    [SerializeField]
    private UISprite goldSprite;
    [SerializeField]
    private UILabel expLabel;
    [SerializeField]
    private UILabel creditLabel;
    [SerializeField]
    private UILabel goldLabel;
    [SerializeField]
    private int rightSideXPos;
    [SerializeField]
    private int iconLabelGapWidth;
    [SerializeField]
    private int rewardGapWidth;

    /// <summary>
    /// Set by SetData and read by OnPress to decide what a press does.
    /// </summary>
    private QuestInfo questInfo = null;

    public void SetData(QuestInfo _questInfo)
    {
        questInfo = _questInfo;
        bool isNew = questInfo.State == 1;
        bool isComplete = questInfo.State == 3;

        girlFaceTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + questInfo.Girlid.ToString()) as Texture;
        questTitleLabel.text = GameData.Instance.GetQuestTitle(questInfo.Questtype);

        // When the quest has a Max, the description text is used as a format string with Max
        // passed as its first argument.
        if (questInfo.HasMax)
            questTextLabel.text = string.Format(GameData.Instance.GetQuestDesc(questInfo.Questtype), questInfo.Max.ToString());
        else
            questTextLabel.text = GameData.Instance.GetQuestDesc(questInfo.Questtype);

        questProgressCurrentLabel.text = questInfo.Cur.ToString();
        questProgressMaxLabel.text = "/" + questInfo.Max.ToString();

        // Only one marker shows, and complete wins over new: state 3 shows completeLabel, state 1
        // shows newSprite, and any other state shows questIconSprite.
        completeLabel.enabled = isComplete;
        newSprite.enabled = isNew && !isComplete;
        questIconSprite.enabled = !isNew && !isComplete;

        SetReward(questInfo);
    }

    private void SetReward(QuestInfo questInfo)
    {
        List<UISprite> rewardSprites = new List<UISprite>();
        List<UILabel> rewardLabels = new List<UILabel>();

        expSprite.enabled = expLabel.enabled = questInfo.HasRewardXP;
        creditSprite.enabled = creditLabel.enabled = questInfo.HasRewardCr;
        goldSprite.enabled = goldLabel.enabled = questInfo.HasRewardCash;

        // The order in which rewards are added sets the layout order, so gold is placed rightmost,
        // then credit, then XP. Cash and credit use N0 for thousands separators with no decimals,
        // and XP is printed plain.
        if (questInfo.HasRewardCash)
        {
            goldLabel.text = questInfo.RewardCash.ToString("N0");
            rewardSprites.Add(goldSprite);
            rewardLabels.Add(goldLabel);
        }
        if (questInfo.HasRewardCr)
        {
            creditLabel.text = questInfo.RewardCr.ToString("N0");
            rewardSprites.Add(creditSprite);
            rewardLabels.Add(creditLabel);
        }
        if (questInfo.HasRewardXP)
        {
            expLabel.text = questInfo.RewardXP.ToString();
            rewardSprites.Add(expSprite);
            rewardLabels.Add(expLabel);
        }

        // A cursor walks left from rightSideXPos. Each label is placed at the cursor, then the
        // cursor moves left by the label width plus iconLabelGapWidth to place the icon, then by
        // the icon width plus rewardGapWidth. Example: with a start of 300, label width 40, gap 5,
        // icon width 20 and reward gap 10, the label sits at 300, the icon at 255 and the next
        // label at 225.
        int posX = rightSideXPos;
        for (int i = 0; i < rewardSprites.Count; i++)
        {
            rewardLabels[i].transform.localPosition = new Vector3(posX, rewardLabels[i].transform.localPosition.y, rewardLabels[i].transform.localPosition.z);
            posX -= rewardLabels[i].width + iconLabelGapWidth;
            rewardSprites[i].transform.localPosition = new Vector3(posX, rewardSprites[i].transform.localPosition.y, rewardSprites[i].transform.localPosition.z);
            posX -= rewardSprites[i].width + rewardGapWidth;
        }
    }

    private void OnPress(bool isPressed)
    {
        // Presses are ignored while this component is disabled.
        if (enabled == false)
            return;

        if (questInfo.State == 3) // 완료한
        {
            if (isPressed)
                PopupManager.GetInstance().AddQuestCompletePopup(questInfo);
        }
        else if (!questPopupPanel.enabled && isPressed)
        {
            // Reparenting uiObject makes it draw in the popup panel, and MarkParentAsChanged makes
            // NGUI widgets below recompute their panel after the move.
            questPopupPanel.enabled = true;
            uiObject.transform.parent = questPopupPanel.transform;
            NGUITools.MarkParentAsChanged(gameObject);

            if (questInfo.State == 1) // new라면
            {
                // Only the marker is hidden on press; the state-2 request waits for the release.
                newSprite.enabled = false;
            }
        }
        else if(questPopupPanel.enabled && !isPressed)
        {
            questPopupPanel.enabled = false;
            uiObject.transform.parent = transform;
            NGUITools.MarkParentAsChanged(gameObject);

            if (questInfo.State == 1) // new라면
            {
                // Sends a copy of the quest with state 2 and starts the loading dialog with a
                // 10-second value and a callback that calls NetworkTimeout(false).
                MsgSetQuestStateReq req = MsgSetQuestStateReq.CreateBuilder()
                    .SetQuestInfo(questInfo.ToBuilder().SetState(2).Build()).Build();
                Session.Instance._.Send(req);
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(false); }, null);
            }
        }

    }
}
