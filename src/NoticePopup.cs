/*
 * Shows a notice image downloaded from a URL, in one of two modes, and the click handlers check
 * them in this order. After SetData(NoticeContent), the popup shows a "don't open again" option
 * and an optional action button. Closing it saves the reopen choice and either moves on to the
 * next notice or finishes the notice sequence. After SetData(url, callback), the action button is
 * shown and the buttons report true or false through the callback. If neither SetData was called,
 * the cancel and action handlers do nothing, not even close.
 */
using UnityEngine;
using System;
using System.Collections;

public class NoticePopup : Popup
{
    [SerializeField]
    UILabel reopenLabel;

    [SerializeField]
    UILabel actionButtonLabel;

    [SerializeField]
    UITexture noticeImageTexture;

    [SerializeField]
    GameObject actionButton;

    [SerializeField]
    public GameObject check;

    [SerializeField]
    public GameObject reopenButton;

    bool isReopen;

    Action<bool> callback;

    NoticeContent noticeContent;

    // Use this for initialization
	void Start ()
    {
        actionButtonLabel.text = GameData.Instance.GetGameText("notice_popup_action_button");
	}

    void SetActiveReopen(bool isActive)
    {
        reopenButton.SetActive(isActive);
        reopenLabel.gameObject.SetActive(isActive);
    }

    void SetActiveAction(bool isActive)
    {
        actionButton.SetActive(isActive);
    }

    /// <summary>
    /// Besides the base back behaviour, this clears GameData's IsFirstNoticePopup flag.
    /// </summary>
    public override void OnClickBackButton()
    {
        base.OnClickBackButton();
        GameData.Instance.IsFirstNoticePopup = false;
    }

    public void SetDepth()
    {
        // Each panel below the root, the root included, is offset by the root's depth. The root is
        // then set back to that depth, so only the child panels move.
        int depth = GetGameObject().GetComponent<UIPanel>().depth;

        foreach (UIPanel panelChild in transform.GetComponentsInChildren<UIPanel>())
        {
            panelChild.depth += depth;
        }

        GetComponent<UIPanel>().depth = depth;

        if (GameData.Instance.tutorialStep == GameData.TutorialStep.ShopToComplete)
        {
            TextTutorialManager.GetInstance().SetActiveTouch(true);
        }
    }

    public void SetData(NoticeContent _noticeContent)
    {
        noticeContent = _noticeContent;

        // SetReopen and SetAction both read noticeContent, so the field has to be assigned first.
        SetReopen((EnumNoticeReopen)noticeContent.ReopenType);
        SetAction((EnumNoticeAction)noticeContent.ActionType, noticeContent.StoreTab);

        StartCoroutine(LoadImage(noticeContent.Url));
    }

    /// <summary>
    /// In this mode SetReopen is not called, so the reopen controls keep whatever state the prefab
    /// gives them.
    /// </summary>
    public void SetData(string imageURL, Action<bool> _bCallback)
    {
        callback = _bCallback;

        SetActiveAction(true);

        StartCoroutine(LoadImage(imageURL));
    }

    void SetReopen(EnumNoticeReopen _noticeReopenType)
    {
        // Each known reopen period puts its own text in the label. Any other type hides the reopen
        // button and its label.
        switch ((EnumNoticeReopen)noticeContent.ReopenType)
        {
            case EnumNoticeReopen.TWO_DAYS:
                reopenLabel.text = GameData.Instance.GetGameText("notice_popup_reviewing_day");
                break;
            case EnumNoticeReopen.ONE_WEEK:
                reopenLabel.text = GameData.Instance.GetGameText("notice_popup_reviewing_week");
                break;
            case EnumNoticeReopen.NEVEROPEN:
                reopenLabel.text = GameData.Instance.GetGameText("notice_popup_reviewing_forever");
                break;
            default:
                SetActiveReopen(false);
                break;
        }
    }
	
    void SetAction(EnumNoticeAction _noticeActionType, int _page)
    {
        switch ((EnumNoticeAction)noticeContent.ActionType)
        {
            case EnumNoticeAction.NONE:
                // Only NONE hides the action button. The other action types leave it visible and
                // are handled when clicked, in MoveAction.
                SetActiveAction(false);
                break;
            case EnumNoticeAction.STORE_PAGE:
                break;
            case EnumNoticeAction.OPTION:
                break;
            case EnumNoticeAction.FRIEND:
                break;
            case EnumNoticeAction.MAIL:
                break;
            case EnumNoticeAction.WEB_PAGE:
                break;
        }
    }

    public void SaveReopen()
    {
        if (false == isReopen) //< 다시 열지 않기가 체크되지 않았다면
        {
            return;
        }

        // The choice is saved only when a reopen period is set, and NONE never saves.
        EnumNoticeReopen noticeReopenType = (EnumNoticeReopen)noticeContent.ReopenType;
        switch (noticeReopenType)
        {
            case EnumNoticeReopen.NONE:
                break;
            default:
                GameData.Instance.SaveNoticeReopen(noticeContent);
                break;
        }
    }

    public void MoveAction()
    {
        switch ((EnumNoticeAction)noticeContent.ActionType)
        {
            case EnumNoticeAction.NONE:
                break;
            case EnumNoticeAction.STORE_PAGE:
                // The store opens on the tab stored in the notice's StoreTab.
                PopupManager.GetInstance().AddStorePopup(noticeContent.StoreTab, false);
                break;
            case EnumNoticeAction.OPTION:
                PopupManager.GetInstance().AddOptionPopup(true);
                break;
            case EnumNoticeAction.FRIEND:
                PopupManager.GetInstance().AddFriendListPopup();
                break;
            case EnumNoticeAction.MAIL:
                PopupManager.GetInstance().AddMailPopup();
                break;
            case EnumNoticeAction.WEB_PAGE:
                // WEB_PAGE opens LinkUrl outside the app. This is separate from Url, which is only
                // used for the image.
                Application.OpenURL(noticeContent.LinkUrl);
                break;
        }

    }

    public void OnClickCancel()
    {
        if (null != noticeContent)
        {
            // The reopen choice is saved before closing. NextNoticePopup then lets GameData
            // continue with the following notice.
            SaveReopen();
            Close();
            GameData.Instance.NextNoticePopup();
        }        
        else if (null != callback)
        {
            callback(false);
            Close();
        }
    }

    public void OnClickAction()
    {
        if (null != noticeContent)
        {
            // Unlike cancel, the action ends the notice sequence with FinishNoticePopup and does
            // not advance to the next notice. The target popup is opened before this one closes.
            GameData.Instance.FinishNoticePopup();

            SaveReopen();
            MoveAction();

            Close();
        }
        else if (null != callback)
        {
            callback(true);
            Close();
        }
    }

    public void OnClickReopen()
    {
        // isReopen starts false, so the first click turns it on and shows the check mark.
        isReopen = !isReopen;
        check.SetActive(isReopen);
    }

    IEnumerator LoadImage(string imageUrl)
    {
        while (true)
        {
            WWW www = new WWW(imageUrl);
            yield return www;

            // If the download fails, the coroutine ends and the texture stays as it was.
            if (null != www.error)
            {
                yield break;
            }

            // The widget is resized to the downloaded image's pixel size. Both paths break out, so
            // the loop body runs once.
            Texture2D loadedTexture = www.textureNonReadable;
            noticeImageTexture.mainTexture = loadedTexture;
            noticeImageTexture.width = loadedTexture.width;
            noticeImageTexture.height = loadedTexture.height;

            yield break;
        }

    }

}
