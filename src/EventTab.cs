/*
 * Shows one character's memory entries in three categories, Greeting, Dating and Occasion, as
 * three tabs, each with a scroll view of instantiated cell rows. SetData must run first: it loads
 * each category's sorted list through GetMemory, builds the rows through InitScroll, and reports
 * gift and new totals to the owner's callback. Each row reports its own counts back through
 * CallBack, which adds them to per-category counters and, when asked to repaint, refreshes the
 * badges and re-reports the totals. The click handlers switch the visible tab and restyle its
 * labels, and Update hides rows that lie outside a vertical window around the active scroll view.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// NGUI-based panel component. Every serialized reference below is dereferenced without null
/// checks, so each one must be assigned in the scene or prefab.
/// </summary>
public class EventTab : MonoBehaviour {

    /// <summary>
    /// Names the focused category tab. Update uses it to choose which rows to cull, and
    /// SelectCategory returns it.
    /// </summary>
    public enum FocusType {
        GreetingTab,
        DatingTab,
        OccasionTab,
    }

    /// <summary>
    /// Starts on Greeting, which matches SetData showing only the greeting tab and count label. The
    /// click handlers return early when the tab clicked is already the focused one.
    /// </summary>
    FocusType type = FocusType.GreetingTab;

    [SerializeField] UILabel girlNameLabel;


    [SerializeField] GameObject greetingTab;
    [SerializeField] GameObject datingTab;
    [SerializeField] GameObject occasionTab;

    /// <summary>
    /// Parents of the generated rows. Update reads each view's local y to decide which rows are
    /// visible.
    /// </summary>
    [SerializeField] UIScrollView greetingScrollView;
    [SerializeField] UIScrollView datingScrollView;
    [SerializeField] UIScrollView occasionScrollView;

    [SerializeField] MemoryCategoryButton greetingButton;
    [SerializeField] MemoryCategoryButton datingButton;
    [SerializeField] MemoryCategoryButton occasionButton;


    [SerializeField] UISprite gaugeSprite;
    [SerializeField] UILabel gaugeLabel;

    [SerializeField] UILabel greetingTitleLabel;
    [SerializeField] UILabel datingTitleLabel;
    [SerializeField] UILabel occasionTitleLabel;
    [SerializeField] UILabel greetingLabel;
    [SerializeField] UILabel datingLabel;
    [SerializeField] UILabel occasionLabel;

    /// <summary>
    /// Controls for the completion reward. SetData and Reflash choose between the normal and dimmed
    /// look, and hide the button once the reward is collected.
    /// </summary>
    [SerializeField] GameObject getButton;
    [SerializeField] UILabel getButtonLabel;
    [SerializeField] UISprite getButtonSprite;
    [SerializeField] GameObject getButtonNone;
    [SerializeField] GameObject getButtonDimmed;
    [SerializeField] BoxCollider getButtonCollider;


    [SerializeField] GirlRarityBar girlRarityBar;
    [SerializeField] UITexture girlIcon;

    [SerializeField] UISprite newSpriteGreeting;
    [SerializeField] UISprite giftSpriteGreeting;
    [SerializeField] UISprite newSpriteDating;
    [SerializeField] UISprite giftSpriteDating;
    [SerializeField] UISprite newSpriteOccasion;
    [SerializeField] UISprite giftSpriteOccasion;

    /// <summary>
    /// Controls for the "get all" button. It is enabled only while the summed gift count of the
    /// three categories is above zero.
    /// </summary>
    [SerializeField] UILabel getButtonMainLabel;
    [SerializeField] GameObject getButtonMain;
    [SerializeField] GameObject getButtonMainDimmed;
    [SerializeField] BoxCollider getButtonMainCollider;

    [SerializeField] GameObject cheatButton;
    // data
    int girlId;

    MyGirlInfo myGirlInfo;
    S_GirlInfo sGirlInfo;

    /// <summary>
    /// Built by GetMemory in SetData and rebuilt in Reflash. They stay null until then, so
    /// ResetButton, the tab handlers and GetAllReward need SetData to have run first.
    /// </summary>
    List<MemoryCell> greetingList;
    List<MemoryCell> datingList;
    List<MemoryCell> occasionList;

    /// <summary>
    /// Number of entries in each category that have a state object; the count labels show it over
    /// the list length.
    /// </summary>
    int greetingCount;
    int datingCount;
    int occasionCount;

    /// <summary>
    /// Supplied by the owner in SetData. It receives the combined gift and new totals tagged as
    /// EventTab, with repaint set to false.
    /// </summary>
    System.Action<CallBackClass> callback;

    /// <summary>
    /// Per-category counters that rows fill through CallBack. SetData and Reflash reset them to
    /// zero before rebuilding, so they reflect only the current rows.
    /// </summary>
    int greetingNewCount;
    int greetingGiftCount;

    int datingNewCount;
    int datingGiftCount;

    int occasionNewCount;
    int occasionGiftCount;

    // lists
    List<MemoryPopupEventCell> greetingCellList = new List<MemoryPopupEventCell>();
    /// <summary>
    /// Live rows per category, filled alongside the greeting list above. InitScroll destroys and
    /// refills them, and Update toggles their active state every frame.
    /// </summary>
    List<MemoryPopupEventCell> datingCellList = new List<MemoryPopupEventCell>();
    List<MemoryPopupEventCell> occasionCellList = new List<MemoryPopupEventCell>();

    bool bDebug = false;

	// Use this for initialization
	System.Collections.IEnumerator Start () {
        // Runs as a coroutine. The label set here gets a color prefix later, each time SetData or
        // Reflash decides whether the button is enabled.
        getButtonMainLabel.text = GameData.Instance.GetGameText("memory_get_button");

        // Until the memorial tutorial step is recorded as complete, touch is enabled on the text
        // tutorial before the half-second wait.
        if(!GameData.Instance.IsTutorialType(EnumCompletion.CMP_READY_MEMORIAL))
            TextTutorialManager.GetInstance().SetActiveTouch(true);

        yield return new WaitForSeconds(0.5f);

        // The check is repeated after the wait, so the tutorial step is set up only if it is still
        // incomplete at that moment.
        if (!GameData.Instance.IsTutorialType(EnumCompletion.CMP_READY_MEMORIAL)) {
            GameData.Instance.tutorialState = TUTORIALSTATE.MEMORY3;

            // Requires a child named exactly "GetButtonMain", because its transform is read two
            // lines below.
            GameObject button = Utility.FindChildObjectByName(gameObject, "GetButtonMain", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);

            TextTutorialManager.GetInstance().ReleaseTutorial();
            TextTutorialManager.GetInstance().SetButton(button);
            TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_Memory_Title_3"), GameData.Instance.GetContentText("Tutorial_Memory_Context_3"), GameData.Instance.GetContentText("Tutorial_Memory_Action_3"), new Vector3(-320.0f, 0.0f, 0.0f));
            // Points the finger focus at the button's local position, with the caption box offset
            // 320 units to the left.
            TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.FingerFlip, TextTutorialManager.FocusActionType.Scaling, Vector3.zero, button.transform.localPosition);

            // The trace event is sent before the tutorial plays, with the same completion key that
            // gates this block.
            GameData.Instance.TraceMATEvent("TRACE_TEXTTUTORIAL_DONE", EnumCompletion.CMP_READY_MEMORIAL);

            TextTutorialManager.GetInstance().PlayTutorial(1.0f);
        }
        yield return null;
	}
    /// <summary>
    /// Returns the currently focused tab; it does not change the selection.
    /// </summary>
    public FocusType SelectCategory() {
        return type;
    }
    /// <summary>
    /// Requires myGirlInfo from SetData. The image arrives asynchronously and is applied only when
    /// a texture comes back, with clamped wrapping so its edges do not repeat.
    /// </summary>
    public void LoadImage() {
        StartCoroutine(GirlImageManager.Instance.GetGirlImage(myGirlInfo, GirlImageManager.IMAGE_TYPE.GIRLMAIN_CELL, (tex, isReloaded) => {
            if (tex != null) {
                girlIcon.mainTexture = tex;
                girlIcon.mainTexture.wrapMode = TextureWrapMode.Clamp;
            }
        }));
    }
    /// <summary>
    /// The three coroutines have a single yield at their end, so all rows exist and have reported
    /// through CallBack before this method returns.
    /// </summary>
    void InitAllScroll() {
        StartCoroutine(InitScroll(greetingScrollView, greetingList, greetingCellList));
        StartCoroutine(InitScroll(datingScrollView, datingList, datingCellList));
        StartCoroutine(InitScroll(occasionScrollView, occasionList, occasionCellList));
    }
    /// <summary>
    /// Full setup for one character; call it before any other public method. Counters are zeroed
    /// before the rows are rebuilt, because rows add to them while InitAllScroll runs.
    /// </summary>
    public void SetData(int _girlId, MyGirlInfo _myGirlInfo, S_GirlInfo _sGirlInfo, System.Action<CallBackClass> _callback) {
        // init
        greetingNewCount = 0;
        greetingGiftCount = 0;
        datingNewCount = 0;
        datingGiftCount = 0;
        occasionNewCount = 0;
        occasionGiftCount = 0;

        callback = _callback;

        this.girlId = _girlId;
        myGirlInfo = _myGirlInfo;
        sGirlInfo = _sGirlInfo;

        // Nonzero progress rounds up, but only full progress shows 100. For example, 0.994 becomes
        // ceil(99.4)=100, is clamped to 99 and shows "99%"; 0.001 shows "1%"; 1.0 shows "100%".
        float amount = GameData.Instance.GetGirlMemoryProgress(girlId);
        gaugeSprite.fillAmount = amount;
        int n = amount >= 1.0f ? 100 : (int)Mathf.Min(Mathf.Ceil(amount * 100.0f), 99);
        gaugeLabel.text = n + "%";

        girlNameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);

        girlRarityBar.SetData(myGirlInfo);
        // label text
        greetingList = GetMemory(girlId, "Greeting", out greetingCount);
        datingList = GetMemory(girlId, "Dating", out datingCount);
        occasionList = GetMemory(girlId, "Occasion", out occasionCount);

        // NGUI color tags: gold for the focused greeting tab and grey for the others. The text
        // reads (entries with state / all entries), for example "(3/10)".
        greetingLabel.text = "[f5bb41](" + greetingCount + "/" + greetingList.Count + ")";
        datingLabel.text = "[AEAEAE](" + datingCount + "/" + datingList.Count + ")";
        occasionLabel.text = "[AEAEAE](" + occasionCount + "/" + occasionList.Count + ")"; ;

        // Only the focused tab's count label is visible; the tab handlers move this flag along
        // with the focus.
        greetingLabel.enabled = true;
        datingLabel.enabled = false;
        occasionLabel.enabled = false;

        greetingTitleLabel.text = GameData.Instance.GetGameText("memory_greeting_category");
        datingTitleLabel.text = GameData.Instance.GetGameText("memory_dating_category");
        occasionTitleLabel.text = GameData.Instance.GetGameText("memory_occasion_category");

        // init all scroll
        InitAllScroll();

        int value = 0;
        value = greetingGiftCount + datingGiftCount + occasionGiftCount;
        // The gift total is reused further down to enable or dim the "get all" button.
        callback(new CallBackClass(CallBackClass.CategoryType.EventTab, CallBackClass.ValueType.Gift, value, false));

        int value2_1 = 0;
        value2_1 = greetingNewCount + datingNewCount + occasionNewCount;
        callback(new CallBackClass(CallBackClass.CategoryType.EventTab, CallBackClass.ValueType.New, value2_1, false));

        // A gift badge takes priority over a new badge. Gift 0 with new 2 shows "new"; gift 1 with
        // new 3 shows only "gift". SetData only turns badges on, while Reflash and CallBack with
        // repaint also turn them off.
        if (greetingGiftCount == 0 && greetingNewCount > 0)
            newSpriteGreeting.gameObject.SetActive(true);
        if (greetingGiftCount > 0)
            giftSpriteGreeting.gameObject.SetActive(true);

        if (datingGiftCount == 0 && datingNewCount > 0)
            newSpriteDating.gameObject.SetActive(true);
        if (datingGiftCount > 0)
            giftSpriteDating.gameObject.SetActive(true);

        if (occasionGiftCount == 0 && occasionNewCount > 0)
            newSpriteOccasion.gameObject.SetActive(true);
        if (occasionGiftCount > 0)
            giftSpriteOccasion.gameObject.SetActive(true);

        // all get button
        S_GirlMemory obj = GameData.Instance.GetGirlMemoryCompleteReward(girlId);
        // The reward row is dereferenced in both branches, so it must exist. The button is active
        // when a state exists and the reward value is positive, and it is hidden once that state
        // is GOT; otherwise it is dimmed, unclickable and grey.
        MemoryState ms = GameData.Instance.GetGirlMemoryCompleteRewardState(girlId);
        if (ms != null && obj.Rewardvalue > 0) {
            getButtonNone.SetActive(true);
            getButtonDimmed.SetActive(false);

            getButtonLabel.text = "[FFFDCA]" + obj.Rewardvalue;
            if (ms.RewardState == (int)MemoryState.State.GOT)
                getButton.SetActive(false);
        }
        else {
            getButtonNone.SetActive(false);
            getButtonDimmed.SetActive(true);
            getButtonCollider.enabled = false;

            getButtonLabel.text = "[787878]" + obj.Rewardvalue;
            getButtonLabel.effectColor = new Color(50.0f / 255.0f,50.0f / 255.0f,50.0f / 255.0f);
            getButtonSprite.alpha = 100.0f / 255.0f;
        }

        // Leaves only the greeting tab visible, matching the initial focus.
        datingTab.SetActive(false);
        occasionTab.SetActive(false);

        // Uses the gift total from above: any collectable gift enables the button, and zero dims
        // it and turns off its collider.
        if (value > 0)
        {
            getButtonMain.SetActive(true);
            getButtonMainDimmed.SetActive(false);
            getButtonMainCollider.enabled = true;

            getButtonMainLabel.text = "[FFFFFF]" + GameData.Instance.GetGameText("memory_get_button");
        }
        else
        {
            getButtonMain.SetActive(false);
            getButtonMainDimmed.SetActive(true);
            getButtonMainCollider.enabled = false;

            getButtonMainLabel.text = "[969696]" + GameData.Instance.GetGameText("memory_get_button");
        }
    }
    /// <summary>
    /// Entries come from table indices first up to, but not including, last; if first is not below
    /// last, the result is an empty list with count 0. Each entry is added whether or not it has a
    /// state, and count includes only those with a state.
    /// </summary>
    public List<MemoryCell> GetMemory(int _girlId, string category, out int count) {
        count = 0;
        List<MemoryCell> list = new List<MemoryCell>();

        int first,last;
        GameData.Instance.GetMemorySet(_girlId, category, out first, out last);


        for (int i = first; i < last; i++) {
            S_GirlMemory sGirlMemory = GameData.Instance.girlMemoryTable.GetGirlMemory(i);
            MemoryState ms = GameData.Instance.GetGirlMemoryState(_girlId, sGirlMemory.Id);
            if (ms != null)
            {
                ++count;
            }

            list.Add(new MemoryCell(sGirlMemory, ms));
        }

        // state 우선 정렬, 이벤트 ID
        list.Sort((MemoryCell a, MemoryCell b) => {
            // An entry without a state sorts as LOCKED, so it groups with locked entries.
            int stateA = a.memState != null ? a.memState.RewardState : (int)MemoryState.State.LOCKED;
            int stateB = b.memState != null ? b.memState.RewardState : (int)MemoryState.State.LOCKED;


            // Sorts by reward state in ascending numeric order; entries with equal state are
            // ordered by descending Id, so Id 8 comes before Id 5.
            int compare = stateA.CompareTo(stateB);
            if (compare == 0)
                compare = b.memory.Id.CompareTo(a.memory.Id);

            return compare;
        });

        return list;
    }
    /// <summary>
    /// Rebuilds everything after the data has changed, keeping the current focus. Each category is
    /// reset, reloaded, rebuilt and re-badged in that order, so its badge check sees the counts its
    /// new rows just reported. Unlike SetData, the reward label gets no color prefix and the dimmed
    /// branch leaves label and sprite colors unchanged.
    /// </summary>
    public void Reflash() {
        S_GirlMemory obj = GameData.Instance.GetGirlMemoryCompleteReward(girlId);
        MemoryState ms = GameData.Instance.GetGirlMemoryCompleteRewardState(girlId);
        if (ms != null && obj.Rewardvalue > 0) {
            getButtonNone.SetActive(true);
            getButtonDimmed.SetActive(false);

            getButtonLabel.text = "" + obj.Rewardvalue;
            if (ms.RewardState == (int)MemoryState.State.GOT)
                getButton.SetActive(false);
        }
        else {
            getButtonNone.SetActive(false);
            getButtonDimmed.SetActive(true);
            getButtonCollider.enabled = false;

            getButtonLabel.text = "" + obj.Rewardvalue;
        }




        // init
        greetingNewCount = 0;
        greetingGiftCount = 0;

        // Badges are switched off before the rebuild, so a category that no longer qualifies loses
        // its badge.
        newSpriteGreeting.gameObject.SetActive(false);
        giftSpriteGreeting.gameObject.SetActive(false);

        // label text
        greetingList = GetMemory(girlId, "Greeting", out greetingCount);
        // The label color follows whichever tab object is currently visible, not the focus field.
        if (greetingTab.activeSelf)
            greetingLabel.text = "[f5bb41](" + greetingCount + "/" + greetingList.Count + ")";
        else
            greetingLabel.text = "[AEAEAE](" + greetingCount + "/" + greetingList.Count + ")";

        StartCoroutine(InitScroll(greetingScrollView, greetingList, greetingCellList));

        if (greetingGiftCount == 0 && greetingNewCount > 0)
            newSpriteGreeting.gameObject.SetActive(true);
        if (greetingGiftCount > 0)
            giftSpriteGreeting.gameObject.SetActive(true);

        // init
        datingNewCount = 0;
        datingGiftCount = 0;

        newSpriteDating.gameObject.SetActive(false);
        giftSpriteDating.gameObject.SetActive(false);

        // label text
        datingList = GetMemory(girlId, "Dating", out datingCount);
        if (datingTab.activeSelf)
            datingLabel.text = "[f5bb41](" + datingCount + "/" + datingList.Count + ")";
        else
            datingLabel.text = "[AEAEAE](" + datingCount + "/" + datingList.Count + ")";

        StartCoroutine(InitScroll(datingScrollView, datingList, datingCellList));

        if (datingGiftCount == 0 && datingNewCount > 0)
            newSpriteDating.gameObject.SetActive(true);
        if (datingGiftCount > 0)
            giftSpriteDating.gameObject.SetActive(true);

        // init
        occasionNewCount = 0;
        occasionGiftCount = 0;

        newSpriteOccasion.gameObject.SetActive(false);
        giftSpriteOccasion.gameObject.SetActive(false);

        // label text
        occasionList = GetMemory(girlId, "Occasion", out occasionCount);
        if (occasionTab.activeSelf)
            occasionLabel.text = "[f5bb41](" + occasionCount + "/" + occasionList.Count + ")";
        else
            occasionLabel.text = "[AEAEAE](" + occasionCount + "/" + occasionList.Count + ")";
        StartCoroutine(InitScroll(occasionScrollView, occasionList, occasionCellList));

        if (occasionGiftCount == 0 && occasionNewCount > 0)
            newSpriteOccasion.gameObject.SetActive(true);
        if (occasionGiftCount > 0)
            giftSpriteOccasion.gameObject.SetActive(true);

        // Totals are sent only after all three categories are rebuilt, so the owner receives
        // complete sums.
        int giftTotal = 0;
        giftTotal = greetingGiftCount + datingGiftCount + occasionGiftCount;
        callback(new CallBackClass(CallBackClass.CategoryType.EventTab, CallBackClass.ValueType.Gift, giftTotal, false));

        int newTotal = 0;
        newTotal = greetingNewCount + datingNewCount + occasionNewCount;
        callback(new CallBackClass(CallBackClass.CategoryType.EventTab, CallBackClass.ValueType.New, newTotal, false));


        if (giftTotal > 0)
        {
            getButtonMain.SetActive(true);
            getButtonMainDimmed.SetActive(false);
            getButtonMainCollider.enabled = true;

            getButtonMainLabel.text = "[FFFFFF]" + GameData.Instance.GetGameText("memory_get_button");
        }
        else
        {
            getButtonMain.SetActive(false);
            getButtonMainDimmed.SetActive(true);
            getButtonMainCollider.enabled = false;

            getButtonMainLabel.text = "[969696]" + GameData.Instance.GetGameText("memory_get_button");
        }
    }
    /// <summary>
    /// Gathers every entry in the three lists whose state is COMPLETE into one request for this
    /// character, then shows a network loading dialog with a 10-second timeout. The request is sent
    /// even when nothing is COMPLETE.
    /// </summary>
    public void GetAllReward(FocusType ftype)
    {
        GirlMemory.Builder girlMemory = GirlMemory.CreateBuilder();
        {
            girlMemory.SetGirlid(girlId);
            foreach (MemoryCell memoryCell in greetingList)
            {
                MemoryState memState = memoryCell.memState;
                if (memState != null && memState.RewardState == (int)MemoryState.State.COMPLETE)
                {
                    girlMemory.AddMemory(MemoryState.CreateBuilder().SetId(memState.Id).Build());
                }
            }
            foreach (MemoryCell memoryCell in datingList)
            {
                MemoryState memState = memoryCell.memState;
                if (memState != null && memState.RewardState == (int)MemoryState.State.COMPLETE)
                {
                    girlMemory.AddMemory(MemoryState.CreateBuilder().SetId(memState.Id).Build());
                }
            }
            foreach (MemoryCell memoryCell in occasionList)
            {
                MemoryState memState = memoryCell.memState;
                if (memState != null && memState.RewardState == (int)MemoryState.State.COMPLETE)
                {
                    girlMemory.AddMemory(MemoryState.CreateBuilder().SetId(memState.Id).Build());
                }
            }
        }
        {
            GirlMemorySet.Builder girlMemorySet = GirlMemorySet.CreateBuilder();
            girlMemorySet.AddGirlMemory(girlMemory.Build());
            // Sends a single message wrapping one character's set; the loading dialog is started
            // right after the send.
            Session.Instance._.Send(MsgGetGirlMemoryRewardReq.CreateBuilder().SetGirlMemorySet(girlMemorySet.Build()).Build());

            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false); }, null);
        }
    }
    /// <summary>
    /// Plays the tab sound, then sends a reward request for memory Id 1 of this character and shows
    /// the same loading dialog. After that it stores a new-badge entry with fixed values and saves
    /// the badge data.
    /// </summary>
    public void OnClickGet()
    {
        UXAudio.OnTab();

        GirlMemory.Builder girlMemory = GirlMemory.CreateBuilder();
        {
            girlMemory.SetGirlid(girlId);
            girlMemory.AddMemory(MemoryState.CreateBuilder().SetId(1).Build());
        }
        {
            GirlMemorySet.Builder girlMemorySet = GirlMemorySet.CreateBuilder();
            girlMemorySet.AddGirlMemory(girlMemory);
            Session.Instance._.Send(MsgGetGirlMemoryRewardReq.CreateBuilder().SetGirlMemorySet(girlMemorySet.Build()).Build());

            LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => { GameData.Instance.NetworkTimeout(false); }, null);
        }

        // NEW 배지 보이기 처리 
        GameData.Instance.newBadge.InsertNewBadgeData(new NewBadgeData(1, 1));
        GameData.Instance.newBadge.SaveNewBadgeString();
    }

    /// <summary>
    /// Acts only when the focus changes. The focused tab's title is enlarged to 28 and raised, its
    /// count label is shown and moved, and its visible badges are raised 10 units (y 32 and 43
    /// instead of 22 and 33).
    /// </summary>
    public void OnClickGreeting() {
        if (type != FocusType.GreetingTab){
            UXAudio.OnTab();

            type = FocusType.GreetingTab;
            greetingButton.SetFocus(true, null, null);
            datingButton.SetFocus(false, null, null);
            occasionButton.SetFocus(false, null, null);

            greetingTab.SetActive(true);
            datingTab.SetActive(false);
            occasionTab.SetActive(false);

            greetingLabel.text = "[f5bb41](" + greetingCount + "/" + greetingList.Count + ")";
            greetingLabel.transform.localPosition = new Vector3(2.0f, -17.0f, 0.0f);
            datingLabel.enabled = false;
            occasionLabel.enabled = false;
            greetingLabel.enabled = true;

            greetingTitleLabel.fontSize = 28;
            greetingTitleLabel.transform.localPosition = new Vector3(0.0f, 25.0f, 0.0f);
            datingTitleLabel.fontSize = 26;
            datingTitleLabel.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);
            occasionTitleLabel.fontSize = 26;
            occasionTitleLabel.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);

            // Only active badges are moved. A badge that is inactive keeps its old position until
            // a later tab change while it is active.
            if (newSpriteGreeting.gameObject.activeSelf)
            {
                newSpriteGreeting.transform.localPosition = new Vector3(111.0f, 32.0f, 0.0f);
            }
            if (giftSpriteGreeting.gameObject.activeSelf)
            {
                giftSpriteGreeting.transform.localPosition = new Vector3(134.0f, 43.0f, 0.0f);
            }
            if (newSpriteDating.gameObject.activeSelf)
            {
                newSpriteDating.transform.localPosition = new Vector3(111.0f, 22.0f, 0.0f);
            }
            if (giftSpriteDating.gameObject.activeSelf)
            {
                giftSpriteDating.transform.localPosition = new Vector3(134.0f, 33.0f, 0.0f);
            }
            if (newSpriteOccasion.gameObject.activeSelf)
            {
                newSpriteOccasion.transform.localPosition = new Vector3(111.0f, 22.0f, 0.0f);
            }
            if (giftSpriteOccasion.gameObject.activeSelf)
            {
                giftSpriteOccasion.transform.localPosition = new Vector3(134.0f, 33.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// Same as OnClickGreeting, with the dating tab as the focused one.
    /// </summary>
    public void OnClickDating() {
        if (type != FocusType.DatingTab) {
            UXAudio.OnTab();


            type = FocusType.DatingTab;
            greetingButton.SetFocus(false, null, null);
            datingButton.SetFocus(true, null, null);
            occasionButton.SetFocus(false, null, null);

            greetingTab.SetActive(false);
            datingTab.SetActive(true);
            occasionTab.SetActive(false);

            datingLabel.text = "[f5bb41](" + datingCount + "/" + datingList.Count + ")";
            datingLabel.transform.localPosition = new Vector3(2.0f, -17.0f, 0.0f);

            greetingLabel.enabled = false;
            datingLabel.enabled = true;
            occasionLabel.enabled = false;

            greetingTitleLabel.fontSize = 26;
            greetingTitleLabel.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);

            datingTitleLabel.fontSize = 28;
            datingTitleLabel.transform.localPosition = new Vector3(0.0f, 25.0f, 0.0f);

            occasionTitleLabel.fontSize = 26;
            occasionTitleLabel.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);

            if (newSpriteGreeting.gameObject.activeSelf)
            {
                newSpriteGreeting.transform.localPosition = new Vector3(111.0f, 22.0f, 0.0f);
            }
            if (giftSpriteGreeting.gameObject.activeSelf)
            {
                giftSpriteGreeting.transform.localPosition = new Vector3(134.0f, 33.0f, 0.0f);
            }
            if (newSpriteDating.gameObject.activeSelf)
            {
                newSpriteDating.transform.localPosition = new Vector3(111.0f, 32.0f, 0.0f);
            }
            if (giftSpriteDating.gameObject.activeSelf)
            {
                giftSpriteDating.transform.localPosition = new Vector3(134.0f, 43.0f, 0.0f);
            }
            if (newSpriteOccasion.gameObject.activeSelf)
            {
                newSpriteOccasion.transform.localPosition = new Vector3(111.0f, 22.0f, 0.0f);
            }
            if (giftSpriteOccasion.gameObject.activeSelf)
            {
                giftSpriteOccasion.transform.localPosition = new Vector3(134.0f, 33.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// Same as OnClickGreeting, with the occasion tab as the focused one.
    /// </summary>
    public void OnClickOccasion() {
        if (type != FocusType.OccasionTab) {
            UXAudio.OnTab();

            type = FocusType.OccasionTab;
            greetingButton.SetFocus(false, null, null);
            datingButton.SetFocus(false, null, null);
            occasionButton.SetFocus(true, null, null);

            greetingTab.SetActive(false);
            datingTab.SetActive(false);
            occasionTab.SetActive(true);

            occasionLabel.text = "[f5bb41](" + occasionCount + "/" + occasionList.Count + ")";
            occasionLabel.transform.localPosition = new Vector3(2.0f, -17.0f, 0.0f);

            greetingLabel.enabled = false;
            datingLabel.enabled = false;
            occasionLabel.enabled = true;

            greetingTitleLabel.fontSize = 26;
            greetingTitleLabel.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);


            datingTitleLabel.fontSize = 26;
            datingTitleLabel.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);

            occasionTitleLabel.fontSize = 28;
            occasionTitleLabel.transform.localPosition = new Vector3(0.0f, 25.0f, 0.0f);

            if (newSpriteGreeting.gameObject.activeSelf)
            {
                newSpriteGreeting.transform.localPosition = new Vector3(111.0f, 22.0f, 0.0f);
            }
            if (giftSpriteGreeting.gameObject.activeSelf)
            {
                giftSpriteGreeting.transform.localPosition = new Vector3(134.0f, 33.0f, 0.0f);
            }
            if (newSpriteDating.gameObject.activeSelf)
            {
                newSpriteDating.transform.localPosition = new Vector3(111.0f, 22.0f, 0.0f);
            }
            if (giftSpriteDating.gameObject.activeSelf)
            {
                giftSpriteDating.transform.localPosition = new Vector3(134.0f, 33.0f, 0.0f);
            }
            if (newSpriteOccasion.gameObject.activeSelf)
            {
                newSpriteOccasion.transform.localPosition = new Vector3(111.0f, 32.0f, 0.0f);
            }
            if (giftSpriteOccasion.gameObject.activeSelf)
            {
                giftSpriteOccasion.transform.localPosition = new Vector3(134.0f, 43.0f, 0.0f);
            }
        }
    }

    /// <summary>
    /// Forces focus back to Greeting with no sound and no early return. It places labels at
    /// positions different from the click handlers (for example 91,-2 instead of 2,-17), and it
    /// leaves the badge positions and the count labels' enabled flags unchanged.
    /// </summary>
    public void ResetButton() {
        type = FocusType.GreetingTab;

        greetingLabel.text = "[f5bb41](" + greetingCount + "/" + greetingList.Count + ")";
        greetingLabel.transform.localPosition = new Vector3(91.0f, -2.0f, 0.0f);
        datingLabel.text = "[AEAEAE](" + datingCount + "/" + datingList.Count + ")";
        datingLabel.transform.localPosition = new Vector3(91.0f, -12.0f, 0.0f);
        occasionLabel.text = "[AEAEAE](" + occasionCount + "/" + occasionList.Count + ")"; ;
        occasionLabel.transform.localPosition = new Vector3(91.0f, -12.0f, 0.0f);

        greetingTitleLabel.fontSize = 28;
        greetingTitleLabel.transform.localPosition = new Vector3(-35.0f, 12.0f, 0.0f);
        datingTitleLabel.fontSize = 26;
        datingTitleLabel.transform.localPosition = new Vector3(-35.0f, 2.0f, 0.0f);
        occasionTitleLabel.fontSize = 26;
        occasionTitleLabel.transform.localPosition = new Vector3(-35.0f, 2.0f, 0.0f);

        greetingButton.SetFocus(true, null, null);
        datingButton.SetFocus(false, null, null);
        occasionButton.SetFocus(false, null, null);

        greetingTab.SetActive(true);
        datingTab.SetActive(false);
        occasionTab.SetActive(false);
    }
    /// <summary>
    /// Replaces a category's rows. Old rows are destroyed, and each entry gets a new prefab
    /// instance placed 87 units apart, so three entries sit at y 0, 87 and 174. Then the view is
    /// reset to its start.
    /// </summary>
    System.Collections.IEnumerator InitScroll(UIScrollView scrollView, List<MemoryCell> list, List<MemoryPopupEventCell> cellList) {
        if (cellList.Count > 0) {
            // Unity's Destroy is deferred to the end of the frame, so old rows still exist while
            // the new ones are created; clearing the list keeps Update from touching them.
            foreach (MemoryPopupEventCell cell in cellList)
                Destroy(cell.gameObject);
            cellList.Clear();
        }
        int yPos = 0;
        foreach (MemoryCell memoryCell in list)
        {
            GameObject cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/MemoryPopupEventCell", null)) as GameObject;
            cellObject.transform.parent = scrollView.transform;
            cellObject.transform.localScale = Vector3.one;
            cellObject.transform.localPosition = new Vector3(0, yPos);
            yPos += 87;

            MemoryPopupEventCell cell = cellObject.GetComponent<MemoryPopupEventCell>();

            // Every row reports its new and gift counts to this component's CallBack.
            cell.SetData(memoryCell, new System.Action<CallBackClass>(CallBack));

            cellList.Add(cell);
        }
        scrollView.ResetPosition();
        yield return null;
    }
    /// <summary>
    /// Adds the reported value to the matching category counter, exactly as given. Values tagged
    /// EventTab or any other category change nothing. Only when repaint is set are the badges
    /// redrawn and the totals re-sent to the owner.
    /// </summary>
    public void CallBack(CallBackClass value) {
        switch (value.categoryType) {
            case CallBackClass.CategoryType.Greeting: {
                    switch (value.valueType) {
                        case CallBackClass.ValueType.New:
                            greetingNewCount += value.value;
                            break;
                        case CallBackClass.ValueType.Gift:
                            greetingGiftCount += value.value;
                            break;
                        default:
                            break;
                    }
                }
                break;
            case CallBackClass.CategoryType.Dating: {
                    switch (value.valueType) {
                        case CallBackClass.ValueType.New:
                            datingNewCount += value.value;
                            break;
                        case CallBackClass.ValueType.Gift:
                            datingGiftCount += value.value;
                            break;
                        default:
                            break;
                    }
                }
                break;
            case CallBackClass.CategoryType.Occasion: {
                    switch (value.valueType) {
                        case CallBackClass.ValueType.New:
                            occasionNewCount += value.value;
                            break;
                        case CallBackClass.ValueType.Gift:
                            occasionGiftCount += value.value;
                            break;
                        default:
                            break;
                    }
                }
                break;
            default:
                break;
        }


        // Badges are set both ways here. For example, greeting gift 1 and new 2, after a Gift
        // report of -1, becomes gift 0: the new badge shows and the gift badge hides.
        if (value.repaint)
        {
            if (greetingGiftCount == 0 && greetingNewCount > 0)
                newSpriteGreeting.gameObject.SetActive(true);
            else
                newSpriteGreeting.gameObject.SetActive(false);

            if (greetingGiftCount > 0)
                giftSpriteGreeting.gameObject.SetActive(true);
            else
                giftSpriteGreeting.gameObject.SetActive(false);



            if (datingGiftCount == 0 && datingNewCount > 0)
                newSpriteDating.gameObject.SetActive(true);
            else
                newSpriteDating.gameObject.SetActive(false);

            if (datingGiftCount > 0)
                giftSpriteDating.gameObject.SetActive(true);
            else
                giftSpriteDating.gameObject.SetActive(false);


            if (occasionGiftCount == 0 && occasionNewCount > 0)
                newSpriteOccasion.gameObject.SetActive(true);
            else
                newSpriteOccasion.gameObject.SetActive(false);

            if (occasionGiftCount > 0)
                giftSpriteOccasion.gameObject.SetActive(true);
            else
                giftSpriteOccasion.gameObject.SetActive(false);

            int total = 0;
            total = greetingGiftCount + datingGiftCount + occasionGiftCount;
            // Forwarded with repaint false, tagged as this tab's totals, matching the reports sent
            // by SetData and Reflash.
            callback(new CallBackClass(CallBackClass.CategoryType.EventTab, CallBackClass.ValueType.Gift, total, false));

            total = greetingNewCount + datingNewCount + occasionNewCount;
            callback(new CallBackClass(CallBackClass.CategoryType.EventTab, CallBackClass.ValueType.New, total, false));
        }
    }

    /// <summary>
    /// Calls GetMemoryByForce on every live row in all three categories, in Greeting, Dating,
    /// Occasion order.
    /// </summary>
    void OnClickCheat()
	{
        foreach(MemoryPopupEventCell cell in greetingCellList)
        {
            cell.GetMemoryByForce();
        }
        foreach (MemoryPopupEventCell cell in datingCellList)
        {
            cell.GetMemoryByForce();
        }
        foreach (MemoryPopupEventCell cell in occasionCellList)
        {
            cell.GetMemoryByForce();
        }
	}

    /// <summary>
    /// Runs each frame, for the focused tab only; rows of hidden tabs keep their last active state.
    /// </summary>
    void Update()
    {
        float tabScrollViewY = 0f;
        List<MemoryPopupEventCell> cellList = null;

        switch (type)
        {
            case FocusType.GreetingTab:
                tabScrollViewY = greetingScrollView.gameObject.transform.localPosition.y;
                cellList = greetingCellList;
                break;
            case FocusType.DatingTab:
                tabScrollViewY = datingScrollView.gameObject.transform.localPosition.y;
                cellList = datingCellList;
                break;
            case FocusType.OccasionTab:
                tabScrollViewY = occasionScrollView.gameObject.transform.localPosition.y;
                cellList = occasionCellList;
                break;
        }

        foreach (MemoryPopupEventCell cell in cellList)
        {
            float y = cell.gameObject.transform.localPosition.y;

            // A row is active only while its y plus the scroll view's y lies strictly between -600
            // and 500. A row at 870 with the view at -400 gives 470 and is shown; with the view at
            // -300 it gives 570 and is hidden.
            if ((y + tabScrollViewY) > -600f && (y + tabScrollViewY) < 500f)
            {
                if (cell.gameObject.activeSelf == false)
                {
                    cell.gameObject.SetActive(true);
                }
            }
            else
            {
                if (cell.gameObject.activeSelf == true)
                {
                    cell.gameObject.SetActive(false);
                }
            }
        }
    }
}
