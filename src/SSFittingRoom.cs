/*
 * Runs the screen for one girl, in two tabs: a profile and an item inventory. From it the player
 * can equip, unequip and sell her items, buy more inventory slots, toggle her special-dress
 * visibility and view a rotated portrait that can be pinch-zoomed. Enter reads the girl ID from
 * GameData, builds her two UIGirl models in InitGirl, then runs ISetData to fill the six worn
 * slots, the inventory grid, the profile window and the background. Every change is sent to the
 * server under a loading dialog. The onGirldataChange event, subscribed in Enter and removed in
 * Exit, then rebuilds the screen through ISetData and restores the selection and scroll.
 * currentGirlItemInfo is shared state: it is the item shown in the detail pane and the target of
 * the equip, unequip and sell buttons.
 */
#pragma warning disable 168
#pragma warning disable 219
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The SubScene lifecycle runs Enter, then OnFinishSceneTransition, then Exit. OnClickSlot,
/// OnClickInvenSlot and OnClickBack are handed to other components as method-name strings, so
/// renaming them without updating those strings silently breaks the clicks.
/// </summary>
public class SSFittingRoom : SubScene
{
    /// <summary>
    /// Root of the visible UI. IShowGirlExpansionResult hides it during the expansion sequence, and
    /// ISetData parents the room background prefab under it so the two show and hide together.
    /// </summary>
    [SerializeField] private GameObject uiObject;
	
    /// <summary>
    /// Flat background texture. It is enabled for girls who are not limit-expanded and disabled
    /// while a room prefab background is in use.
    /// </summary>
    [SerializeField] private UITexture backgroundTexture;
	
	
    /// <summary>
    /// Parent of the draggable UIGirl. Its TweenPosition slides together with the info window in
    /// SetInfoWindowPos.
    /// </summary>
    [SerializeField] private GameObject girlObject;
    /// <summary>
    /// The from and to positions of this object's TweenPosition are the right and left resting
    /// places that SetInfoWindowPos uses.
    /// </summary>
    [SerializeField] private GameObject infoWindow;

    [SerializeField] private GameObject fittingRoomObject;
    [SerializeField] private GameObject profileTabOnObject;
    [SerializeField] private GameObject profileTabOffObject;
    [SerializeField] private GameObject inventoryTabOnObject;
    [SerializeField] private GameObject inventoryTabOffObject;
    /// <summary>
    /// Index order is fixed and shared by InitSlot, SetSlotData and ISetData: 0 normal dress, 1
    /// special dress, 2 to 5 accessories one to four. Several loops call methods on every entry, so
    /// all six must be filled before use.
    /// </summary>
    [SerializeField] private FittingRoomGirlSlot[] slotArray = new FittingRoomGirlSlot[6];
    [SerializeField] private GameObject slotObject;
    /// <summary>
    /// Shows eye_open or eye_close depending on the girl's SpecialDressVisibleCheck flag.
    /// </summary>
    [SerializeField] private UISprite showSpecialDressSprite;

    [SerializeField] private GameObject profileWindow;
    [SerializeField] private UILabel nameLabel;
    [SerializeField] private GirlRarityBar girlRarityBar;
    [SerializeField] private UILabel ageLabel;
    [SerializeField] private UILabel jobLabel;
    [SerializeField] private UILabel stateLabel;
    [SerializeField] private EmotionButton emotionButton;
    [SerializeField] private HeartGauge heartGauge;
    [SerializeField] private GirlBonusDesc girlBonusDesc;
    [SerializeField] private UILabel heightLabel;
    [SerializeField] private UILabel weightLabel;
    [SerializeField] private UILabel bodyLabel;
    [SerializeField] private UILabel birthLabel;
    [SerializeField] private UILabel descLabel;
    [SerializeField] private UILabel achievementLabel;
    [SerializeField] private UISprite achievementSprite;
    /// <summary>
    /// Exactly one of these three buttons is left active by SetGirlInfoWindow: lock, max or
    /// enabled.
    /// </summary>
    [SerializeField] private GameObject expansionEnabledButton;
    [SerializeField] private GameObject expansionMaxButton;
    [SerializeField] private GameObject expansionLockButton;

    [SerializeField] private GameObject inventoryWindow;
    [SerializeField] private UIScrollView scrollView;
    [SerializeField] private UIButtonToggleGroup toggleGroup;
    [SerializeField] private GameObject itemInfoWindow;
    [SerializeField] private UITexture itemTexture;
    [SerializeField] private UISprite slotIconSprite;
    [SerializeField] private UILabel itemNameLabel;
    [SerializeField] private UILabel itemDescLabel;
    [SerializeField] private UILabel itemBonusDetailLabel;
    [SerializeField] private UILabel itemBonusLabel;
    [SerializeField] private GameObject equipButton;
    [SerializeField] private GameObject unequipButton;
    [SerializeField] private GameObject sellButton;
    [SerializeField] private UILabel sellPriceLabel;
    [SerializeField] private GameObject cannotSellButton;

    /// <summary>
    /// Shown only in PORTRAIT mode, where the fitting-room content is hidden.
    /// </summary>
    [SerializeField] private GameObject portraitObject;
    /// <summary>
    /// The portrait UIGirl is created under this scroll view, and pinch zoom resets its position.
    /// </summary>
    [SerializeField] private UIScrollView portraitScrollView;

    /// <summary>
    /// Instantiated room prefab. Its name is set to the prefab name so ISetData can skip reloading
    /// when the same girl's room is already shown.
    /// </summary>
    private GameObject backgroundObject;

    /// <summary>
    /// Stays -1 until Enter copies it from GameData. Girl-specific loading is guarded by girlID
    /// &gt; 0.
    /// </summary>
    private int girlID = -1;

    private TYPE type;

    private INFO_TYPE infoType;

    /// <summary>
    /// All inventory grid entries: real items, empty placeholders and at most one ADD_SLOT entry.
    /// The list order after sorting decides the on-screen layout.
    /// </summary>
    private List<FittingRoomInvenSlot> invenSlotList = new List<FittingRoomInvenSlot>();
    private SORTTYPE sortType;
    private UIGirl uiGirl;
    private UIGirl portraitGirl;
    /// <summary>
    /// Item shown in the detail pane and acted on by equip, unequip and sell. It is cleared when
    /// the profile tab opens and reset by every SetInvenWindow call.
    /// </summary>
    private GirlItemInfo currentGirlItemInfo;
    /// <summary>
    /// Item ID of the last equip request. OnGirldataChange reads it to play the accessory effect
    /// once and then resets it to -1.
    /// </summary>
    private long equipReqItemID = -1;
    /// <summary>
    /// Tracks whether the info window sits at its tween "to" position. The tab handlers read it to
    /// decide whether to slide the window back.
    /// </summary>
    private bool isInfoWindowLeft;
    /// <summary>
    /// Held in a field so the confirm callback can close the slot-expansion popup before sending
    /// the request.
    /// </summary>
    private Popup newPopup;

    public enum TYPE
    {
        FITTING_ROOM = 0,
        PORTRAIT
    }

    public enum INFO_TYPE
    {
        PROFILE = 0,
        INVENTORY
    }

    /// <summary>
    /// OnSortToggle casts the toggle index straight to this enum, so the value order must match the
    /// order of the sort toggles.
    /// </summary>
    public enum SORTTYPE
    {
        GAINTIME = 0,
        CATEGORY
    }

    /// <summary>
    /// The hardware back key follows the same path as the on-screen back button.
    /// </summary>
    public override void OnClickAndroidBackButton()
    {
        OnClickBack();
    }

    /// <summary>
    /// Setup order matters. The models are built first, then ISetData creates the slots and grid,
    /// and only after that are the tab, sort and preselection applied, because those steps look up
    /// slots that must already exist.
    /// </summary>
    public override IEnumerator Enter(SubSceneParameter param = null)
    {
        // Must stay paired with the removal in Exit, or a later data change would call into a
        // destroyed scene.
        GameEvent.Instance.onGirldataChange += OnGirldataChange;

        MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
        // The currency panel's back button calls OnClickBack on this object by name.
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

        girlID = GameData.Instance.fittingRoomGirlID;
        // Takes the requested girl ID and resets the shared field to -1, so the request applies to
        // this entry only.
        GameData.Instance.fittingRoomGirlID = -1;

        INFO_TYPE startTabType = INFO_TYPE.PROFILE;
        long startSelectGirlItemID = -1;

        if (param != null)
        {
            // A direct cast. A parameter of another SubSceneParameter subtype throws
            // InvalidCastException instead of falling back to the defaults.
            SSFittingRoomParam ssCollectionParam = (SSFittingRoomParam)param;

            if (ssCollectionParam != null)
            {
                startTabType = ssCollectionParam.startTabType;
                startSelectGirlItemID = ssCollectionParam.selectGirlItemID;
            }
        }

        // Started by name so that StopCoroutine("InitGirl") in Exit can stop it; Unity's string
        // stop only works on coroutines started with a string.
        yield return StartCoroutine("InitGirl");
        // Runs on the GameData object rather than this component, so stopping this component's
        // coroutines does not stop it.
        yield return GameData.Instance.StartCoroutine(ISetData());

        SetType(TYPE.FITTING_ROOM, false);
        SetInfoType(startTabType);
        // ISetData has already sorted with the default GAINTIME value. This call sets the sort
        // type explicitly and repositions the grid again.
        SetSortType(SORTTYPE.GAINTIME);

        // Preselection goes through the click handlers, so a found item also switches to the
        // inventory tab and fills the detail pane. An ID that matches nothing is ignored.
        if (startSelectGirlItemID > -1)
        {
            SelectSlotByGirlItemID(startSelectGirlItemID);
        }

        // The window is placed without animation: limit-expanded girls start with the window at
        // its tween "to" (left) position, all others at "from".
        if (GameData.Instance.GetIsGirlLimitExpanded(girlID))
        {
            SetInfoWindowPos(true, false);
        }
        else
        {
            SetInfoWindowPos(false, false);
        }
    }

    public override IEnumerator OnFinishSceneTransition()
    {
        // This tutorial step advances from state 3 to state 5 after showing its text. Update then
        // waits for a touch while the state is 5 to finish the step.
        if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_FITTINGROOM_CHANGEDRESSGUIDE && GameData.Instance.tutorialState == 3)
        {
            GameData.Instance.tutorialState = 5;
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_ChangeDress_Title_4"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Context_4"), GameData.Instance.GetContentText("Tutorial_ChangeDress_Action_4"), new Vector3(0f, 0f, 0f));
            TextTutorialManager.GetInstance().PlayTutorial(1f);
        }

        // Set on arrival and reset to kNop in Exit.
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.kMainScene);

        yield return null;
    }

    public override void Exit()
    {
        GameEvent.Instance.onGirldataChange -= OnGirldataChange;
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.kNop);

        // Stops a model load that may still be running, so no model is created after the scene has
        // left.
        StopCoroutine("InitGirl");

        if (uiGirl != null)
        {
            Destroy(uiGirl.gameObject);
            uiGirl = null;
        }

        if (portraitGirl != null)
        {
            Destroy(portraitGirl.gameObject);
            portraitGirl = null;
        }
    }

    /// <summary>
    /// Public entry for the limit-expansion answer. The sequence runs as a coroutine on this
    /// component.
    /// </summary>
    public void ShowGirlExpansionResult(MsgGirlRarityExpandAns msg)
    {
        StartCoroutine(IShowGirlExpansionResult(msg));
    }
	
    /// <summary>
    /// Result 1 is treated as success; any other value only shows an error popup with the raw code.
    /// On success it hides the UI, blocks back and touches, waits for the effect popup to close,
    /// runs the promotion script with a result popup, then restores everything.
    /// </summary>
    private IEnumerator IShowGirlExpansionResult(MsgGirlRarityExpandAns msg)
    {
        if (msg != null)
        {
            if (msg.Result != 1)
            {
                PopupManager.GetInstance().AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", "error : " + msg.Result.ToString(), "OK");
            }
            else
            {
                uiObject.SetActive(false);
                // Remembers the texture state so it can be restored once the sequence ends.
                // Forcing it on here gives the effect a background while uiObject is hidden.
                bool backgroundTextureEnabled = backgroundTexture.enabled;
                backgroundTexture.enabled = true;
                GameData.Instance.ignoreBackButton = true;
                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(true);

                // The effect popup's close callback clears this flag; the loop below polls it once
                // per frame.
                bool bWait = true;

                Popup effectPopup = PopupManager.GetInstance().AddGirlLimitExpansionEffectPopup(msg.GirlInfo.Girlid);
                effectPopup.closeCallback = delegate(Popup Popup)
                {
                    bWait = false;
                };

                while (bWait)
                {
                    yield return null;
                }

                backgroundTexture.enabled = true;

                ScriptManager.Instance.LoadGirlScript(msg.GirlInfo.Girlid, "Event_GirlPromotion", true);
                ScriptManager.Instance.RunScript();
                ScriptManager.Instance.SetSwallowTouch(true);

                Popup popup = null;
                // Shows the rarity step ending at the new value; for example, a returned Rarity of
                // 4 shows 3 to 4.
                popup = PopupManager.GetInstance().AddGirlExpansionResultPopup(msg.GirlInfo.Girlid, msg.GirlInfo.Rarity - 1, msg.GirlInfo.Rarity);

                // The result popup stays open for as long as the script runs, then is closed after
                // the ScriptManager reset.
                while (ScriptManager.Instance.IsProcessing)
                {
                    yield return null;
                }

                ScriptManager.Instance.Reset();

                if (popup != null)
                {
                    popup.Close(true);
                }

                // Restores what was changed at the start, including the texture flag saved before
                // the sequence.
                uiObject.SetActive(true);
                backgroundTexture.enabled = backgroundTextureEnabled;
                GameData.Instance.ignoreBackButton = false;
                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBlockTouch(false);

                GameData.Instance.notifyListener.SelectiveNotify(ServerNotifyListener.NOTISELECTOR.NS_COLLECTION);
            }
        }
    }

    /// <summary>
    /// Destroys every inventory entry's GameObject and empties the list. Unity delays the actual
    /// destruction until the end of the frame.
    /// </summary>
    private void DeleteInvenSlot()
    {
        foreach (FittingRoomInvenSlot invenSlot in invenSlotList)
        {
            Destroy(invenSlot.gameObject);
        }

        invenSlotList.Clear();
    }

    /// <summary>
    /// Handles a data change: it ends the loading dialog, rebuilds the screen and re-selects the
    /// item that was in the detail pane, searching first the worn slots and then the inventory. The
    /// scroll position is restored afterwards.
    /// </summary>
    private void OnGirldataChange()
    {
        LoadingDialog.Instance.EndLoad();
        // Captured before the rebuild, because RearrangeSlotPosition resets the scroll view to its
        // start.
        float beforeScrollValue = scrollView.verticalScrollBar.value;

        // Not awaited. A Unity coroutine runs synchronously up to its first yield, so the slots
        // and grid are already rebuilt before the next lines run; only the background load can
        // finish later.
        GameData.Instance.StartCoroutine(ISetData());

        UnselectAllSlot();
        UnselectAllInvenSlot();

        // Stays null if the item no longer exists, for example after a sale, which leaves the
        // detail pane empty.
        GirlItemInfo selectGirlItemInfo = null;

        if (currentGirlItemInfo != null)
        {
            foreach (FittingRoomGirlSlot fittingRoomGirlSlot in slotArray)
            {
                GirlItemInfo girlItemInfo = fittingRoomGirlSlot.GetGirlItemInfo();

                if (girlItemInfo != null)
                {
                    // The rebuilt slots hold info fetched again from GameData, so matching is by
                    // ItemId rather than by reference. A freshly equipped item is found among the
                    // worn slots, because InitInvenSlot skips equipped items.
                    if (girlItemInfo.ItemId == currentGirlItemInfo.ItemId)
                    {
                        fittingRoomGirlSlot.SetSelect(true);
                        selectGirlItemInfo = girlItemInfo;
                    }
                }
            }

            foreach (FittingRoomInvenSlot fittingRoomInvenSlot in invenSlotList)
            {
                GirlItemInfo girlItemInfo = fittingRoomInvenSlot.GetGirlItemInfo();

                if (girlItemInfo != null)
                {
                    if (girlItemInfo.ItemId == currentGirlItemInfo.ItemId)
                    {
                        fittingRoomInvenSlot.SetSelect(true);
                        selectGirlItemInfo = girlItemInfo;
                    }
                }
            }
        }

        // Also resets currentGirlItemInfo to the match, or to null if nothing matched.
        SetInvenWindow(selectGirlItemInfo);
        scrollView.verticalScrollBar.value = beforeScrollValue;

        // Runs only after an equip request. Only an item whose static Category is 2 gets the
        // accessory refresh and effect. equipReqItemID is cleared in every case, so the effect
        // plays at most once per request.
        if (equipReqItemID > -1)
        {
            GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(equipReqItemID);

            if (girlItemInfo != null)
            {
                S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);

                if (sGirlItemInfo != null)
                {
                    if (sGirlItemInfo.Category == 2)
                    {
                        uiGirl.SetAccessaryByGirlInfo(null);
                        uiGirl.ShowEffectOnAccessory(sGirlItemInfo.Id);
                    }
                }
            }

            equipReqItemID = -1;
        }
    }

    /// <summary>
    /// Creates the six worn-slot objects once. If any entry is already non-null it returns at once,
    /// so repeated ISetData calls never add duplicates.
    /// </summary>
    private void InitSlot()
    {
        foreach (FittingRoomGirlSlot fittingRoomGirlSlot in slotArray)
        {
            if (fittingRoomGirlSlot != null)
            {
                return;
            }
        }

        // Slots are stacked 104 units apart at x 580: y is 228, 124, 20, -84, -188 and -292 for
        // indices 0 to 5.
        int initY = 228;

        for (int i = 0; i < slotArray.Length; i++)
        {
            // If the prefab fails to load, that array entry stays null.
            UnityEngine.Object fittingRoomGirlSlotObject = ResourceManager.Instance.Load("Prefabs/UI/Main/FittingRoomGirlSlot");

            if (fittingRoomGirlSlotObject != null)
            {
                GameObject fittingRoomGirlSlot = Instantiate(fittingRoomGirlSlotObject) as GameObject;
                fittingRoomGirlSlot.transform.parent = slotObject.transform;
                fittingRoomGirlSlot.transform.localScale = Vector3.one;
                fittingRoomGirlSlot.transform.localPosition = new Vector3(580f, initY, 0);
                initY -= 104;
                FittingRoomGirlSlot fittingRoomGirlSlotComponent = fittingRoomGirlSlot.GetComponent<FittingRoomGirlSlot>();
                FittingRoomGirlSlot.SLOT_TYPE slotType = FittingRoomGirlSlot.SLOT_TYPE.NORMAL_DRESS;

                // This index-to-type mapping must match the index-to-field mapping in SetSlotData
                // and ISetData.
                switch (i)
                {
                    case 0:
                        slotType = FittingRoomGirlSlot.SLOT_TYPE.NORMAL_DRESS;
                        break;

                    case 1:
                        slotType = FittingRoomGirlSlot.SLOT_TYPE.SPECIAL_DRESS;
                        break;

                    case 2:
                        slotType = FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY1;
                        break;

                    case 3:
                        slotType = FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY2;
                        break;

                    case 4:
                        slotType = FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY3;
                        break;

                    case 5:
                        slotType = FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY4;
                        break;
                }

                // Clicks come back to OnClickSlot on this object, with the slot's GameObject as
                // the argument.
                fittingRoomGirlSlotComponent.SetData(slotType, gameObject, "OnClickSlot");
                slotArray[i] = fittingRoomGirlSlotComponent;
            }
        }
    }

    /// <summary>
    /// Writes the girl's currently worn item IDs into the six slots using the fixed index mapping.
    /// It does nothing when the girl is not found.
    /// </summary>
    private void SetSlotData()
    {
        MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

        if (myGirlInfo != null)
        {
            for (int i = 0; i < slotArray.Length; i++)
            {
                long girlItemID = -1;

                switch (i)
                {
                    case 0:
                        girlItemID = myGirlInfo.DressSlot;
                        break;

                    case 1:
                        girlItemID = myGirlInfo.SpecialDressSlot;
                        break;

                    case 2:
                        girlItemID = myGirlInfo.AccessorySlot1;
                        break;

                    case 3:
                        girlItemID = myGirlInfo.AccessorySlot2;
                        break;

                    case 4:
                        girlItemID = myGirlInfo.AccessorySlot3;
                        break;

                    case 5:
                        girlItemID = myGirlInfo.AccessorySlot4;
                        break;
                }

                slotArray[i].SetGirlItemInfo(GameData.Instance.GetGirlItemInfo(girlItemID));
            }
        }
    }

    /// <summary>
    /// Rebuilds the grid from scratch. It adds unequipped items up to GirlItemSlotNum, fills the
    /// remaining capacity with empty placeholders, then adds one ADD_SLOT entry if the capacity is
    /// below girlItemSlotMax. Example: capacity 8 and 5 items give 5 items, 3 empty entries and the
    /// add entry, 9 in total.
    /// </summary>
    private void InitInvenSlot()
    {
        DeleteInvenSlot();

        List<GirlItemInfo> girlItemInfoList = GameData.Instance.GetGirlItemInfoList(girlID);
        MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

        if (myGirlInfo != null)
        {
            int invenSlotCount = 0;

            foreach (GirlItemInfo girlItemInfo in girlItemInfoList)
            {
                S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);

                // Skips items with no static info, items whose static Slot is 1, and items
                // currently worn.
                if (sGirlItemInfo == null || sGirlItemInfo.Slot == 1 || GameData.Instance.GetIsGirlItemEquipped(girlItemInfo))
                {
                    continue;
                }

                UnityEngine.Object fittingRoomInvenSlotObject = ResourceManager.Instance.Load("Prefabs/UI/Main/FittingRoomInvenSlot");

                if (fittingRoomInvenSlotObject != null)
                {
                    GameObject fittingRoomInvenSlot = Instantiate(fittingRoomInvenSlotObject) as GameObject;
                    fittingRoomInvenSlot.transform.parent = scrollView.transform;
                    fittingRoomInvenSlot.transform.localScale = Vector3.one;
                    FittingRoomInvenSlot fittingRoomInvenSlotComponent = fittingRoomInvenSlot.GetComponent<FittingRoomInvenSlot>();
                    fittingRoomInvenSlotComponent.SetData(FittingRoomInvenSlot.TYPE.NORMAL, gameObject, "OnClickInvenSlot");
                    fittingRoomInvenSlotComponent.SetGirlItemInfo(girlItemInfo);
                    invenSlotList.Add(fittingRoomInvenSlotComponent);
                    invenSlotCount++;
                }

                // Stops once the capacity is full, so items beyond GirlItemSlotNum are not shown.
                // Only successfully created entries count toward it.
                if (invenSlotCount >= myGirlInfo.GirlItemSlotNum)
                {
                    break;
                }
            }

            // If the item count already equals the capacity this is 0 and no placeholders are
            // made.
            int emptySlotNum = myGirlInfo.GirlItemSlotNum - invenSlotCount;

            for (int i = 0; i < emptySlotNum; i++)
            {
                UnityEngine.Object fittingRoomInvenSlotObject = ResourceManager.Instance.Load("Prefabs/UI/Main/FittingRoomInvenSlot");

                if (fittingRoomInvenSlotObject != null)
                {
                    GameObject fittingRoomInvenSlot = Instantiate(fittingRoomInvenSlotObject) as GameObject;
                    fittingRoomInvenSlot.transform.parent = scrollView.transform;
                    fittingRoomInvenSlot.transform.localScale = Vector3.one;
                    FittingRoomInvenSlot fittingRoomInvenSlotComponent = fittingRoomInvenSlot.GetComponent<FittingRoomInvenSlot>();
                    fittingRoomInvenSlotComponent.SetData(FittingRoomInvenSlot.TYPE.NORMAL, gameObject, "OnClickInvenSlot");
                    fittingRoomInvenSlotComponent.SetGirlItemInfo(null);
                    invenSlotList.Add(fittingRoomInvenSlotComponent);
                }
            }
            
            int addSlotCount = (int)GameData.Instance.GetVConst("girlItemSlotMax");

            if (myGirlInfo.GirlItemSlotNum < addSlotCount)
            {
                UnityEngine.Object fittingRoomInvenSlotObject2 = ResourceManager.Instance.Load("Prefabs/UI/Main/FittingRoomInvenSlot");

                if (fittingRoomInvenSlotObject2 != null)
                {
                    GameObject fittingRoomInvenSlot = Instantiate(fittingRoomInvenSlotObject2) as GameObject;
                    fittingRoomInvenSlot.transform.parent = scrollView.transform;
                    fittingRoomInvenSlot.transform.localScale = Vector3.one;
                    FittingRoomInvenSlot fittingRoomInvenSlotComponent = fittingRoomInvenSlot.GetComponent<FittingRoomInvenSlot>();
                    // The add entry gets no item info; sorting and clicking tell it apart by its
                    // ADD_SLOT type.
                    fittingRoomInvenSlotComponent.SetData(FittingRoomInvenSlot.TYPE.ADD_SLOT, gameObject, "OnClickInvenSlot");
                    invenSlotList.Add(fittingRoomInvenSlotComponent);
                }
            }

            // Initial layout in GameData list order. SetSortType reorders it afterwards.
            RearrangeSlotPosition();
        }
    }

    /// <summary>
    /// Lays the list out as a grid of 4 columns, 115 units apart on x and 108 apart on y. Example:
    /// the sixth entry (index 5) is in column 1, row 1, at (-50, 262).
    /// </summary>
    private void RearrangeSlotPosition()
    {
        int slotCount = 0;

        foreach (FittingRoomInvenSlot invenSlot in invenSlotList)
        {
            int lineCount = slotCount % 4;
            int rankCount = slotCount / 4;

            invenSlot.transform.localPosition = new Vector3(-165 + lineCount * 115, 370 - rankCount * 108, 0);
            slotCount++;
        }

        scrollView.ResetPosition();
    }

    /// <summary>
    /// Sorts invenSlotList in place by the chosen key, then lays the grid out again.
    /// </summary>
    private void SetSortType(SORTTYPE _sortType)
    {
        sortType = _sortType;

        // Sentinel keys. The ADD_SLOT entry gets maxValue so it always sorts last, and empty or
        // unresolvable entries get middleValue so they follow any real key below that.
        const long maxValue = long.MaxValue - 1;
        const long middleValue = maxValue - 10000;

        switch (sortType)
        {
            case SORTTYPE.GAINTIME:
                // GAINTIME orders real items by ascending ItemId.
                invenSlotList.Sort((FittingRoomInvenSlot a, FittingRoomInvenSlot b) =>
                {
                    long aValue = 0;
                    long bValue = 0;

                    if (a.GetType() == FittingRoomInvenSlot.TYPE.ADD_SLOT)
                    {
                        aValue = maxValue;
                    }
                    else if (a.GetType() == FittingRoomInvenSlot.TYPE.NORMAL)
                    {
                        aValue = a.GetGirlItemInfo() == null ? middleValue :
                                            a.GetGirlItemInfo().ItemId;
                    }

                    if (b.GetType() == FittingRoomInvenSlot.TYPE.ADD_SLOT)
                    {
                        bValue = maxValue;
                    }
                    else if (b.GetType() == FittingRoomInvenSlot.TYPE.NORMAL)
                    {
                        bValue = b.GetGirlItemInfo() == null ? middleValue :
                                            b.GetGirlItemInfo().ItemId;
                    }

                    // CompareTo is used instead of subtraction, which could overflow with keys
                    // near long.MaxValue.
                    return aValue.CompareTo(bValue);
                });
                break;

            case SORTTYPE.CATEGORY:
                // CATEGORY orders by the static Sort value. List.Sort is not stable, so items with
                // equal Sort values may swap places between calls.
                invenSlotList.Sort((FittingRoomInvenSlot a, FittingRoomInvenSlot b) =>
                {
                    long aValue = 0;
                    long bValue = 0;

                    if (a.GetType() == FittingRoomInvenSlot.TYPE.ADD_SLOT)
                    {
                        aValue = maxValue;
                    }
                    else if (a.GetType() == FittingRoomInvenSlot.TYPE.NORMAL)
                    {
                        GirlItemInfo girlItemInfo = a.GetGirlItemInfo();
                        // An item whose static info is missing sorts like an empty placeholder.
                        aValue = middleValue;

                        if (girlItemInfo != null)
                        {
                            S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);

                            if (sGirlItemInfo != null)
                            {
                                aValue = sGirlItemInfo.Sort;
                            }
                        }
                    }

                    if (b.GetType() == FittingRoomInvenSlot.TYPE.ADD_SLOT)
                    {
                        bValue = maxValue;
                    }
                    else if (b.GetType() == FittingRoomInvenSlot.TYPE.NORMAL)
                    {
                        GirlItemInfo girlItemInfo = b.GetGirlItemInfo();
                        bValue = middleValue;

                        if (girlItemInfo != null)
                        {
                            S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);

                            if (sGirlItemInfo != null)
                            {
                                bValue = sGirlItemInfo.Sort;
                            }
                        }
                    }

                    return aValue.CompareTo(bValue);
                });
                break;
        }

        // The new list order is applied to the on-screen positions here.
        RearrangeSlotPosition();
    }

    /// <summary>
    /// Rebuilds all data-driven UI. It creates the worn slots if needed and, for a valid girl,
    /// fills the profile, slot items and eye sprite. It then rebuilds and re-sorts the grid and
    /// finally picks the background, which may yield while a prefab loads.
    /// </summary>
    private IEnumerator ISetData()
    {
        InitSlot();

        if (girlID > 0)
        {
            SetGirlInfoWindow();
            MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

            // Reads myGirlInfo without a null check, so the girl must exist in GameData whenever
            // girlID > 0.
            for (int i = 0; i < slotArray.Length; i++)
            {
                long girlItemID = -1;

                switch (i)
                {
                    case 0:
                        girlItemID = myGirlInfo.DressSlot;
                        break;

                    case 1:
                        girlItemID = myGirlInfo.SpecialDressSlot;
                        break;

                    case 2:
                        girlItemID = myGirlInfo.AccessorySlot1;
                        break;

                    case 3:
                        girlItemID = myGirlInfo.AccessorySlot2;
                        break;

                    case 4:
                        girlItemID = myGirlInfo.AccessorySlot3;
                        break;

                    case 5:
                        girlItemID = myGirlInfo.AccessorySlot4;
                        break;
                }

                GirlItemInfo girlItemInfo = GameData.Instance.GetGirlItemInfo(girlItemID);
                slotArray[i].SetGirlItemInfo(girlItemInfo);
            }

            SetShowSpecialDressButtonSprite(myGirlInfo.SpecialDressVisibleCheck);
        }

        SetSlotData();

        // InitInvenSlot adds entries in GameData order, so the current sort is reapplied straight
        // after.
        InitInvenSlot();
        SetSortType(sortType);

        // Limit-expanded girls get a per-girl room prefab; for example, girl 12 loads
        // "Prefabs/Background/GirlsRoomBG/GIrlRoom_12".
        if (GameData.Instance.GetIsGirlLimitExpanded(girlID))
        {
            backgroundTexture.enabled = false;
            string pathString = "Prefabs/Background/GirlsRoomBG/";
            string bgNameString = "GIrlRoom_" + girlID.ToString();

            // Reloads only when no room is shown or the shown room belongs to another girl.
            if (backgroundObject == null || backgroundObject.name != bgNameString)
            {
                UnityEngine.Object obj = null;
                // The async load hands its result to the callback; the yield waits until the load
                // coroutine finishes.
                yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(pathString + bgNameString, delegate(UnityEngine.Object _obj, object param)
                {
                    obj = _obj;
                }));

                // On a failed load the old room object stays and the flat texture remains
                // disabled.
                if (obj != null)
                {
                    if (backgroundObject != null)
                    {
                        Destroy(backgroundObject);
                        backgroundObject = null;
                    }

                    backgroundTexture.enabled = false;

                    backgroundObject = Instantiate(obj) as GameObject;
                    backgroundObject.name = bgNameString;
                    // Parented under uiObject so it hides together with the UI during the
                    // expansion sequence.
                    backgroundObject.transform.parent = uiObject.transform;
                    backgroundObject.transform.localPosition = Vector3.zero;
                    backgroundObject.transform.localScale = Vector3.one;
                }
            }
        }
        else
        {
            // Girls who are not expanded lose any room prefab and get the flat texture back.
            if (backgroundObject != null)
            {
                Destroy(backgroundObject);
                backgroundObject = null;
            }

            backgroundTexture.enabled = true;
        }
    }

    /// <summary>
    /// Builds two models of the girl: a draggable one at scale 1.35 under girlObject, and a
    /// portrait one at scale 1 rotated 90 degrees under portraitScrollView. Nothing is built when
    /// girlID is not positive.
    /// </summary>
    private IEnumerator InitGirl()
    {
        if (uiGirl != null)
        {
            Destroy(uiGirl.gameObject);
            uiGirl = null;
        }

        if (girlID > 0)
        {
            MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

            if (uiGirl != null)
            {
                Destroy(uiGirl.gameObject);
                uiGirl = null;
            }

            // The callback may receive null; the model is set up only if it exists.
            yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), null, girlObject.transform, false, false, delegate(UIGirl _uiGirl)
            {
                uiGirl = _uiGirl;

                if (uiGirl)
                {
                    uiGirl.SetTransformCenter(1.35f, 1.35f);
	                // Shifts the model 190 units right and 7 units up from the position
	                // SetTransformCenter gave it.
	                Vector3 loc = uiGirl.transform.localPosition;
	                loc.x += 190;
	                loc.y += 7;
	                uiGirl.transform.localPosition = loc;
                    uiGirl.SetDragEnable(true);
                    uiGirl.SetScrollViewHeight(650);
                    // Depth 10 here and 20 for the portrait model keep the two in separate draw
                    // orders.
                    uiGirl.SetDepth(10);
                    uiGirl.SetTouchVoiceEnabled(true);
                }
            }));

            if (portraitGirl != null)
            {
                Destroy(portraitGirl.gameObject);
                portraitGirl = null;
            }

            yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, GameData.Instance.GetMyGirlInfo(girlID), null, portraitScrollView.transform, false, false, delegate(UIGirl _uiGirl)
            {
                portraitGirl = _uiGirl;

                if (portraitGirl)
                {
                    portraitGirl.SetTransformCenter(1f, 1f);
                    // Rotated 90 degrees about Z, so the portrait view shows the girl sideways.
                    portraitGirl.transform.localEulerAngles = new Vector3(0, 0, 90);
                    Vector3 loc = portraitGirl.transform.localPosition;
                    loc.x += 190;
                    loc.y += 7;
                    portraitGirl.transform.localPosition = loc;
                    // Dragging the model itself is off; the UIDragScrollView added below lets a
                    // drag scroll portraitScrollView instead.
                    portraitGirl.SetDragEnable(false);
                    portraitGirl.SetDepth(20);
                    portraitGirl.SetTouchVoiceEnabled(true);
                }
            }));

            if (portraitGirl)
            {
                // Added only once the portrait model exists. ForwardTouch is pointed at this scene
                // object.
                ForwardTouch forwardTouch = portraitGirl.gameObject.AddComponent<ForwardTouch>() as ForwardTouch;
                forwardTouch.target = gameObject;

                UIDragScrollView dragScrollView = portraitGirl.gameObject.AddComponent<UIDragScrollView>() as UIDragScrollView;
                dragScrollView.scrollView = portraitScrollView;
            }
        }

        yield return null;
    }

    /// <summary>
    /// Fills the profile window from the girl's own info and her static info. Both must exist,
    /// since their fields are read without checks.
    /// </summary>
    private void SetGirlInfoWindow()
    {
        MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
        S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);

        nameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);

        girlRarityBar.SetData(myGirlInfo);

        ageLabel.text = GameData.Instance.GetContentText(sGirlInfo.Age) + GameData.Instance.GetGameText("age");
        jobLabel.text = GameData.Instance.GetContentText(sGirlInfo.Occupation);

        // Unknown emotion values leave the state label empty.
        switch ((EnumEmotion)myGirlInfo.Emotion)
        {
            case EnumEmotion.NORMAL:
                stateLabel.text = GameData.Instance.GetGameText("emotion_normal");
                break;

            case EnumEmotion.HAPPY:
                stateLabel.text = GameData.Instance.GetGameText("emotion_happy");
                break;

            case EnumEmotion.PEEVISH:
                stateLabel.text = GameData.Instance.GetGameText("emotion_peevish");
                break;

            case EnumEmotion.BLOCK:
                stateLabel.text = GameData.Instance.GetGameText("emotion_block");
                break;

            default:
                stateLabel.text = string.Empty;
                break;
        }

        emotionButton.SetData(girlID);
        heartGauge.SetFamiliarity(girlID);
        girlBonusDesc.SetData(girlID);
		
        heightLabel.text = GameData.Instance.GetContentText(sGirlInfo.Height) + "cm";
        weightLabel.text = GameData.Instance.GetContentText(sGirlInfo.Weight) + "kg";
        bodyLabel.text = GameData.Instance.GetContentText(sGirlInfo.BodyShapes);
        // Birthday is read as four digits, month then day; for example "0312" gives month 3 and
        // day 12. int.Parse throws on non-digit characters, and the label keeps its earlier text
        // when there is no birthday.
        if (sGirlInfo.HasBirthday && sGirlInfo.Birthday.Length == 4)
        {
            int birthMonth = int.Parse(sGirlInfo.Birthday.Substring(0, 2));
            int birthDay = int.Parse(sGirlInfo.Birthday.Substring(2, 2));
            birthLabel.text = string.Format(GameData.Instance.GetGameText("BirthdayFormat"), birthMonth.ToString(), birthDay.ToString());
        }

        descLabel.text = GameData.Instance.GetContentText(sGirlInfo.Desc);
        float achieveRatio = GameData.Instance.GetGirlMemoryProgress(girlID);
        // At or above a ratio of 1 this is 100. Otherwise the ratio is rounded up but capped at
        // 99, so an unfinished memory never shows 100%: 0.421 gives 43, and 0.993 gives 99.
        int achieevePercentage = achieveRatio >= 1f ? 100 : (int)Mathf.Min(Mathf.Ceil(achieveRatio * 100f), 99);
        achievementLabel.text = GameData.Instance.GetGameText("memory") + ":" + achieevePercentage.ToString() + "%";
        achievementSprite.enabled = GameData.Instance.IsGift(girlID);

        // All three buttons are turned off first, then exactly one is turned back on: lock if
        // expansion is unavailable, max if already at maximum, otherwise enabled.
        expansionEnabledButton.SetActive(false);
        expansionMaxButton.SetActive(false);
        expansionLockButton.SetActive(false);

        if (GameData.Instance.GetIsGirlLimitExpandedAvailable(girlID) == false)
        {
            expansionLockButton.SetActive(true);
            return;
        }

        if (GameData.Instance.GetIsGirlLimitExpandedMax(girlID))
        {
            expansionMaxButton.SetActive(true);
            return;
        }

        expansionEnabledButton.SetActive(true);
    }

    /// <summary>
    /// Finishes the change-dress tutorial on the first touch or click while it is in state 5. The
    /// step and state change at once, so later frames do not send again.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            if (GameData.Instance.tutorialStep == EnumCompletion.TUTORIAL_FITTINGROOM_CHANGEDRESSGUIDE && GameData.Instance.tutorialState == 5)
            {
                GameData.Instance.tutorialStep = EnumCompletion.TUTORIAL_SHOWCHARACTER;
                GameData.Instance.tutorialState = 0;
                TextTutorialManager.GetInstance().ReleaseTutorial();
                GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.TUTORIAL_FITTINGROOM_CHANGEDRESSGUIDE);

                // Reports the tutorial completion to the server. The loading dialog calls
                // NetworkTimeout if it is not ended within its 10 limit.
                Session.Instance._.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder().SetCompletion((long)EnumCompletion.TUTORIAL_FITTINGROOM_CHANGEDRESSGUIDE).Build()).Build());
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate {
                    GameData.Instance.NetworkTimeout();
                });
            }
        }
    }

    /// <summary>
    /// Switches between the fitting-room view and the portrait view. The currency panel is hidden
    /// in portrait mode, and entering portrait resets the zoom to minScale and the scroll view
    /// position.
    /// </summary>
    private void SetType(TYPE _type, bool useAnimation)
    {
        type = _type;

        if (type == TYPE.FITTING_ROOM)
        {
            if (MainsceneUIManager.GetInstance() != null&& MainsceneUIManager.GetInstance().fuelCreditGoldPanel != null && MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject != null)
            {

                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
            }

            if (fittingRoomObject != null)
            {
                fittingRoomObject.SetActive(true);
            }
            
            if (portraitObject != null)
            {
                portraitObject.SetActive(false);
            }
        }
        else if (type == TYPE.PORTRAIT)
        {
            if (MainsceneUIManager.GetInstance() != null&& MainsceneUIManager.GetInstance().fuelCreditGoldPanel != null && MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject != null)
            {

                MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
            }

            if (fittingRoomObject != null)
            {
                fittingRoomObject.SetActive(false);
            }
            
            if (portraitObject != null)
            {
                portraitObject.SetActive(true);
            }

            if (portraitGirl != null && portraitGirl.transformLayer != null && portraitGirl.transformLayer.transform != null)
            {
                // Uses the same lower bound that OnPinch clamps to, so each visit starts unzoomed.
                portraitGirl.transformLayer.transform.localScale = new Vector3(minScale, minScale, 1f);
            }

            if (portraitScrollView != null)
            {
                portraitScrollView.ResetPosition();
            }
        }
    }

    /// <summary>
    /// Switches the tab visuals and windows. The profile tab clears every selection. The inventory
    /// tab, when nothing is selected, picks the first real item in the current sort order.
    /// </summary>
    private void SetInfoType(INFO_TYPE _infoType)
    {
        infoType = _infoType;

        if (infoType == INFO_TYPE.PROFILE)
        {
            profileTabOnObject.SetActive(true);
            profileTabOffObject.SetActive(false);
            inventoryTabOnObject.SetActive(false);
            inventoryTabOffObject.SetActive(true);

            profileWindow.SetActive(true);
            inventoryWindow.SetActive(false);

            UnselectAllSlot();
            UnselectAllInvenSlot();
            currentGirlItemInfo = null;
        }
        else if (infoType == INFO_TYPE.INVENTORY)
        {
            profileTabOnObject.SetActive(false);
            profileTabOffObject.SetActive(true);
            inventoryTabOnObject.SetActive(true);
            inventoryTabOffObject.SetActive(false);

            profileWindow.SetActive(false);
            inventoryWindow.SetActive(true);

            if (currentGirlItemInfo == null)
            {
                foreach (FittingRoomInvenSlot invenSlot in invenSlotList)
                {
                    // Empty placeholders and the add entry are skipped, so the pane stays empty
                    // when the girl has no unequipped items.
                    if (invenSlot.GetType() ==  FittingRoomInvenSlot.TYPE.NORMAL && invenSlot.GetGirlItemInfo() != null)
                    {
                        invenSlot.SetSelect(true);
                        currentGirlItemInfo = invenSlot.GetGirlItemInfo();
                        break;
                    }
                }
            }

            // A null value here clears the detail pane and hides all its buttons.
            SetInvenWindow(currentGirlItemInfo);
        }
    }

    private void UnselectAllSlot()
    {
        foreach (FittingRoomGirlSlot slot in slotArray)
        {
            // Calls every entry, so all six slots must already exist.
            slot.SetSelect(false);
        }
    }

    private void UnselectAllInvenSlot()
    {
        foreach (FittingRoomInvenSlot invenSlot in invenSlotList)
        {
            invenSlot.SetSelect(false);
        }
    }

    private void SetShowSpecialDressButtonSprite(bool showSpecialDress)
    {
        if (showSpecialDress == true)
        {
            showSpecialDressSprite.spriteName = "eye_open";
        }
        else
        {
            showSpecialDressSprite.spriteName = "eye_close";
        }
    }

    /// <summary>
    /// Sets currentGirlItemInfo and fills the detail pane. A null item, or one without static info,
    /// blanks every label and hides all action buttons.
    /// </summary>
    private void SetInvenWindow(GirlItemInfo girlItemInfo)
    {
        currentGirlItemInfo = girlItemInfo;

        if (girlItemInfo == null||GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType) == null)
        {
            itemTexture.enabled = false;
            slotIconSprite.enabled = false;
            itemNameLabel.text = string.Empty;
            itemDescLabel.text = string.Empty;
            itemBonusLabel.text = string.Empty;
            itemBonusDetailLabel.text = string.Empty;
            equipButton.SetActive(false);
            unequipButton.SetActive(false);
            sellButton.SetActive(false);
            sellPriceLabel.text = string.Empty;
            cannotSellButton.SetActive(false);
        }
        else
        {
            S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(girlItemInfo.ItemType);
            itemTexture.enabled = true;
            slotIconSprite.enabled = true;
            itemTexture.mainTexture = GameData.Instance.GetGirlItemTexture(girlItemInfo);

            // SET and DRESS share ico_slot1. Slot kinds not listed here, such as LACE, leave the
            // previous sprite name in place.
            switch ((S_GirlItemInfo.Types.GIRLITEM_SLOT)sGirlItemInfo.Slot)
            {
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.SET:
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.DRESS:
                    slotIconSprite.spriteName = "ico_slot1";
                    break;
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIAL_DRESS:
                    slotIconSprite.spriteName = "ico_slot2";
                    break;
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY1:
                    slotIconSprite.spriteName = "ico_slot3";
                    break;
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY2:
                    slotIconSprite.spriteName = "ico_slot4";
                    break;
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY3:
                    slotIconSprite.spriteName = "ico_slot5";
                    break;
                case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY4:
                    slotIconSprite.spriteName = "ico_slot6";
                    break;
            }

            itemNameLabel.text = GameData.Instance.GetContentText(sGirlItemInfo.Name);
            itemDescLabel.text = GameData.Instance.GetContentText(sGirlItemInfo.Desc);
            int attr = GameData.Instance.GetGirlItemTotalAttr(girlItemInfo);
            // A total of -1 gives no bonus line. The " #" format prefixes a space, so 250 becomes
            // " 250", and 0 gives just the space.
            itemBonusLabel.text = (attr != -1) ? GameData.Instance.GetGameText("car_performance") + attr.ToString(" #") : string.Empty;

            if (GameData.Instance.GetIsAttrAvailable(girlItemInfo))
            {
                itemBonusDetailLabel.text = string.Format(
                                                            GameData.Instance.GetGameText("detail_item_attr"),
                                                            girlItemInfo.AttribMaxSpd,
                                                            girlItemInfo.AttribAcc,
                                                            girlItemInfo.AttribStability,
                                                            girlItemInfo.AttribDrift);
            }
            else
            {
                itemBonusDetailLabel.text = string.Empty;
            }

            // Exactly one of equip and unequip is shown, based on whether the item is currently
            // worn.
            bool equipped = GameData.Instance.GetIsGirlItemEquipped(girlItemInfo);
            equipButton.SetActive(!equipped);
            unequipButton.SetActive(equipped);

            // A SellPrice of -1 or less marks the item unsellable. The price label is filled
            // either way, formatted with group separators, for example 12000 as "12,000" in an
            // English culture.
            bool sellable = sGirlItemInfo.SellPrice > -1;
            sellButton.SetActive(sellable);
            cannotSellButton.SetActive(!sellable);
            sellPriceLabel.text = sGirlItemInfo.SellPrice.ToString("N0");
        }
    }

    /// <summary>
    /// Searches the worn slots first, then the inventory, and simulates a click on the first slot
    /// whose ItemId matches.
    /// </summary>
    private void SelectSlotByGirlItemID(long girlItemID)
    {
        foreach (FittingRoomGirlSlot slot in slotArray)
        {
            GirlItemInfo girlItemInfo = slot.GetGirlItemInfo();

            if (girlItemInfo != null)
            {
                if (girlItemInfo.ItemId == girlItemID)
                {
                    OnClickSlot(slot.gameObject);
                    return;
                }
            }
        }

        foreach (FittingRoomInvenSlot invenSlot in invenSlotList)
        {
            GirlItemInfo girlItemInfo = invenSlot.GetGirlItemInfo();

            if (girlItemInfo != null)
            {
                if (girlItemInfo.ItemId == girlItemID)
                {
                    OnClickInvenSlot(invenSlot.gameObject);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Moves the info window and the girl model together. With animation, both tweens are played
    /// through PlayCustom with the same flag; without it, both snap to their tween's "to" position
    /// (left) or "from" position.
    /// </summary>
    private void SetInfoWindowPos(bool moveLeft, bool useAnimation)
    {
        // Stored before moving, so the tab handlers see the new side on their next press.
        isInfoWindowLeft = moveLeft;

        TweenPosition infoWindowTweenPos = infoWindow.GetComponent<TweenPosition>();
        TweenPosition girlTweenPos = girlObject.GetComponent<TweenPosition>();

        if (useAnimation)
        {
            infoWindowTweenPos.PlayCustom(moveLeft);
            girlTweenPos.PlayCustom(moveLeft);
        }
        else
        {
            if (moveLeft)
            {
                infoWindow.transform.localPosition = infoWindowTweenPos.to;
                girlObject.transform.localPosition = girlTweenPos.to;
            }
            else
            {
                infoWindow.transform.localPosition = infoWindowTweenPos.from;
                girlObject.transform.localPosition = girlTweenPos.from;
            }
        }
    }

    private void OnClickBack()
    {
        UXAudio.OnBack();
        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    /// <summary>
    /// Opens the inventory tab, slides the window back from the left and selects a filled slot. An
    /// empty slot instead shows a notice chosen by which kinds of item the girl has.
    /// </summary>
    private void OnClickSlot(GameObject slotObject)
    {
        if (infoType != INFO_TYPE.INVENTORY)
        {
            // Switching tabs here may auto-select the first inventory item; a filled slot below
            // replaces that selection, while an empty slot leaves it.
            SetInfoType(INFO_TYPE.INVENTORY);
        }

        if (isInfoWindowLeft)
        {
            SetInfoWindowPos(false, true);
        }

        if (slotObject != null)
        {
            FittingRoomGirlSlot fittingRoomGirlSlot = slotObject.GetComponent<FittingRoomGirlSlot>();

            if (fittingRoomGirlSlot != null)
            {
                GirlItemInfo girlItemInfo = fittingRoomGirlSlot.GetGirlItemInfo();

                if (girlItemInfo != null)
                {
                    UnselectAllInvenSlot();

                    foreach (FittingRoomGirlSlot slot in slotArray)
                    {
                        slot.SetSelect(slot == fittingRoomGirlSlot);
                    }

                    SetInvenWindow(girlItemInfo);
                }
                else
                {
                    FittingRoomGirlSlot.SLOT_TYPE slotType = fittingRoomGirlSlot.GetSlotType();

                    switch (slotType)
                    {
                        case FittingRoomGirlSlot.SLOT_TYPE.NORMAL_DRESS:
                            // Shown only when none of the girl's items is a DRESS or SET. The text
                            // variant then depends on whether the static item data holds a DRESS
                            // for her; the notice lasts 2 rather than 1.
                            if (GameData.Instance.GetGirlHasSpecificSlotInGirlItem(girlID, S_GirlItemInfo.Types.GIRLITEM_SLOT.DRESS, S_GirlItemInfo.Types.GIRLITEM_SLOT.SET) == false)
                            {
                                if (GameData.Instance.GetGirlHasSpecificSlotInSGirlItem(girlID, S_GirlItemInfo.Types.GIRLITEM_SLOT.DRESS))
                                {
                                    PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("fittingroom_emptyslot_normaldress_a"), 2f);
                                }
                                else
                                {
                                    PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("fittingroom_emptyslot_normaldress_b"), 2f);
                                }
                            }
                            break;

                        case FittingRoomGirlSlot.SLOT_TYPE.SPECIAL_DRESS:
                            if (GameData.Instance.GetGirlHasSpecificSlotInGirlItem(girlID, S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIAL_DRESS) == false)
                            {
                                PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("fittingroom_emptyslot_specialdress"), 1f);
                            }
	                            
                            break;

                        case FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY1:
                        case FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY2:
                        case FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY3:
                        case FittingRoomGirlSlot.SLOT_TYPE.ACCESSORY4:
                            // Any accessory slot checks all four accessory kinds, so an item of
                            // any accessory kind suppresses the notice.
                            if (GameData.Instance.GetGirlHasSpecificSlotInGirlItem(girlID,
                                                                                    S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY1,
                                                                                    S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY2,
                                                                                    S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY3,
                                                                                    S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY4) == false)
                            {
                                PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("fittingroom_emptyslot_accessory"), 1f);
                            }                            
                            break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// A NORMAL entry is selected, including an empty placeholder, which clears the pane. The entry
    /// is then scrolled into view on the next frame. The ADD_SLOT entry opens a cash confirmation
    /// for buying more slots.
    /// </summary>
    private void OnClickInvenSlot(GameObject slotObject)
    {
        if (slotObject != null)
        {
            FittingRoomInvenSlot fittingRoomInvenSlot = slotObject.GetComponent<FittingRoomInvenSlot>();

            if (fittingRoomInvenSlot != null)
            {
                if (fittingRoomInvenSlot.GetType() ==  FittingRoomInvenSlot.TYPE.NORMAL)
                {
                    UnselectAllSlot();

                    foreach (FittingRoomInvenSlot invenSlot in invenSlotList)
                    {
                        invenSlot.SetSelect(invenSlot == fittingRoomInvenSlot);
                    }

                    GirlItemInfo girlItemInfo = fittingRoomInvenSlot.GetGirlItemInfo();

                    SetInvenWindow(girlItemInfo);

                    // Deferred by one frame inside SetSlotSelectCoroutine before the bounds are
                    // measured.
                    StartCoroutine(SetSlotSelectCoroutine(slotObject));
                }
                else if (fittingRoomInvenSlot.GetType() == FittingRoomInvenSlot.TYPE.ADD_SLOT)
                {
                    // The price and the number of slots gained come from server constants; the
                    // step count is shown in the confirm text.
                    int slotExpandCash = (int)GameData.Instance.GetVConst("girlItemSlotExpandCash");
                    int slotExpandStep = (int)GameData.Instance.GetVConst("girlItemSlotStep");
                    string buyMsg = string.Format(GameData.Instance.GetGameText("popup_slot_expand_text"), slotExpandStep.ToString());

                    newPopup = PopupManager.GetInstance().AddMoneyUseConfirmPopup(buyMsg, EnumCost.CASH, slotExpandCash, delegate(bool bRet)
                    {
                        if (bRet)
                        {
                            // Cash is checked on the client first. If it is short, a popup offers
                            // to move to the store instead of sending a request.
                            if (GameData.Instance.user.UserInfo.Cash < slotExpandCash)
                            {
                                PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE, GameData.Instance.GetGameText("buy_cash"), GameData.Instance.GetGameText("popup_common_move"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool b)
                                {
                                    if (b)
                                    {
                                        PopupManager.GetInstance().AddStorePopup(6, false);
                                    }
                                });
                            }
                            else
                            {
                                // Closes the confirmation before sending. The loading dialog then
                                // stays until ended, for example by OnGirldataChange, or calls
                                // NetworkTimeout after its 10 limit.
                                newPopup.Close(true);
                                Session.Instance._.Send(MsgExpandSlotReq.CreateBuilder().SetSlotType(3).SetGirlInfo(MyGirlInfo.CreateBuilder().SetGirlid(girlID).Build()).Build());
                                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
                                {
                                    GameData.Instance.NetworkTimeout();
                                });
                            }
                        }
                    });
                }
            }
        }
    }

    /// <summary>
    /// Brings a selected inventory entry fully into view. It shifts the entry's widget bounds into
    /// scroll-view space by the entry's local position, asks the panel how far it must move to
    /// contain them, and springs the scroll view by that offset.
    /// </summary>
    private IEnumerator SetSlotSelectCoroutine(GameObject slotObject)
    {
        yield return null;

        // The entry may have been destroyed or hidden by a rebuild during the skipped frame.
        if (slotObject != null && slotObject.activeSelf)
        {
            Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(slotObject.transform, slotObject.transform);
            bounds.center = new Vector3(bounds.center.x + slotObject.transform.localPosition.x, bounds.center.y + slotObject.transform.localPosition.y, bounds.center.z);

            Vector3 constraint = scrollView.GetComponent<UIPanel>().CalculateConstrainOffset(bounds.min, bounds.max);

            // Offsets of 0.001 or less are treated as already visible, which avoids a needless
            // spring.
            if (constraint.magnitude > 0.001f)
            {
                SpringPanel.Begin(scrollView.gameObject, scrollView.transform.localPosition + constraint, 13.0f);
            }
        }
    }

    /// <summary>
    /// Sends only the girl ID and the inverted visibility flag. The eye sprite is updated when
    /// ISetData runs after the data changes.
    /// </summary>
    private void OnClickShowSpecialDress()
    {
        MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);

        MyGirlInfo newGirlInfo = MyGirlInfo.CreateBuilder()
                                            .SetGirlid(girlID)
                                            .SetSpecialDressVisibleCheck(!myGirlInfo.SpecialDressVisibleCheck)
                                            .Build();

        Session.Instance._.Send(MsgUpdateMyGirlInfoReq.CreateBuilder()
                                                                .SetGirlInfo(newGirlInfo)
                                                                .Build());

        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
        {
            GameData.Instance.NetworkTimeout();
        });
    }

    /// <summary>
    /// A press on an inactive tab first slides the window back from the left, then switches tabs.
    /// </summary>
    private void OnPressProfileTab()
    {
        if (isInfoWindowLeft)
        {
            SetInfoWindowPos(false, true);
        }

        SetInfoType(INFO_TYPE.PROFILE);
    }

    private void OnPressInventoryTab()
    {
        if (isInfoWindowLeft)
        {
            SetInfoWindowPos(false, true);
        }

        SetInfoType(INFO_TYPE.INVENTORY);
    }

    /// <summary>
    /// A press on the tab that is already active only toggles the window between its left and right
    /// positions.
    /// </summary>
    private void OnPressProfileOnTab()
    {
        SetInfoWindowPos(!isInfoWindowLeft, true);
    }

    private void OnPressInventoryOnTab()
    {
        SetInfoWindowPos(!isInfoWindowLeft, true);
    }

    private void OnSortToggle(UIButtonToggle toggle)
    {
        UXAudio.OnCheckBox();
        int index = toggle.index;
        SORTTYPE selectSortType = (SORTTYPE)index;
        SetSortType(selectSortType);
    }

    /// <summary>
    /// Builds a partial girl info holding only the target slot, chosen by the item's static Slot.
    /// Dress-type items also turn special-dress visibility off, and a special dress turns it on.
    /// equipReqItemID is recorded for the effect in OnGirldataChange.
    /// </summary>
    private void OnClickEquip()
    {
        if (currentGirlItemInfo != null)
        {
            S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(currentGirlItemInfo.ItemType);

            if (sGirlItemInfo != null)
            {
                MyGirlInfo.Builder myGirlInfoBuilder = MyGirlInfo.CreateBuilder().SetGirlid(girlID);

                switch ((S_GirlItemInfo.Types.GIRLITEM_SLOT)sGirlItemInfo.Slot)
                {
                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.SET:
                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.DRESS:
                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.LACE:
                        myGirlInfoBuilder.SetDressSlot(currentGirlItemInfo.ItemId);
                        myGirlInfoBuilder.SetSpecialDressVisibleCheck(false);
                        break;

                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIAL_DRESS:
                        myGirlInfoBuilder.SetSpecialDressSlot(currentGirlItemInfo.ItemId);
                        myGirlInfoBuilder.SetSpecialDressVisibleCheck(true);
                        break;

                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY1:
                        myGirlInfoBuilder.SetAccessorySlot1(currentGirlItemInfo.ItemId);
                        break;

                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY2:
                        myGirlInfoBuilder.SetAccessorySlot2(currentGirlItemInfo.ItemId);
                        break;

                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY3:
                        myGirlInfoBuilder.SetAccessorySlot3(currentGirlItemInfo.ItemId);
                        break;

                    case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY4:
                        myGirlInfoBuilder.SetAccessorySlot4(currentGirlItemInfo.ItemId);
                        break;
                }

                equipReqItemID = currentGirlItemInfo.ItemId;

                Session.Instance._.Send(MsgUpdateMyGirlInfoReq.CreateBuilder().SetGirlInfo(myGirlInfoBuilder.Build()).Build());
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
                {
                    GameData.Instance.NetworkTimeout();
                });
            }
        }
    }

    private void OnClickUnequip()
    {
        if (currentGirlItemInfo != null)
        {
            S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(currentGirlItemInfo.ItemType);

            if (sGirlItemInfo != null)
            {
                MyGirlInfo.Builder myGirlInfoBuilder = MyGirlInfo.CreateBuilder().SetGirlid(girlID);

                // The removed item goes back into the inventory grid, so at least one free
                // inventory slot is required before sending.
                if (GameData.Instance.GetNumGirlItemInventoryEmptySlot(girlID) < 1)
                {
                    PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("fittingroom_cannot_unequip"), 1f);
                }
                else
                {
                    switch ((S_GirlItemInfo.Types.GIRLITEM_SLOT)sGirlItemInfo.Slot)
                    {
                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.SET:
                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.DRESS:
                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.LACE:
                            // -1 marks the slot as empty, matching the -1 used elsewhere for "no
                            // item".
                            myGirlInfoBuilder.SetDressSlot(-1);
                            break;

                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.SPECIAL_DRESS:
                            myGirlInfoBuilder.SetSpecialDressSlot(-1);
                            break;

                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY1:
                            myGirlInfoBuilder.SetAccessorySlot1(-1);
                            break;

                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY2:
                            myGirlInfoBuilder.SetAccessorySlot2(-1);
                            break;

                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY3:
                            myGirlInfoBuilder.SetAccessorySlot3(-1);
                            break;

                        case S_GirlItemInfo.Types.GIRLITEM_SLOT.ACCESSORY4:
                            myGirlInfoBuilder.SetAccessorySlot4(-1);
                            break;
                    }

                    Session.Instance._.Send(MsgUpdateMyGirlInfoReq.CreateBuilder().SetGirlInfo(myGirlInfoBuilder.Build()).Build());
                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
                    {
                        GameData.Instance.NetworkTimeout();
                    });
                }
            }
        }
    }

    /// <summary>
    /// Asks for confirmation and then sends a sell request for one item. The name is shown in
    /// yellow, and the suffix text key is chosen by CommonFunction.HasLastCharacter on the name.
    /// </summary>
    private void OnClickSell()
    {
        if (currentGirlItemInfo != null)
        {
            S_GirlItemInfo sGirlItemInfo = GameData.Instance.GetSGirlItemInfo(currentGirlItemInfo.ItemType);

            if (sGirlItemInfo != null)
            {
                string itemNameString = CommonFunction.MakeNGUIColorString(GameData.Instance.GetContentText(sGirlItemInfo.Name), Color.yellow);
                string itemDeleteString = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(GameData.Instance.GetContentText(sGirlItemInfo.Name)) ? "internal_text_1" : "internal_text_2");
                string sellConfirmString = string.Format(GameData.Instance.GetGameText("popup_itemsell_text"), itemNameString, itemDeleteString + " ");

                PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.NONE, sellConfirmString, GameData.Instance.GetGameText("popup_itemsell_sellbtn"), GameData.Instance.GetGameText("popup_common_cancel"),
                                                            delegate(bool bRet)
                                                            {
                                                                if (bRet)
                                                                {
                                                                    // Reads currentGirlItemInfo when the player
                                                                    // confirms, not when the popup opened, so it sells
                                                                    // whichever item is selected at that moment.
                                                                    Session.Instance._.Send(MsgSellGirlItemReq.CreateBuilder()
                                                                                                                .AddItemid(currentGirlItemInfo.ItemId)
                                                                                                                .Build());

                                                                    LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate
                                                                    {
                                                                        GameData.Instance.NetworkTimeout();
                                                                    });
                                                                }
                                                            });
            }
        }
    }

    /// <summary>
    /// The portrait button passes true for animation into SetType.
    /// </summary>
    private void OnClickPortraitOn()
    {
        UXAudio.OnTouchSelect();
        SetType(TYPE.PORTRAIT, true);
    }

    private void OnClickPortraitOff()
    {
        UXAudio.OnTouchSelect();
        SetType(TYPE.FITTING_ROOM, true);
    }

    /// <summary>
    /// Opens the memory popup from the achievement display in the profile.
    /// </summary>
    private void OnClickAchievement()
    {
        PopupManager.GetInstance().AddMemoryPopup(girlID);
    }

    private void OnClickGirlExpansion()
    {
        PopupManager.GetInstance().AddGirlLimitExpansionPopup(girlID);
    }

    /// <summary>
    /// The lock button only shows a notice lasting 1.5; no request is sent.
    /// </summary>
    private void OnClickGirlExpansionLock()
    {
        PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("prepare_for_update"), 1.5f);
    }

    private void OnClickGirlExpansionMax()
    {
        PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("girl_expansion_max_alert"), 1.5f);
    }

    #region PINCH
    // At 100% zoom, how much zoom occurs per pixel of movement
    private float pinchSpeed = 0.0001f;

    // Min and max values for the scaling
    private float minScale = 1f;
    /// <summary>
    /// minScale and maxScale bound the pinch zoom. SetType also resets the portrait to minScale.
    /// </summary>
    private float maxScale = 2f;

    /// <summary>
    /// Adds the pinch delta directly to the portrait layer's current scale and clamps the result;
    /// for example 1.5 plus 0.7 gives 2.2, clamped to 2. The collider and scroll view are then
    /// refreshed to fit. portraitGirl must exist when this is called.
    /// </summary>
    void OnPinch(float deltaDistance)
    {
	    float curPinchSize = portraitGirl.transformLayer.transform.localScale.x;
	    float dest = curPinchSize + deltaDistance;
	    dest = Mathf.Clamp(dest, minScale, maxScale);
	    portraitGirl.transformLayer.transform.localScale = new Vector3(dest, dest, 1f);
        portraitGirl.SetBoxCollider();
        portraitScrollView.ResetPosition();
    }

    #endregion
}
