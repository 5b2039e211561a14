/*
 * Shows the items received from a store purchase as a horizontal row of cells in a scroll view,
 * can offer a repeat purchase, and lets the player share an achievement on Facebook or Twitter for
 * a bonus. SetPopup builds the cells and hides the repurchase button. ThisisAbleToPurchaseAgain
 * then shows that button and records the store item that OnClickRePurchase buys. SetSocialData
 * loads the achievement and its state, and both share coroutines need these before they do
 * anything. Closing, by the cancel button or the Escape key, is delayed by 0.1 s and passes the
 * stored skip flag to the completion callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using Facebook;

public class StoreResultPopup : Popup
{
    /// <summary>
    /// Set by ThisisAbleToPurchaseAgain and read by OnClickRePurchase. It stays -1 until
    /// ThisisAbleToPurchaseAgain runs.
    /// </summary>
    private int storeItemId = -1;

    [SerializeField] UIScrollView scrollView;
    /// <summary>
    /// Holds the cells created by InitScroll. They are destroyed and the list is cleared before
    /// each rebuild, so calling SetPopup again does not stack cells.
    /// </summary>
    List<StoreResultCell> cellList = new List<StoreResultCell>();

    private List<StoreResultCellData> itemData;

    private Action<bool> onComplete;

    /// <summary>
    /// Passed unchanged to onComplete when the popup closes.
    /// </summary>
    private bool isSkip;

    /// <summary>
    /// Shown in Start and hidden again in ClosePopup, but only when the main scene UI manager
    /// exists.
    /// </summary>
    private GameObject upperUICamera;
    private GameObject buttonObject;

    [SerializeField] GameObject socialObject;
    [SerializeField] UILabel fbValueLabel;
    [SerializeField] UILabel twValueLabel;
    [SerializeField] UITexture fbIconTexture;
    [SerializeField] UITexture twIconTexture;

    public void Start()
    {
        if(MainsceneUIManager.GetInstance() != null)
        {
            upperUICamera = MainsceneUIManager.GetInstance().GetUpperUICamera();
            upperUICamera.SetActive(true);
        }
    }

    /// <summary>
    /// Shifts every child panel by this popup's depth so they draw above it.
    /// GetComponentsInChildren also returns this object's own panel, so the final assignment puts
    /// that panel back at popupDepth after the loop shifted it. Example: with a popup depth of 10,
    /// a child at 2 becomes 12 and the root stays at 10.
    /// </summary>
    public void SetDepth()
    {
        var popupDepth = GetGameObject().GetComponent<UIPanel>().depth;
        var panelArray = transform.GetComponentsInChildren<UIPanel>();
        foreach(var panel in panelArray)
        {
            panel.depth += popupDepth;
        }
        GetComponent<UIPanel>().depth = popupDepth;
    }

    private void DestroyCellList()
    {
        foreach(var cell in cellList)
        {
            Destroy(cell.gameObject);
        }

        cellList.Clear();
    }

    private void InitScroll()
    {
        DestroyCellList();

        int initPos = 0;
        // Sorts the caller's list in place by sortOrder, so cells appear from left to right in
        // that order.
        itemData.Sort((StoreResultCellData a,StoreResultCellData b) => { return a.sortOrder.CompareTo(b.sortOrder); });

        // For two to four items, the first cell starts left of zero by half the row width so the
        // row is centred. Each later car cell moves the start 150 left and each other cell 145,
        // half of the 300 and 290 advance used below. Example: three car cells start at -300 and
        // land at -300, 0 and 300. A single item stays at 0, and five or more start at 0 and leave
        // positioning to the scroll view.
        if(itemData.Count > 1 && itemData.Count < 5)
        {
            for(int i=1 ; i < itemData.Count ; ++i)
            {
                if(itemData[i].carInfo != null)
                {
                    initPos -= 150;
                }
                else
                {
                    initPos -= 145;
                }
            }
        }



        for(int i=0 ; i < itemData.Count ; ++i)
        {
            // Each cell is parented to the scroll view with unit scale so that the offsets
            // computed here are used unchanged.
            GameObject obj = Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/StoreResultCell")) as GameObject;
            obj.transform.parent = scrollView.transform;
            obj.transform.localScale = Vector3.one;
            obj.transform.localPosition = new Vector3(initPos,0.0f,0.0f);
            var cell = obj.GetComponent<StoreResultCell>();
            // Car cells advance 300 and other cells 290, which matches the centring offsets above.
            if(itemData[i].carInfo != null)
            {
                initPos += 300;
                cell.SetData(itemData[i]);
            }
            else
            {
                initPos += 290;
                cell.SetData(itemData[i]);
            }
            cellList.Add(cell);
        }

        // Only a row long enough to scroll is reset to its start position.
        if(itemData.Count >= 5)
        {
            scrollView.ResetPosition();
        }
    }

    public void SetPopup(List<StoreResultCellData> itemData)
    {
        this.itemData = itemData;

        // Null data skips building cells, but the button below is still looked up and hidden.
        if(itemData != null)
        {
            InitScroll();
        }

        GameObject buttonObj = transform.FindChild("ButtonObject").gameObject;
        if(buttonObj != null)
        {
            buttonObject = buttonObj;
            // The repurchase button starts hidden; only ThisisAbleToPurchaseAgain shows it.
            buttonObject.SetActive(false);
        }
    }

    public void SetCompleteCallback(Action<bool> _onComplete,bool _isSkip)
    {
        isSkip = _isSkip;
        onComplete = _onComplete;
    }

    public void SetContext(string _context)
    {
        GetComponentInChildren<UILabel>().text = GameData.Instance.GetGameText("going_to_your_mail");
    }

    /// <summary>
    /// Needs SetPopup to have run first, because it uses the button found there. It labels the
    /// button with the sale price, records the item for OnClickRePurchase, and picks the message:
    /// the no-slot text when isFull is true, otherwise the standard result text.
    /// </summary>
    public void ThisisAbleToPurchaseAgain(int storeItemId, bool isFull = false)
    {       
        S_StoreItem item = GameData.Instance.GetStoreItem(storeItemId);

        if (GameData.Instance.user.UserInfo.Cash >= item.PriceCash)
        {
            buttonObject.SetActive(true);
            this.storeItemId = storeItemId;
        }

        buttonObject.SetActive(true);
        buttonObject.GetComponentInChildren<UILabel>().text = item.SalePrice.ToString();
        this.storeItemId = storeItemId;

       GetComponentInChildren<UILabel>().text = isFull ? GameData.Instance.GetGameText("no_slot_so_mail") : GameData.Instance.GetGameText("StoreResultPopup_Context");
    }
        
    /// <summary>
    /// The upper camera is hidden and the callback runs before Close. After that,
    /// Resources.UnloadUnusedAssets runs only when more than two entries carry car info, so three
    /// car cells trigger it and two do not.
    /// </summary>
    private void ClosePopup()
    {
        if(upperUICamera != null)
        {
            upperUICamera.SetActive(false);
        }

        if(null != onComplete)
        {
            onComplete(isSkip);
        }

        Close(true);

        int count = 0;
        for (int i = 0; itemData != null && i < itemData.Count; i++)
        {
            if (itemData[i] != null && itemData[i].carInfo != null)
            {
                count++;
            }
        }
        if (count > 2)
        {
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Shared by the cancel button and the Escape key so that ClosePopup is scheduled at most once.
    /// Invoke finds ClosePopup by its name string, so renaming that method stops the popup from
    /// closing.
    /// </summary>
    private bool isClosing = false;
    public void OnClickCancel()
    {
        if (isClosing == false)
        {
            isClosing = true;
            Invoke("ClosePopup", 0.1f);    
        }
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && isClosing == false)
        {
            isClosing = true;
            Invoke("ClosePopup", 0.1f);
        }
    }

    /// <summary>
    /// Buys the item recorded by ThisisAbleToPurchaseAgain again, but only when it has a cash
    /// price. Touches are swallowed, and a network loading dialog runs with a 10 s timeout that
    /// calls NetworkTimeout if no reply ends it first.
    /// </summary>
    void OnClickRePurchase()
    {
        S_StoreItem item = GameData.Instance.GetStoreItem(storeItemId);

        if (item.HasPriceCash)
        {
            LoadingDialog.Instance.SetSwallowTouch(true);
            Session.Instance._.Send(MsgBuyProductReq.CreateBuilder().SetStoreItemId(item.Id).SetBuycount(2).Build());
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK,
                                                10.0f,
                                                () => { GameData.Instance.NetworkTimeout(); });
        }
    }

    /// <summary>
    /// Both stay null until SetSocialData finds the achievement. The share handlers do nothing
    /// while either one is null.
    /// </summary>
    S_Achievement sAch = null;
    MyMemoryState achState = null;
    public void SetSocialData(int achID)
    {
        sAch = GameData.Instance.GetAchievement(achID);
        if(sAch != null)
        {
            achState = GameData.Instance.GetMyAchievement(sAch.Index);
            // The share panel appears only for achievements that are not yet stamped. Facebook and
            // Twitter show the same bonus amount and the same icon.
            if (achState.State != AssetFramework.MemoryStateType.MEMORY_STATE_STAMPED)
            {
                socialObject.SetActive(true);

                fbValueLabel.text = sAch.BonusValue.ToString("N0");
                twValueLabel.text = sAch.BonusValue.ToString("N0");
                fbIconTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + sAch.BonusIndex) as Texture;
                twIconTexture.mainTexture = ResourceManager.Instance.Load("Image/ItemIcon/" + sAch.BonusIndex) as Texture;
            }
        }
    }

    void OnClickShareFB()
    {
        if (sAch != null && achState != null)
        {
            // Stopping and restarting by name ends any share still waiting on login, so only one
            // runs at a time. The name must match the coroutine method, because Unity's
            // StopCoroutine with a string stops only coroutines that were started by name.
            StopCoroutine("IOnClickShareFB");
            StartCoroutine("IOnClickShareFB");
        }
    }

    void OnClickShareTW()
    {
        if (sAch != null && achState != null)
        {
            StopCoroutine("IOnClickShareTW");
            StartCoroutine("IOnClickShareTW");
        }
    }

    /// <summary>
    /// Waits one frame at a time for the SDK to initialize and then for a login with publishing
    /// permission. It then posts a feed story built from the achievement's SNS title, its filled-in
    /// description and its image.
    /// </summary>
    public IEnumerator IOnClickShareFB()
    {
        if (sAch != null && achState != null)
        {
            if (FB.IsInitialized == false)
            {
                FB.Init(delegate() { });
                while (FB.IsInitialized == false)
                {
                    yield return null;
                }
            }
            
            if (FB.IsLoggedIn == false)
            {
                bool bLogInCompleted = false;
                // On a failed login the coroutine is stopped by name. Without that, the wait loop
                // below would poll every frame forever.
                FB.Login("publish_actions", (FBResult result) =>
                {
                    if (result.Error != null)
                    { }
                    else
                    {
                        if (FB.IsLoggedIn)
                        {
                            bLogInCompleted = true;
                        }
                    }

                    if (bLogInCompleted == false)
                    {
                        PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                    , null	/*아이콘 타이틀*/
                                                                    , GameData.Instance.GetGameText("facebook_feed_failed")
                                                                    , GameData.Instance.GetGameText("popup_common_ok"));
                        StopCoroutine("IOnClickShareFB");
                    }
                });

                while (bLogInCompleted == false)
                {
                    yield return null;
                }
            }

            FB.Feed(
                string.Empty,
                "http://share.example/game",
                GameData.Instance.GetContentText(sAch.SnsTitle),
                " ",
                BuildFeedDescription(sAch),
                (sAch.HasSnsImage) ? sAch.SnsImage : GameData.Instance.GetGameText("achievement_share_default_image"),
                string.Empty,
                string.Empty,
                string.Empty,
                string.Empty,
                null,
                (FBResult result) =>
                {
                    LoadingDialog.Instance.EndLoad();
                    // A result whose text reports a cancellation counts as a failure, just like an
                    // error, so no reward is claimed.
                    if (result.Error != null || result.Text.Contains("\"cancelled\":true"))
                    {
                        PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                        , string.Empty	/*아이콘 타이틀*/
                                                                        , GameData.Instance.GetGameText("facebook_feed_failed")
                                                                        , GameData.Instance.GetGameText("popup_common_ok"));
                    }
                    else
                    {
                        // The reward is requested only when the achievement is in the confirmed
                        // state. The request carries this achievement's id and marks Facebook as
                        // the source, and the loading dialog waits up to 10 s for the reply.
                        if (achState != null && achState.State == AssetFramework.MemoryStateType.MEMORY_STATE_CONFIRMED)
                        {
                            PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                        , null	/*아이콘 타이틀*/
                                                                        , GameData.Instance.GetGameText("facebook_feed_succeeded")
                                                                        , GameData.Instance.GetGameText("popup_common_ok"));

                            Session.Instance._.Send(MsgGetMemoryRewardReq.CreateBuilder().SetMyMemorySet(MyMemorySet.CreateBuilder().AddMemory(MyMemoryState.CreateBuilder().SetId(achState.Id).Build()).Build()).SetNtype((int)GameData.GameMessageType.FACEBOOK).Build());

                            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(); });
                        }
                    }
                }
            );
        }
    }

    /// <summary>
    /// The Twitter listeners are registered only while the static init flag is false, and they stay
    /// attached after that. They reach the popup through the static twitterPopup field, which each
    /// run sets to this instance so that events go to the latest popup.
    /// </summary>
    public IEnumerator IOnClickShareTW()
    {
        if(sAch != null && achState != null)
        {
            twitterPopup = this;
            if (bTwitterInit == false)
            {
                SPTwitter.instance.addEventListener("twitter_inited", delegate()
                {
                    bTwitterInit = true;
                    if (SPTwitter.instance.IsAuthed)
                    {
                        bTwitterAuthenticate = true;
                    }
                });

                SPTwitter.instance.addEventListener("authentication_succeeded", delegate()
                {
                    bTwitterAuthenticate = true;
                });

                // Stopping the coroutine here is what ends the authentication wait loop below.
                SPTwitter.instance.addEventListener("authentication_failed", delegate()
                {
                    PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                , null	/*아이콘 타이틀*/
                                                                , GameData.Instance.GetGameText("twitter_feed_failed")
                                                                , GameData.Instance.GetGameText("popup_common_ok"));
                    bTwitterAuthenticate = false;
                    twitterPopup.StopCoroutine("IOnClickShareTW");
                });

                SPTwitter.instance.addEventListener("post_succeeded", delegate()
                {
                    if (twitterPopup.achState != null && twitterPopup.achState.State == AssetFramework.MemoryStateType.MEMORY_STATE_CONFIRMED)
                    {
                        PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                    , null	/*아이콘 타이틀*/
                                                                    , GameData.Instance.GetGameText("twitter_feed_succeeded")
                                                                    , GameData.Instance.GetGameText("popup_common_ok"));

                        Session.Instance._.Send(MsgGetMemoryRewardReq.CreateBuilder().SetMyMemorySet(MyMemorySet.CreateBuilder().AddMemory(MyMemoryState.CreateBuilder().SetId(twitterPopup.achState.Id).Build()).Build()).SetNtype((int)GameData.GameMessageType.TWITTER).Build());

                        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(); });
                    }
                });

                SPTwitter.instance.addEventListener("post_failed", delegate()
                {
                    PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                , null	/*아이콘 타이틀*/
                                                                , GameData.Instance.GetGameText("twitter_feed_failed")
                                                                , GameData.Instance.GetGameText("popup_common_ok"));
                });

                SPTwitter.instance.Init();

                while (bTwitterInit == false)
                {
                    yield return null;
                }
            }

            if (bTwitterAuthenticate == false)
            {
                SPTwitter.instance.AuthenticateUser();

                while (bTwitterAuthenticate == false)
                {
                    yield return null;
                }
            }

            yield return null;

            // The 5 s timeout covers the image download. If it expires, the coroutine is stopped
            // before posting and a failure popup is shown.
            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK
                                        , 5.0f
                                        , delegate()
                                        {
                                            StopCoroutine("IOnClickShareTW");
                                            PopupManager.GetInstance().AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE.ICON
                                                                                            , null	/*아이콘 타이틀*/
                                                                                            , GameData.Instance.GetGameText("twitter_feed_failed")
                                                                                            , GameData.Instance.GetGameText("popup_common_ok"));
                                        });

            // Uses the achievement's own image, or else the default image address from game text.
            // The downloaded texture is attached to the post.
            string imageURL = (sAch.HasSnsImage) ? sAch.SnsImage : GameData.Instance.GetGameText("achievement_share_default_image");
            WWW www = new WWW(imageURL);
            while (www.isDone == false)
            {
                yield return null;
            }

            LoadingDialog.Instance.EndLoad();

            string caption = GameData.Instance.GetContentText(sAch.SnsTitle);
            string description = BuildFeedDescription(sAch);
            string postMsg = caption + "\n" + description;

            SPTwitter.instance.Post(postMsg, www.texture);
        }
    }

    /// <summary>
    /// Fills in the description template by checking which of {0:s} and {1:s} it contains. With
    /// both, Value1 and Value2 fill them. With one, Value1 is used when the achievement has it,
    /// otherwise Value2, passed as the only argument. With neither, the template is returned
    /// unchanged. Example: "Won {0:s} races" with Value1 5 gives "Won 5 races".
    /// </summary>
    string BuildFeedDescription(S_Achievement sAch)
    {
        string template = GameData.Instance.GetContentText(sAch.SnsDesc);
        int placeholderCount = 0;
        placeholderCount += (template.Contains("{0:s}")) ? 1 : 0;
        placeholderCount += (template.Contains("{1:s}")) ? 1 : 0;
        if(placeholderCount == 2)
        {
            return string.Format(template,sAch.Value1.ToString(),sAch.Value2.ToString());
        }
        else if(placeholderCount == 1)
        {
            if (sAch.HasValue1)
            {
                return string.Format(template,sAch.Value1.ToString());
            }

            return string.Format(template, sAch.Value2.ToString());
        }

        return template;
    }

    /// <summary>
    /// These are static so that Twitter initialization and login state carry over between popup
    /// instances, and the listeners registered once keep using them.
    /// </summary>
    static bool bTwitterInit = false;
    static bool bTwitterAuthenticate = false;
    static StoreResultPopup twitterPopup = null;
}
