/*
 * Creates, stacks and tracks the game's popup windows from one scene-wide manager. Most public Add
 * methods follow the same path: PrepareAddingPopup plays the open sound, a Load helper
 * instantiates a prefab from Prefabs/Popup, the popup's component is filled with the caller's
 * data, and AfterInstantiatingPopup opens it before it is returned. LoadPopupObject and
 * LoadPopupObjectfromResources parent the new object under this manager, set its UIPanel depth 10
 * above the current top popup, and append it to popupList, whose last entry the depth, back-button
 * and rollback code treat as the topmost popup. Notices loaded through LoadNoticeObject go into a
 * separate noticeList on a depth layer 1000 higher. A few popups are also kept in fields so they
 * can later be refreshed, reused, cancelled or closed.
 */
using System.Collections.Generic;
using UnityEngine;
using boolean = System.Boolean;

public class PopupManager : MonoBehaviour {

    /// <summary>
    /// Store tabs the purchase prompts open: coins (5) and cash (6).
    /// </summary>
    public enum STORE_TAP_TYPE
    {
        PURCHASE_GOLD = 5,
        PURCHASE_CASH = 6,
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetInstance returns null before this component
    /// wakes and after it is destroyed. If two managers exist, the one that woke last is the one
    /// returned.
    /// </summary>
    private static PopupManager _instance = null;

    /// <summary>
    /// Popups in the order they were loaded. The last entry counts as the top of the stack:
    /// GetNewPopupDepth stacks new popups above it and OnClickBackRemovePopup acts on it.
    /// </summary>
    private List<Popup> popupList = new List<Popup>();
    private List<Popup> noticeList = new List<Popup>(); // 공지사항은 popupList와 별도로 관리한다 (공지사항은 팝업보다 먼져 보여야 하므로 )
    /// <summary>
    /// Filled only by LoadNpuObject. AddNPUPopup loads through LoadPopupObject, so the popup it
    /// creates is tracked in popupList, not here.
    /// </summary>
    private List<Popup> npuPopupList = new List<Popup>();

    /// <summary>
    /// Extra depth added to the first notice only, which puts the notice layer above the popup
    /// layer. For example, with a manager panel depth of 0 the first notice gets 0 + 10 + 1000 =
    /// 1010.
    /// </summary>
    private int noticeDefaultAddDepth = 1000; // default

    GameObject playerCar;
    GameObject enemyCar;

    /// <summary>
    /// This class only ever deactivates the blur object, when RemovePopup(Popup) leaves popupList
    /// empty. Turning it on is done elsewhere.
    /// </summary>
    public UnityEngine.GameObject blurTexture;

    /// <summary>
    /// Holds the last popup made by AddStorePopup so ReflashStorePopup can reach it. It is also
    /// public, so other code can set it.
    /// </summary>
    public StorePopup storePopup;
    public MemoryPopup memoryPopup;
    public FriendListPopup friendListPopup;
    public PassengerSelectPopup passengerSelectPopup;
    public WorldTourRewardPopup worldTourRewardPopup;
    /// <summary>
    /// Set by AddNPUPopup and never reset here. The null checks in CloseNPUPopup, CancelNPUPopup
    /// and OnClickBackRemovePopup depend on Unity's == treating a destroyed component as null.
    /// </summary>
    private NPUPopup npuPopup;

    /// <summary>
    /// True while the quit-confirmation popup from AddAppClosePopup is open. It is cleared by that
    /// popup's callback or by RemoveAppClosePopup.
    /// </summary>
    bool isExitPopup = false;
    Popup exitPopup;

    #region ClassProperty

    public bool GetIsExitPopup()
    {
        return isExitPopup;
    }

    /// <summary>
    /// Closes the quit-confirmation popup if one is still referenced, then resets both the flag and
    /// the reference. With no exit popup open, it only resets the flag.
    /// </summary>
    public void RemoveAppClosePopup()
    {
        if (exitPopup != null)
        {
            exitPopup.Close(true);
        }

        isExitPopup = false;
        exitPopup = null;
    }

    //스토어 팝업 리플래쉬
    public void ReflashStorePopup()
    {
        // Unity's == also reports a destroyed store popup as null, so a closed store is skipped
        // here.
        if (storePopup != null)
            storePopup.Reflash();
    }


    //GetInstance
    public static PopupManager GetInstance()
    {
        return _instance;
    }

    void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// Both lists are closed before _instance is cleared, so GetInstance still returns this manager
    /// while those Close calls run.
    /// </summary>
    void OnDestroy()
    {
        CloseAllPopup();
        _instance = null;
    }

    /// <summary>
    /// Scans popupList from the bottom and returns the first popup whose runtime type is exactly T.
    /// Subclasses of T do not match, and notices are not searched. Returns default(T), null for
    /// reference types, when nothing matches.
    /// </summary>
    public T GetPopup<T>()
    {
        foreach (Popup p in popupList)
        {
            if (p.GetType() == typeof(T))
            {
                // p's runtime type already equals T, so Convert.ChangeType returns the same
                // instance, cast to T.
                return (T)System.Convert.ChangeType(p, typeof(T));
            }
        }
        return default(T);
    }

    /// <summary>
    /// Returns the live list, not a copy. Adding to or removing from it changes the stack this
    /// manager uses for depth and back handling.
    /// </summary>
    public List<Popup> GetPopupList()
    {
        return popupList;
    }
    #endregion

    #region Update
    void Start()
    {

        // Empties the list without closing anything. A popup added before this Start runs stays on
        // screen but is no longer tracked, so popups should only be added after the manager has
        // started.
        popupList.Clear();
    }

    bool allPopupHide = false;
    /// <summary>
    /// Toggles the active state of every tracked popup; notices in noticeList are left alone. The
    /// flag is only stored, and the load helpers do not read it, so a popup added while hidden
    /// still appears.
    /// </summary>
    public void HideAllPopup(bool hide)
    {
        allPopupHide = hide;
        foreach (Popup popup in popupList)
        {
            popup.gameObject.SetActive(!allPopupHide);
        }
    }

    public bool GetAllPopupHide()
    {
        return allPopupHide;
    }

    /// <summary>
    /// Counts popupList only. Notices and the npuPopupList entries are not included.
    /// </summary>
    public int NumberOfPopups {
        get {
            return popupList.Count;
        }
    }

    /// <summary>
    /// RemovePopup(Popup) reads this after removing an entry to decide whether the blur should go
    /// off.
    /// </summary>
    public bool isOpened {
        get {
            return popupList.Count > 0;
        }
    }

    #endregion

    #region Popup Add

    /// <summary>
    /// Called at the start of most Add methods, before any prefab is loaded, so the open sound
    /// plays even if loading then fails.
    /// </summary>
    private void PrepareAddingPopup() {
        UXAudio.OnPopupOpen();
    }

    /// <summary>
    /// Opening is the last step of the Add methods. The contents and depth are set before it, and
    /// some popups register an openCallback before it so their data is filled in at open time.
    /// </summary>
    private void AfterInstantiatingPopup(Popup popup) {
        popup.Open();
    }

    /// <summary>
    /// Stacks 10 depth units above the current top popup. For example, if the manager panel has
    /// depth 0, the first popup gets 10 and the next gets 20. If the top popup has no UIPanel, the
    /// count falls back to manager depth + 10, so it may share a depth with an earlier popup.
    /// </summary>
    private int GetNewPopupDepth()
    {
        if (popupList.Count == 0) {
            return gameObject.GetComponent<UIPanel>().depth + 10;
        }
        else {
            var prevDepthPanel = popupList[popupList.Count - 1].GetComponent<UIPanel>();
            if (prevDepthPanel != null) {
                return prevDepthPanel.depth + 10;
            }
            else {
                return gameObject.GetComponent<UIPanel>().depth + 10;
            }
        }
    }

    /// <summary>
    /// Loads the prefab through ResourceManager, places it under this manager and registers it as
    /// the new top of popupList. A depth of -1 means "stack automatically"; any other value is used
    /// as the exact panel depth, so popupList order and panel depth can disagree.
    /// </summary>
    private GameObject LoadPopupObject(string prefabName, int depth = -1)
    {
        var popupObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Popup/" + prefabName) as GameObject) as GameObject;

        // Setting transform.parent keeps the world position, which changes localPosition. Saving
        // it first and restoring it after reparenting keeps the prefab's own offset, now relative
        // to this manager, and the scale is reset to one for the same reason.
        Vector3 tempPos = popupObject.transform.localPosition;

        popupObject.transform.parent = this.gameObject.transform;
        popupObject.transform.localScale = Vector3.one;
        popupObject.transform.localPosition = tempPos;


        // A prefab without a UIPanel keeps whatever depth it was authored with, and it still joins
        // popupList.
        UIPanel depthPanel = popupObject.GetComponent<UIPanel>();
        if (depthPanel != null)
        {
            if (depth == -1)
            {
                depthPanel.depth = GetNewPopupDepth();
            }
            else
            {
                depthPanel.depth = depth;
            }
        }

        // Whatever GetComponent<Popup>() returns is added here, which is why CloseAllPopup checks
        // each entry for null before closing it.
        popupList.Add(popupObject.GetComponent<Popup>());
        return popupObject;
    }

    /// <summary>
    /// Same steps as LoadPopupObject, but the prefab comes from Unity's Resources.Load instead of
    /// ResourceManager, so it must sit in a Resources folder under Prefabs/Popup.
    /// </summary>
    private GameObject LoadPopupObjectfromResources(string prefabName, int depth = -1)
    {
        var popupObject = (GameObject)GameObjectBrivavel.Instantiate(Resources.Load("Prefabs/Popup/" + prefabName) as GameObject) as GameObject;  

        Vector3 tempPos = popupObject.transform.localPosition;

        popupObject.transform.parent = this.gameObject.transform;
        popupObject.transform.localScale = Vector3.one;
        popupObject.transform.localPosition = tempPos;


        UIPanel depthPanel = popupObject.GetComponent<UIPanel>();
        if (depthPanel != null)
        {
            if (depth == -1)
            {
                depthPanel.depth = GetNewPopupDepth();
            }
            else
            {
                depthPanel.depth = depth;
            }
        }

        popupList.Add(popupObject.GetComponent<Popup>());
        return popupObject;
    }

    /// <summary>
    /// The first notice starts at manager depth + 10 + noticeDefaultAddDepth, and later ones stack
    /// 10 above the last notice. For example, with manager depth 0: 1010, then 1020, then 1030.
    /// </summary>
    private int GetNewNoticeDepth()
    {
        if (noticeList.Count == 0)
            return gameObject.GetComponent<UIPanel>().depth + 10 + noticeDefaultAddDepth;
        else
            return noticeList[noticeList.Count - 1].GetComponent<UIPanel>().depth + 10;
    }


    /// <summary>
    /// Like LoadPopupObject, but it uses the notice depth layer and registers the result in
    /// noticeList, so notices stay out of the popup count, the back-button stack and GetPopup.
    /// </summary>
    private GameObject LoadNoticeObject(string prefabName, int depth = -1)
    {
        GameObject loadObject = ResourceManager.Instance.Load("Prefabs/Popup/" + prefabName) as GameObject;

        var popupObject = GameObjectBrivavel.Instantiate(loadObject) as GameObject;
 
        Vector3 tempPos = popupObject.transform.localPosition;

        popupObject.transform.parent = this.gameObject.transform;
        popupObject.transform.localScale = Vector3.one;
        popupObject.transform.localPosition = tempPos;


        UIPanel depthPanel = popupObject.GetComponent<UIPanel>();
        if (depthPanel != null)
        {
            if (depth == -1)
            {
                depthPanel.depth = GetNewNoticeDepth();
            }
            else
            {
                depthPanel.depth = depth;
            }
        }

        // Only RemovePopup(Popup) and CloseAllPopup read noticeList besides the depth helper.
        noticeList.Add(popupObject.GetComponent<Popup>());
        return popupObject;
    }

    /// <summary>
    /// Takes its depth from the popup stack through GetNewPopupDepth, not the notice layer, but
    /// registers the popup in npuPopupList rather than popupList. Later popups therefore do not
    /// stack above it.
    /// </summary>
    private GameObject LoadNpuObject(string prefabName, int depth = -1) {
        GameObject loadObject = ResourceManager.Instance.Load("Prefabs/Popup/" + prefabName) as GameObject;

        var popupObject = GameObjectBrivavel.Instantiate(loadObject) as GameObject;

        Vector3 tempPos = popupObject.transform.localPosition;

        popupObject.transform.parent = this.gameObject.transform;
        popupObject.transform.localScale = Vector3.one;
        popupObject.transform.localPosition = tempPos;

        UIPanel depthPanel = popupObject.GetComponent<UIPanel>();
        if (depthPanel != null) {
            if (depth == -1) {
                depthPanel.depth = GetNewPopupDepth();
            }
            else {
                depthPanel.depth = depth;
            }
        }

        npuPopupList.Add(popupObject.GetComponent<Popup>());
        return popupObject;
    }
    #endregion

    #region Popup remove

    /// <summary>
    /// Drops the popup from both lists, whichever one it was in, since List.Remove does nothing
    /// when the item is absent, and then destroys its GameObject.
    /// </summary>
    public void RemovePopup(Popup popup) {
        popupList.Remove(popup);
        noticeList.Remove(popup);
        GameObject.Destroy(popup.gameObject);

        // The blur is turned off only once popupList is empty. Remaining notices do not keep it
        // on.
        if (!isOpened && blurTexture != null) {
            blurTexture.SetActive(false);
        }
    }

    /// <summary>
    /// Closes the popups at every index between the two bounds, inclusive, in either order. For
    /// example, (3, 1) and (1, 3) both close indices 1, 2 and 3. If either index is outside
    /// popupList, nothing is closed.
    /// </summary>
    private void RemovePopup(int beginIndex, int endIndex)
    {
        if (beginIndex >= popupList.Count || beginIndex < 0) return;
        if (endIndex >= popupList.Count || endIndex < 0) return;

        // The range is copied out before any Close call runs, so every index is read from
        // popupList while the list is still as it was when the call began.
        List<Popup> removePopups = new List<Popup>();
        if (beginIndex <= endIndex) {
            for (int i = beginIndex; i < endIndex + 1; i++) {
                removePopups.Add(popupList[i]);
            }
        } else {
            for (int i = endIndex; i < beginIndex + 1; i++) {
                removePopups.Add(popupList[i]);
            }
        }

        for (int i = 0; i < removePopups.Count; i++)
        {
            removePopups[i].Close(true);
        }

        removePopups.Clear();
    }

    /// <summary>
    /// Compares references and returns the first match. Returns -1 when the popup is not in
    /// popupList, and notices are never found here.
    /// </summary>
    private int GetPopupIndex(Popup popup)
    {
        for (int i = 0; i < popupList.Count; i++)
        {
            if (popupList[i] == popup)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Closes everything from beginPopup down to, but not including, targetPopup. For example, with
    /// popupList [A, B, C, D], begin D (index 3) and target A (index 0 + 1 = 1), indices 1 to 3 are
    /// closed: B, C and D, leaving A. If beginPopup is not tracked, its index is -1 and nothing is
    /// closed.
    /// </summary>
    public void RollbackToTargetPopup(Popup beginPopup, Popup targetPopup)
    {
        int firstIndex = GetPopupIndex(beginPopup);
        int targetIndex = GetPopupIndex(targetPopup) + 1;

        RemovePopup(firstIndex, targetIndex);
    }

    /// <summary>
    /// Handles the device back key for the top popup and returns true when the key was handled. The
    /// checks run in a fixed order: the profile popup opens the quit confirmation instead of
    /// closing, the collection detail popup runs its own cancel, a tutorial swallows the key, any
    /// live NPU popup is cancelled, an inactive top popup is left to the caller by returning false,
    /// and anything else gets its own OnClickBackButton. With no tracked popups it returns false.
    /// </summary>
    public bool OnClickBackRemovePopup()
    {
        if (popupList.Count > 0)
        {
            var targetObj = popupList[popupList.Count - 1].gameObject;

            var nickPopup = targetObj.GetComponent<NickPopup>();
            var colDetailPopup = targetObj.GetComponent<CollectionDetailPopup>();
            
            if ( nickPopup != null)
            {
                AddAppClosePopup();
                return true;
            }

            else if ( colDetailPopup != null) {
                colDetailPopup.OnClickCancel();
                return true;
            }

            // TutorialPopup 중일 땐 뒤로가기 처리 하지 않는다.
            if (targetObj.name.Contains("TutorialPopup"))
            {
                // Unity names instantiated objects after the prefab plus "(Clone)", so this is a
                // substring check. It also matches TextTutorialPopup, whose back key is swallowed
                // too.
                return true;
            }

            // This looks at the stored npuPopup, not the top popup. While an NPU popup is alive
            // and is not in its exit state, the key cancels it even when another popup is on top.
            if (npuPopup != null && npuPopup.IsNPUPopupExitPopup() == false)
            {
                CancelNPUPopup();
                return true;
            }

            // Covers the case where HideAllPopup(true) deactivated the popups. Returning false
            // lets the caller handle the key itself.
            if (targetObj.activeSelf == false)
                return false;

            targetObj.GetComponent<Popup>().OnClickBackButton();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calls Close(true) on every tracked popup and then every notice. Null entries are skipped,
    /// including components that were destroyed without being removed from the list.
    /// </summary>
    public void CloseAllPopup()
    {
        foreach (Popup popup in popupList)
        {
            if (popup != null)
                popup.Close( true);
        }

        foreach (Popup notice in noticeList)
        {
            if (notice != null)
                notice.Close( true);
        }
    }
    #endregion

    #region Add Popup From Scripts

    /// <summary>
    /// 한줄 팝업
    /// </summary>
    /// <param name="message">메시지</param>
    /// <returns>Popup</returns>
    public Popup AddSimpleNotice(string message, float duration = 1f)
    {
        // A one-line message in style 1, tracked in popupList and shown for duration seconds (one
        // by default).
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("SimpleNotice");
        SimpleNotice popup = popupObject.GetComponent<SimpleNotice>();
        popup.SetContents(message, duration, 1);

        AfterInstantiatingPopup(popup);

        return popup;
    }

    /// <summary>
    /// 한줄 팝업 2
    /// </summary>
    /// <param name="message">메시지</param>
    /// <returns>Popup</returns>
    public Popup AddSimpleNotice2(string message, float duration)
    {

        PrepareAddingPopup();

        var popupObject = LoadPopupObject("SimpleNotice");
        SimpleNotice popup = popupObject.GetComponent<SimpleNotice>();
        // Identical to AddSimpleNotice except that SetContents gets style 2, and the duration has
        // no default.
        popup.SetContents(message, duration, 2);

        AfterInstantiatingPopup(popup);

        return popup;
    }

    /// <summary>
    /// Notice 팝업
    /// </summary>
    /// <param name="message">메시지</param>
    /// <returns>Popup</returns>
    public Popup AddNotice(string message, float duration)
    {
        PrepareAddingPopup();

        // Uses the same SimpleNotice prefab as AddSimpleNotice but loads it on the notice layer,
        // so it draws above every stacked popup that uses automatic depth.
        var popupObject = LoadNoticeObject("SimpleNotice");
        SimpleNotice popup = popupObject.GetComponent<SimpleNotice>();
        popup.SetContents(message, duration, 1);

        AfterInstantiatingPopup(popup);

        return popup;
    }

    public Popup AddDateNotice(string message, float duration, int iconType)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("DateNotice");
        DateNotice popup = popupObject.GetComponent<DateNotice>();
        // Vector3.zero is passed as the position argument, so this call never supplies an offset.
        popup.SetContents(message, duration, Vector3.zero, iconType);

        AfterInstantiatingPopup(popup);

        return popup;
    }

    /// <summary>
    /// 커먼 팝업(제목, 메시지, Ok버튼텍스트, Cancel버튼텍스트, 콜백함수)
    /// </summary>
    /// <param name="title">제목</param>
    /// <param name="message">메시지</param>
    /// <param name="okButtonString">Ok버튼텍스트</param>
    /// <param name="cancelButtonString">Cancel버튼텍스트</param>
    /// <param name="_bCallback">콜백함수(확인(OK버튼) === true 취소(Cancel버튼) === false)</param>
    /// <returns>Popup</returns>
    public Popup AddCommonPopup(string title, CommonPopup.ICONTYPE iconType, string message, string okButtonString, string cancelButtonString = null, System.Action<boolean> _bCallback = null, int depth = -1)
    {
        PrepareAddingPopup();

        // Any depth other than -1 bypasses stacking. AddAppClosePopup relies on this to place the
        // quit confirmation at a fixed depth.
        var popup_object = LoadPopupObject("CommonPopup", depth);
        var controller = popup_object.GetComponent<CommonPopup>();
        controller.SetContents(title, iconType, message, okButtonString, cancelButtonString, _bCallback, true);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    /// <summary>
    /// 무조건 앞에 팝업이 나와있어야 한다.
    /// 그외의 경우에는 사용불가!
    /// </summary>
    /// <param name="title">제목</param>
    /// <param name="message">메시지</param>
    /// <param name="okButtonString">Ok버튼텍스트</param>
    /// <param name="cancelButtonString">Cancel버튼텍스트</param>
    /// <param name="_bCallback">콜백함수(확인(OK버튼) === true 취소(Cancel버튼) === false)</param>
    /// <returns></returns>
    public Popup AddBasisPopup(string title, CommonPopup.ICONTYPE iconType, string message, string okButtonString, string cancelButtonString, System.Action<boolean> _bCallback, int depth = -1)
    {
        PrepareAddingPopup();

        // Repeats the LoadPopupObjectfromResources steps inline with a fixed prefab, loading
        // CommonPopup from Resources rather than through ResourceManager.
        var popupObject = GameObjectBrivavel.Instantiate(Resources.Load("Prefabs/Popup/CommonPopup") as GameObject) as GameObject;

        Vector3 tempPos = popupObject.transform.localPosition;

        popupObject.transform.parent = this.gameObject.transform;
        popupObject.transform.localScale = Vector3.one;
        popupObject.transform.localPosition = tempPos;

        UIPanel depthPanel = popupObject.GetComponent<UIPanel>();
        if (depthPanel != null)
        {
            if (depth == -1)
            {
                depthPanel.depth = GetNewPopupDepth();
            }
            else
            {
                depthPanel.depth = depth;
            }
        }

        // As in the helpers, the popup is registered before its contents are set, so it is already
        // the top of popupList while SetContents runs.
        popupList.Add(popupObject.GetComponent<Popup>());

        var popupScript = popupObject.GetComponent<CommonPopup>();
        popupScript.SetContents(title, iconType, message, okButtonString, cancelButtonString, _bCallback, true);

        AfterInstantiatingPopup(popupScript);

        return popupScript;
    }


    /// <summary>
    /// 하나의버튼 Basis 팝업 - 팝업일때만(커먼팝업 C# 으로 구현)
    /// 팝업 위치 기준은 인게임 -> 앵커, 이동화면 -> CenterPopup
    /// </summary>
    /// <param name="message">메시지</param>
    /// <param name="ok">Ok버튼텍스트</param>
    /// <param name="_callback">콜백함수</param>
    /// <param name="position">(0~1000, 0~600) (position x,y의 초기값은 Vector3.zero, 좌측 하단이 0,0 우측 상단이 1000,600으로 Scale변경 시 값이 변경될 수 있다</param>
    /// <returns>Popup</returns>
    public Popup AddOneButtonBasisPopup(OneButtonCommonPopup.TITLE_TYPE type, string title, string message, string ok, System.Action _callback = null, Vector3 position = default(Vector3))
    {

        // Always stacks automatically; unlike AddBasisPopup, it has no depth parameter.
        PrepareAddingPopup();

        var popupObject = GameObjectBrivavel.Instantiate(Resources.Load("Prefabs/Popup/OneButtonCommonPopup") as GameObject) as GameObject;

        Vector3 tempPos = popupObject.transform.localPosition;

        popupObject.transform.parent = this.gameObject.transform;
        popupObject.transform.localScale = Vector3.one;
        popupObject.transform.localPosition = tempPos;

        UIPanel depthPanel = popupObject.GetComponent<UIPanel>();
        if (depthPanel != null)
        {
            depthPanel.depth = GetNewPopupDepth();
        }

        popupList.Add(popupObject.GetComponent<Popup>());

        var popupScript = popupObject.GetComponent<OneButtonCommonPopup>();
        // The popup's own SetDepth runs after its panel depth has been set from the stack, then
        // its data is applied and it is moved to position. With the default position the popup
        // receives Vector3.zero.
        popupScript.SetDepth();
        popupScript.SetData(type, title, message, ok, _callback);
        popupScript.SetPostion(position);

        AfterInstantiatingPopup(popupScript);

        return popupScript;
    }


    public Popup AddOptionPopup(boolean isCoupon = false)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("OptionPopup");

        var controller = popupObject.GetComponent<OptionPopup>();
        // isCoupon is passed straight to the option popup's SetPopup, and defaults to false.
        controller.SetPopup(isCoupon);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    //프로필(NickPopup)
    public Popup AddNickPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("NickPopup");

        // No contents are set. This is the popup OnClickBackRemovePopup recognises and answers
        // with the quit confirmation.
        var controller = popupObject.GetComponent<NickPopup>();

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddMoneyUseConfirmPopup(string messageText, EnumCost costType, double money, System.Action<bool> _bCallback, string currency = "", boolean isScript = false)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("MoneyUseConfirmPopup");

        var controller = popupObject.GetComponent<MoneyUseConfirmPopup>();
        // Overload taking the currency type and amount separately; currency and isScript are
        // forwarded unchanged.
        controller.SetPopup(messageText, costType, money, _bCallback, currency, isScript);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddMoneyUseConfirmPopup(string messageText, Cost cost, System.Action<bool> _bCallback, string currency = "")
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("MoneyUseConfirmPopup");

        var controller = popupObject.GetComponent<MoneyUseConfirmPopup>();
        // Overload taking a Cost value in place of a separate type and amount.
        controller.SetPopup(messageText, cost, _bCallback, currency);

        AfterInstantiatingPopup(controller);

        return controller;
    }


    public Popup AddGiftPopup(GiftFromGirl giftInfo)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GiftPopup");

        var controller = popupObject.GetComponent<GiftPopup>();
        // Takes a GiftFromGirl record and hands it to the popup unchanged.
        controller.SetPopup(giftInfo);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddGiftToGirlPopup(int girlID, int presentID, int presentCount, int startFamiliarity, int endFamiliarity)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GiftToGirlPopup");

        var controller = popupObject.GetComponent<GiftToGirlPopup>();
        // Both familiarity values are forwarded so the popup receives the value before and after
        // the gift.
        controller.SetPopup(girlID, presentID, presentCount, startFamiliarity, endFamiliarity);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddExGiftToGirlPopup(int girlID, long presentID, int presentCount, int startFamiliarity, int endFamiliarity)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("ExGiftToGirlPopup");

        var controller = popupObject.GetComponent<ExGiftToGirlPopup>();
        // Same shape as AddGiftToGirlPopup, but the present id here is a long and a different
        // prefab is loaded.
        controller.SetPopup(girlID, presentID, presentCount, startFamiliarity, endFamiliarity);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddSellRareCarWarningPopup(string title, SellRareCarWarningPopup.ICONTYPE iconType, int grade,
                                                string okButtonString, string cancelButtonString, System.Action<boolean> _bCallback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("SellRareCarWarningPopup");

        var controller = popupObject.GetComponent<SellRareCarWarningPopup>();
        // The callback is handed to the popup. It is declared as Action<boolean>, where boolean is
        // the System.Boolean alias set up in the using block.
        controller.SetContents(title, iconType, grade, okButtonString, cancelButtonString, _bCallback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddScriptPlayPopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("ScriptPlayPopup");

        var controller = popupObject.GetComponent<ScriptPlayPopup>();
        controller.SetPopup(girlID);
        // Here SetDepth runs after SetPopup; several other Add methods call it first. In every
        // case the panel depth has already been set by LoadPopupObject.
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddQuestGainPopup(QuestInfo questInfo)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("QuestPopup");

        var controller = popupObject.GetComponent<QuestPopup>();
        // The QuestPopup prefab is shared with AddQuestCompletePopup; only the TYPE value passed
        // to SetPopup differs.
        controller.SetPopup(QuestPopup.TYPE.QUEST_GAIN, questInfo);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddQuestCompletePopup(QuestInfo questInfo)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("QuestPopup");

        var controller = popupObject.GetComponent<QuestPopup>();
        // Same prefab as AddQuestGainPopup, switched to its completion mode.
        controller.SetPopup(QuestPopup.TYPE.QUEST_COMPLETE, questInfo);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddGirlUnlockConditionPopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GirlUnlockConditionPopup");

        var controller = popupObject.GetComponent<GirlUnlockConditionPopup>();
        // SetDepth is called before SetPopup here, the reverse of AddScriptPlayPopup.
        controller.SetDepth();
        controller.SetPopup(girlID);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddStorePopup(int index, boolean controllTopbar = false)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("StorePopup");

        var controller = popupObject.GetComponent<StorePopup>();
        // The tab setup runs before Open: tabs are dimmed, the top bar option is applied, and
        // focus moves to the tab at index over 0.25 seconds.
        controller.TabDimmed();
        controller.SetPopup(controllTopbar);
        controller.SetTapFocus(index, 0.25f);
        controller.SetDepth();
        // Stored so ReflashStorePopup can refresh this store. A second store replaces the
        // reference, and the first store stays open and tracked.
        storePopup = controller;
        AfterInstantiatingPopup(controller);

        // Runs after AfterInstantiatingPopup, so the store's music starts only once the popup is
        // open.
        controller.OpenBGM();

        return controller;
    }

    public Popup AddReinforcePopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("ReinforcePopup");

        var controller = popupObject.GetComponent<ReinforcePopup>();
        controller.SetPopup();

        AfterInstantiatingPopup(controller);

        return controller;
    }


    public Popup AddStoreResultPopup(List<StoreResultCellData> itemData, System.Action<bool> onComplete = null, boolean isSkip = false)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("StoreResultPopup");

        var controller = popupObject.GetComponent<StoreResultPopup>();

        controller.SetPopup(itemData);
        controller.SetDepth();
        // The completion callback and skip flag are set after the item data and depth, just before
        // opening.
        controller.SetCompleteCallback(onComplete, isSkip);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddTutorialPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("TutorialPopup");

        // Loaded with no data. Its object name contains "TutorialPopup", so the back key is
        // swallowed while it is on top.
        var controller = popupObject.GetComponent<TutorialPopup>();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddLevelUpPopup(int level, int oil, int money)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("LevelUpPopup");

        var controller = popupObject.GetComponent<LevelUpPopup>();
        // Level, oil and money are passed through unchanged.
        controller.SetData(level, oil, money);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddPassengerSelectPopup(System.Action<int> bCallback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("PassengerSelectPopup");

        // Kept in the public field, so the most recent passenger selection popup stays reachable
        // from other code after it is opened.
        passengerSelectPopup = popupObject.GetComponent<PassengerSelectPopup>();
        passengerSelectPopup.SetPopup(bCallback);
        passengerSelectPopup.SetDepth();
        AfterInstantiatingPopup(passengerSelectPopup);

        return passengerSelectPopup;
    }

    public Popup AddUnknownGirlPopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("UnknownGirlPopup");

        var controller = popupObject.GetComponent<UnknownGirlPopup>();
        // The girl id is the only data given to the popup.
        controller.SetPopup(girlID);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddFamiliarityPopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("FamiliarityPopup");

        var controller = popupObject.GetComponent<FamiliarityPopup>();
        controller.SetPopup(girlID);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddDateCooltimePopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("DateCooltimePopup");

        var controller = popupObject.GetComponent<DateCooltimePopup>();
        // Only the girl id is passed; this class does no cooldown math.
        controller.SetPopup(girlID);
        AfterInstantiatingPopup(controller);

        return controller;
    }
  
    public Popup AddSkipButtonPopup(GameObject _gameObject, System.Action _callback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("SkipButtonPopup");

        var controller = popupObject.GetComponent<SkipButtonPopup>();
        // The target object and callback are handed over as-is; what the skip button does with
        // them is up to SkipButtonPopup.
        controller.SetData(_gameObject, _callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }
    

    public Popup AddMemoryPopup(int girlId)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("MemoryPopup");


        // Stored in the public field, replacing any earlier memory popup reference.
        memoryPopup = popupObject.GetComponent<MemoryPopup>();
        memoryPopup.SetDepth();
        // Data and image loading are deferred to openCallback, which is assigned before
        // AfterInstantiatingPopup opens the popup.
        memoryPopup.openCallback = (popup) =>
        {
            memoryPopup.SetData(girlId);
            memoryPopup.LoadImage();
        };
        AfterInstantiatingPopup(memoryPopup);

        return memoryPopup;
    }

    public Popup AddFriendListPopup()
    {
        // Only one friend list is kept. While the stored popup is alive, the same instance is
        // returned with no sound and no new load.
        if (friendListPopup != null) { return friendListPopup; }

        PrepareAddingPopup();

        var popupObject = LoadPopupObject("FriendListPopup");

        friendListPopup = popupObject.GetComponent<FriendListPopup>();
        friendListPopup.SetDepth();
        // The list data is filled through openCallback, set before the popup is opened below.
        friendListPopup.openCallback = (popup) =>
        {
            friendListPopup.SetData();
        };
        AfterInstantiatingPopup(friendListPopup);

        return friendListPopup;
    }
    
    public Popup AddMailPopup()
    {
        // Mail is kept single by searching popupList with GetPopup. An already-open mail popup is
        // returned without playing the open sound.
        var openMailPopup = GetPopup<MailPopup>();
        if (openMailPopup != null) { return openMailPopup; }

        PrepareAddingPopup();

        var popupObject = LoadPopupObject("MailPopup");

        var mailPopup = popupObject.GetComponent<MailPopup>();
        mailPopup.SetDepth();
        // Unlike the friend list, the data is set right away rather than in an open callback.
        mailPopup.SetData();
        AfterInstantiatingPopup(mailPopup);

        return mailPopup;
    }


    public Popup AddCombinationPopup(bool useDoNotSeeCheck)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("CombinationPopup");

        var controller = popupObject.GetComponent<CombinationPopup>();
        // The do-not-show option flag is passed to the popup before its depth is set.
        controller.SetPopup(useDoNotSeeCheck);
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWeeklyRaceRewardPopup(WRace wRace)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WeeklyRaceRewardPopup");

        var controller = popupObject.GetComponent<WeeklyRaceRewardPopup>();
        // The race record is forwarded unchanged; the result and detail variants below differ only
        // in their prefab and argument.
        controller.SetPopup(wRace);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWeeklyRaceResultPopup(WRaceSet wRaceSet)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WeeklyRaceResultPopup");

        var controller = popupObject.GetComponent<WeeklyRaceResultPopup>();
        // Takes the whole race set, where the reward popup takes a single race.
        controller.SetPopup(wRaceSet);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWeeklyRaceResultDetailPopup(WRace.Types.EnumWRaceType type)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WeeklyRaceResultDetailPopup");

        var controller = popupObject.GetComponent<WeeklyRaceResultDetailPopup>();
        // Only the race type enum is passed; the detail popup looks up the rest itself.
        controller.SetPopup(type);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWorldTourRewardPopup()
    {
        // Any previous reward popup is closed first, so at most one world tour reward popup is
        // referenced at a time.
        CloseWorldTourRewardPopup();

        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WorldTourRewardPopup");

        worldTourRewardPopup = popupObject.GetComponent<WorldTourRewardPopup>();
        worldTourRewardPopup.SetDepth();
        worldTourRewardPopup.SetPopup();
        AfterInstantiatingPopup(worldTourRewardPopup);

        return worldTourRewardPopup;
    }

    /// <summary>
    /// Closes the referenced reward popup and forgets it. Calling it with none open does nothing.
    /// </summary>
    public void CloseWorldTourRewardPopup()
    {
        if (worldTourRewardPopup != null)
        {
            worldTourRewardPopup.Close(true);
            worldTourRewardPopup = null;
        }
    }

    public Popup AddWorldTourFreeRewardListPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WorldTourFreeRewardListPopup");

        var controller = popupObject.GetComponent<WorldTourFreeRewardListPopup>();
        // No data is set; only the popup's own depth setup runs before opening.
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWorldTourRaceListPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WorldTourRaceListPopup");

        var controller = popupObject.GetComponent<WorldTourRaceListPopup>();
        controller.SetDepth();
        // SetDepth first, then SetPopup with no arguments, the same order the next few world tour
        // and girl popups use.
        controller.SetPopup();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddChangeGirlPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("ChangeGirlPopup");

        var controller = popupObject.GetComponent<ChangeGirlPopup>();
        controller.SetDepth();
        // No data is passed in; SetPopup takes no arguments.
        controller.SetPopup();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWorldTourRewardListPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WorldTourRewardListPopup");

        var controller = popupObject.GetComponent<WorldTourRewardListPopup>();
        controller.SetDepth();
        // Same setup order as the race list popup above.
        controller.SetPopup();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddWorldTourHelpPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("WorldTourHelpPopup");

        var controller = popupObject.GetComponent<WorldTourHelpPopup>();
        // A help popup with no data, only its own depth setup.
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddTwoButtonCommonSPopup(TwoButtonCommonPopup.TITLE_TYPE type, string title, string message, string ok, string cancel, System.Action<boolean> _callback, Vector3 position = default(Vector3))
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("TwoButtonCommonSPopup");

        var controller = popupObject.GetComponent<TwoButtonCommonPopup>();
        controller.SetDepth();
        // Depth, then data, then position: the same order the one-button and no-button variants
        // below use.
        controller.SetData(type, title, message, ok, cancel, _callback);
        controller.SetPostion(position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE type, string title, string message, string rightBtn, string leftBtn, System.Action<boolean> _callbackRightClicked, Vector3 position = default(Vector3))
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("TwoButtonCommonMPopup");

        var controller = popupObject.GetComponent<TwoButtonCommonPopup>();
        controller.SetDepth();
        // Same component as the S size on a larger prefab. The callback is named for the right
        // button, which is filled from rightBtn.
        controller.SetData(type, title, message, rightBtn, leftBtn, _callbackRightClicked);
        controller.SetPostion(position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddThreeButtonCommonPopup(string _mainLabel, string _fButtonLabel, string _sButtonLabel, string _tButtonLabel, System.Action<int> _callback, Vector3 position = default(Vector3))
    {
        PrepareAddingPopup();

        // This prefab is loaded from Resources, and its controller is a LoginConPopup component.
        // The callback receives an int, not a bool.
        var popupObject = LoadPopupObjectfromResources("ThreebuttonMPopup");

        var controller = popupObject.GetComponent<LoginConPopup>();
        controller.SetData(_mainLabel, _fButtonLabel, _sButtonLabel, _tButtonLabel, _callback);
        controller.SetDepth();
        controller.SetPostion(position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddNoButtonCommonSPopup(NoButtonCommonPopup.TITLE_TYPE type, string icon, string title, string message, System.Action _callback, Vector3 position, boolean backTouchBlock = true)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("NoButtonCommonSPopup");

        var controller = popupObject.GetComponent<NoButtonCommonPopup>();
        controller.SetDepth();
        // backTouchBlock defaults to true. Here position has no default and must always be given.
        controller.SetData(type, icon, title, message, _callback, backTouchBlock);
        controller.SetPostion(position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddOneButtonCommonSPopup(OneButtonCommonPopup.TITLE_TYPE type, string title, string message, string ok, System.Action _callback = null, Vector3 position = default(Vector3))
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("OneButtonCommonSPopup");

        var controller = popupObject.GetComponent<OneButtonCommonPopup>();
        controller.SetDepth();
        // S-size one-button popup; the M-size version below is identical apart from its prefab.
        controller.SetData(type, title, message, ok, _callback);
        controller.SetPostion(position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE type, string title, string message, string ok, System.Action _callback = null, Vector3 position = default(Vector3))
    {
        PrepareAddingPopup();

        // Loads the larger prefab with the same OneButtonCommonPopup setup.
        var popupObject = LoadPopupObject("OneButtonCommonMPopup");

        var controller = popupObject.GetComponent<OneButtonCommonPopup>();
        controller.SetDepth();
        controller.SetData(type, title, message, ok, _callback);
        controller.SetPostion(position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    /// <summary>
    /// Warns when fewer than four races' worth of fuel remain and returns null otherwise. It plays
    /// no sound itself, because the two-button popup it opens does that.
    /// </summary>
    public Popup AddCarNeedFuelCheckPopup()
    {
        Popup popup = null;
        var nowCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
        // Remaining races are fuel divided by the current car's use per race, cut to a whole
        // number. For example, 30 fuel at 10 per race gives 3, so the warning shows; 45 at 10
        // gives 4, so no popup is made.
        var nowCarRemainGasCount = (int)(GameData.Instance.user.UserInfo.Fuelvalue / nowCarInfo.FuelConsume);
        if (nowCarRemainGasCount < 4)
        {
            string message = string.Format(GameData.Instance.GetGameText("popup_fuel_warning_text"), nowCarRemainGasCount.ToString());
            popup = PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", message, GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_fuel_warning_buy_fuel"), (boolean clickOKBtn) =>
            {
                // The right button is labelled OK and reports true. The left "buy fuel" button
                // reports false and opens the store at tab index 1.
                if (clickOKBtn == false)
                    AddStorePopup(1);
            }, Vector3.zero);
        }

        return popup;
    }

    public Popup AddTextTutorialPopup(string title, string context, string action, Vector3 position)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("TextTutorialPopup");

        var controller = popupObject.GetComponent<TextTutorialPopup>();
        controller.SetDepth();
        // Title, text, action label and position are all handed to the popup in one call, after
        // its depth is set.
        controller.SetPopup(title, context, action, position);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddStoreItemDetailPopup(string title, S_StoreItem sitem, string ok, System.Action _callback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("StoreItemDetailPopup");

        var controller = popupObject.GetComponent<StoreItemDetailPopup>();
        controller.SetDepth();
        // The item detail and gacha detail popups below share this exact order; only the prefab
        // and component type differ.
        controller.SetData(title, sitem, ok, _callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }


    public Popup AddStoreGachaDetailPopup(string title, S_StoreItem sitem, string ok, System.Action _callback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("StoreGachaDetailPopup");

        var controller = popupObject.GetComponent<StoreGachaDetailPopup>();
        controller.SetDepth();
        // Same call order as the item detail popup, with a different prefab and component.
        controller.SetData(title, sitem, ok, _callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddFuelTipPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("FuelTipPopup");

        var controller = popupObject.GetComponent<FuelTipPopup>();
        // SetPopup takes no arguments, so the tip content is decided by the popup itself.
        controller.SetPopup();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddPartsUpgradeResultPopup(ItemInfo item, CarAttributes beforeUpgradeAttr)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("PartsUpgradeResultPopup");

        var controller = popupObject.GetComponent<PartsUpgradeResultPopup>();
        // The attributes from before the upgrade are passed along with the item, so the popup
        // receives both states.
        controller.SetPopup(item, beforeUpgradeAttr);

        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddNoticePopup(NoticeContent noticeContent)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("NoticePopup");

        var controller = popupObject.GetComponent<NoticePopup>();
        controller.SetDepth();
        // Overload for a NoticeContent record. It is loaded as an ordinary popup, not on the
        // notice layer.
        controller.SetData(noticeContent);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddNoticePopup(string imageURL, System.Action<bool> _bCallback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("NoticePopup");

        var controller = popupObject.GetComponent<NoticePopup>();
        controller.SetDepth();
        // Overload taking an image address and a bool callback instead of a record.
        controller.SetData(imageURL, _bCallback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddDailyQuestPopup(System.Action callback = null)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("DailyQuestPopup");

        var controller = popupObject.GetComponent<DailyQuestPopup>();
        // The optional callback is forwarded unchanged, and may be null.
        controller.SetData( callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    /// <summary>
    /// Unlike most Add methods, no open sound is played. The announcement is tracked in popupList,
    /// so it stacks and counts like a popup.
    /// </summary>
    public Popup AddAnnounceNotice(string message, float duration)
    {
        var popupObject = LoadPopupObject("AnnounceNotice");
        var popup = popupObject.GetComponent<AnnounceNotice>();
        popup.SetPopup(message, duration);
        popup.SetDepth();
        AfterInstantiatingPopup(popup);

        return popup;
    }

    public Popup AddAppClosePopup()
    {
        // The flag is set before the popup exists, so GetIsExitPopup already reports true while it
        // is being built.
        isExitPopup = true;
        UXAudio.OnPopupOpen();
        // Uses a fixed depth of 50000 so the confirmation sits above normal stacked popups and
        // notices. A popup added while it is open stacks from it, for example at 50010.
        exitPopup = PopupManager.GetInstance().AddCommonPopup(
                                   GameData.Instance.GetGameText("exit_popup_title"), CommonPopup.ICONTYPE.NONE,
                                   GameData.Instance.GetGameText("exit_popup_context"),
                                   GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"),
                                   (boolean ret) =>
                                   {
                                       // Any answer clears the flag. Only OK, which reports true,
                                       // quits the application.
                                       isExitPopup = false;
                                       if (ret)
                                       {
                                           Application.Quit();
                                       }
                                   }, 50000);

        return exitPopup;
    }

    public Popup AddCollectionDetailPopup(SSCollection _ssCollection, S_Car _sCar)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("CollectionDetailPopup");

        var controller = popupObject.GetComponent<CollectionDetailPopup>();
        controller.SetDepth();
        controller.SetData(_ssCollection, _sCar);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddNPUPopup(S_StoreItem sItem, int index = -1) {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("NPUPopup");

        // The reference is kept for CloseNPUPopup, CancelNPUPopup and the back-key handling.
        npuPopup = popupObject.GetComponent<NPUPopup>();

        npuPopup.SetData(index, sItem);
        AfterInstantiatingPopup(npuPopup);

        return npuPopup;
    }

    /// <summary>
    /// Clears the stored spot-sale data before closing, and only when an NPU popup is alive. The
    /// reference itself is not reset here.
    /// </summary>
    public void CloseNPUPopup() {
        if (npuPopup != null) {
            GameData.Instance.ClearSpotSaleInfo();
            npuPopup.Close(true);
        }
    }

    /// <summary>
    /// Cancelling goes through the popup's own cancel handler rather than closing it directly.
    /// </summary>
    public void CancelNPUPopup() {
        if (npuPopup != null) {
            npuPopup.OnClickCancel();
        }
    }

    // PG 계정 연동 팝업 (최초 1회)
    public Popup AddMappingPopup(string level, string name, string mappingType, HSPCore.HSPMappingType type, string providerType) {
        PrepareAddingPopup();
        var popupObject = LoadPopupObject("MappingPopup");
        MappingPopup popup = popupObject.GetComponent<MappingPopup>();
        // Both mapping overloads share one prefab name. This one goes through ResourceManager and
        // fills the popup with SetData.
        popup.SetData(level, name, mappingType, type, providerType);
        AfterInstantiatingPopup(popup);
        return popup;
    }

    public Popup AddMappingPopup(string titleLabel, string leftBtnLabel, string rightBtnLabel, string _level, string _name, System.Action<boolean> _callBackFunc) {
        PrepareAddingPopup();
        // This overload loads the prefab from Resources. It sets the callback first, then the
        // labels.
        var popupObject = LoadPopupObjectfromResources("MappingPopup");
        var controller = popupObject.GetComponent<MappingPopup>();
        controller.SetDataNewVer(_callBackFunc);
        controller.SetUILabel(titleLabel, leftBtnLabel, rightBtnLabel, _level, _name);
        AfterInstantiatingPopup(controller);
        return controller;
    }

    //수집품 - gift item 


    public Popup AddGiftGirlListPopup(System.Action<int> callBack, int rarity = -1)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GiftGirlListPopup");

        var controller = popupObject.GetComponent<GiftGirlListPopup>();
        controller.SetDepth();
        // rarity defaults to -1, which is forwarded as-is.
        controller.SetPopup(callBack, rarity);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    //수집품 상세설명
    public Popup AddGiftDescPopup(GiftItemDescPopup.RectType _recType, Transform _iconTrans, string _itemName, string _itemDesc , int _width , int _height)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GiftItemDescPopup");

        var controller = popupObject.GetComponent<GiftItemDescPopup>();
        controller.SetDepth();
        // The icon transform and size are forwarded so the popup can position its description
        // against that icon.
        controller.SetData(_recType , _iconTrans, _itemName, _itemDesc , _width , _height);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    //수집품 사용하기 팝업
    public Popup AddFuelUsePopup(System.Action _callBack)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("FuelUsePopup");

        var controller = popupObject.GetComponent<FuelUsePopup>();
        controller.SetDepth();
        // The callback is forwarded unchanged.
        controller.SetData(_callBack);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    //여캐 확장 안내 다이얼로그
    public Popup AddGirlLimitExpansionPopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GirlExpansionPopup");
        
        var controller = popupObject.GetComponent<GirlExpansionPopup>();
        // Here SetPopup runs before SetDepth.
        controller.SetPopup(girlID);
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }
    
    public Popup AddGirlLimitExpansionEffectPopup(int girlID)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GirlLimitExpansionEffectPopup");

        var controller = popupObject.GetComponent<GirlLimitExpansionEffectPopup>();
        // Only the girl id is passed; no depth setup is called.
        controller.SetPopup(girlID);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddGirlExpansionResultPopup(int girlID, int beforeRarity, int afterRarity)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("GirlExpansionResultPopup");

        var controller = popupObject.GetComponent<GirlExpansionResultPopup>();
        // Both rarity values are forwarded so the popup receives the change.
        controller.SetPopup(girlID, beforeRarity, afterRarity);
        AfterInstantiatingPopup(controller);

        return controller;
    }



    public Popup AddAttendantEventPopup(AttendantEventPopup.UserType userType)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("AttendantEventPopup");

        var controller = popupObject.GetComponent<AttendantEventPopup>();
        // The user type is the only input.
        controller.SetData( userType);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddEventRaceRewardPopup(RaceZoneInfo raceZoneInfo, boolean bView = false)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("EventRaceRewardPopup");

        var controller = popupObject.GetComponent<EventRaceRewardPopup>();
        // bView defaults to false and is forwarded with the zone info.
        controller.SetData(raceZoneInfo, bView);
        AfterInstantiatingPopup(controller);

        return controller;
    }


    public Popup AddEventRaceRaceLimitPopup(int zoneId)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("EventRaceRaceLimitPopup");

        var controller = popupObject.GetComponent<EventRaceRaceLimitPopup>();
        // Only the zone id is passed.
        controller.SetData(zoneId);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddMultiSellPopup(int price, string title , string desc, System.Action<boolean> _callback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("MultiSellPopup");

        var controller = popupObject.GetComponent<MultiSellPopup>();
        // Price, texts and the yes/no callback go to the popup in one call.
        controller.SetData(price, title, desc, _callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddStackSellPopup(ItemInfo itemInfo, System.Action<int> _callback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("StackSellPopup");

        var controller = popupObject.GetComponent<StackSellPopup>();
        // The callback receives an int from the popup.
        controller.SetData(itemInfo, _callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddStackGiftPopup(int girlID, ItemInfo itemInfo, System.Action<int> _callback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("StackGiftPopup");

        var controller = popupObject.GetComponent<StackGiftPopup>();
        // Like the stack sell popup, but with the target girl id as well.
        controller.SetData(girlID , itemInfo, _callback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddTooltipLinkPopup(ItemInfo itemInfo , System.Action _callback = null)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("TooltipLinkPopup");

        var controller = popupObject.GetComponent<TooltipLinkPopup>();
        controller.SetData(itemInfo, _callback);
        AfterInstantiatingPopup(controller);

        // The depth is reset after opening. If nothing was added during SetData or Open, this
        // popup is already the top of popupList, so it lands 10 above its own depth: a tooltip
        // loaded at 30 ends at 40.
        var depthPanel = controller.GetComponent<UIPanel>();
        if (depthPanel != null)
        {
            depthPanel.depth = GetNewPopupDepth();
        }

        return controller;
    }

    public Popup AddVoiceDownloadPopup(string currentVoiceFileName)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("VoiceDownloadPopup");
        var controller = popupObject.GetComponent<VoiceDownloadPopup>();
        // No AfterInstantiatingPopup call follows, so this method never calls Open on the popup.
        controller.SetData(currentVoiceFileName);

        return controller;
    }

    public Popup AddChangeVoicePopup(System.Action<boolean> _callback, CountryCode textCC, CountryCode voiceCC)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("ChangeVoicePopup");
        var controller = popupObject.GetComponent<ChangeVoicePopup>();
        // As with the voice download popup, the popup is set up and returned without Open being
        // called here.
        controller.SetData(_callback, textCC, voiceCC);

        return controller;
    }

    public Popup AddAchievementPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("AchievementPopup");

        var controller = popupObject.GetComponent<AchievementPopup>();
        controller.SetData();
        // SetData runs before SetDepth; the package and reward list popups below use the same
        // order.
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddPackageListPopup()
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("PackageListPopup");

        var controller = popupObject.GetComponent<PackageListPopup>();
        controller.SetData();
        // Same order as the achievement popup.
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddRewardListPopup(ItemInfo itemInfo)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("RewardListPopup");

        var controller = popupObject.GetComponent<RewardListPopup>();
        // The item is forwarded unchanged, and depth is set after the data.
        controller.SetData(itemInfo);
        controller.SetDepth();
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddInputPopup(string startString, int length, System.Action<string> okCallback)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("InputPopup");

        var controller = popupObject.GetComponent<InputPopup>();
        // The start text, length value and OK callback are passed to the popup in one call.
        controller.SetPopup(startString, length, okCallback);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    public Popup AddTipPopup(int tipType)
    {
        PrepareAddingPopup();

        var popupObject = LoadPopupObject("TipPopup");

        var controller = popupObject.GetComponent<TipPopup>();
        // The tip type is the only input; the popup picks its content from it.
        controller.SetData(tipType);
        AfterInstantiatingPopup(controller);

        return controller;
    }

    #endregion
}
