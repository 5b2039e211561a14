/*
 * Runs text tutorials. A caller lifts buttons above the overlay with SetButton, stores popup text
 * with SetText and spawns focus markers with SetFocus; PlayTutorial then shows the popup, waits
 * and starts each marker's animation, and ReleaseTutorial undoes all of it. Separately, the
 * TutorialScriptPlay overloads run a script through ScriptManager and poll until it stops
 * processing before calling back. The static instance is set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Remembers a button's original parent while the button is reparented under the manager, so it can
/// be put back later; its UIDragScrollView is turned off while lifted.
/// </summary>
public class ButtonObjectData {
	public Transform buttonParentObject;
	public GameObject buttonObject;
	public UIDragScrollView dragScrollView;
	
	public ButtonObjectData(GameObject _buttonObject, GameObject gameObject) {
		if(_buttonObject != null) {
			buttonObject = _buttonObject;
			buttonParentObject = buttonObject.transform.parent;
			buttonObject.transform.parent = gameObject.transform;
			// NGUI widgets must be told of a reparent so they attach to the panel of their new
			// parent.
			NGUITools.MarkParentAsChanged(buttonObject);
			dragScrollView = buttonObject.GetComponent<UIDragScrollView>();
			if(dragScrollView != null) {
				dragScrollView.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Does the same as the first constructor, then also places the button at pos in the manager's
	/// local space.
	/// </summary>
	public ButtonObjectData(GameObject _buttonObject, GameObject gameObject, Vector3 pos) {
		if(_buttonObject != null) {
			buttonObject = _buttonObject;
			buttonParentObject = buttonObject.transform.parent;
			buttonObject.transform.parent = gameObject.transform;
			NGUITools.MarkParentAsChanged(buttonObject);
			dragScrollView = buttonObject.GetComponent<UIDragScrollView>();
			if(dragScrollView != null) {
				dragScrollView.enabled = false;
			}
		}
		buttonObject.transform.localPosition = pos;
	}
	
	
	/// <summary>
	/// A button that had no parent when lifted is destroyed rather than returned.
	/// </summary>
	public void ReleaseButtonObjectData() {
		if (buttonParentObject == null) {
			UnityEngine.Object.Destroy(buttonObject);
			buttonObject = null;
		}
		else {
			buttonObject.transform.parent = buttonParentObject;
			NGUITools.MarkParentAsChanged(buttonObject);
			buttonObject = null;
			buttonParentObject = null;
		}
	}
}

public class TextTutorialManager : MonoBehaviour {
	public enum FocusActionType
	{
		Scaling = 0,
		MoveTo,
	}
	
	public enum FocusType
	{
		Finger = 0,
		FingerFlip,
		Circle,
		Textbox,
	}
	
	private List<ButtonObjectData> buttonObjectDataList = new List<ButtonObjectData>();
	public GameObject focusObject;
	
	private List<Focus> focusList = new List<global::Focus>();
	
	private Popup textTutorialPopup;
	
	//Args
	private string textTutorialTitle;
	private string textTutorialContext;
	private string textTutorialAction;
	private Vector3 textTutorialPosition;
	[SerializeField]
	private GameObject touchObject;
	
	private System.Action onCompleteTutorialScript;
	private bool isCheckingScript = false;
	private bool checkingFocusedGirlNull = false;
	
	/// <summary>
	/// GetInstance returns null while no manager is alive.
	/// </summary>
	private static TextTutorialManager _instance = null;
	
	/// <summary>
	/// Does nothing unless a popup has been opened and it carries a UIPanel.
	/// </summary>
	public void SetTextTutorialPopupDepth(int depth)
	{
		if (textTutorialPopup)
		{
			UIPanel p = textTutorialPopup.GetComponent<UIPanel>();
			if (p)
			{
				p.depth = depth;
			}
		}
	}
	
	public static TextTutorialManager GetInstance() {
		return _instance;
	}
	
	void Awake() {
		_instance = this;
	}
	
	void OnDestroy() {
		_instance = null;
	}
	
	// Buttonを渡して、裏のButtonを押せなくするように処理する。
	public void SetButton(GameObject _buttonObject, Vector3 pos) {
		if (_buttonObject != null) {
			buttonObjectDataList.Add(new ButtonObjectData(_buttonObject, gameObject, pos));
		}
	}
	public void SetButton(GameObject _buttonObject) {
		if (_buttonObject != null) {
			buttonObjectDataList.Add(new ButtonObjectData(_buttonObject, gameObject));
		}
	}
	
	/// <summary>
	/// The values are only stored here. PlayTutorialCoroutine reads them, and a null or empty
	/// context skips the popup.
	/// </summary>
	public void SetText(string _title, string _context, string _action, Vector3 _position) {
		textTutorialTitle = _title;
		textTutorialContext = _context;
		textTutorialAction = _action;
		textTutorialPosition = _position;
	}
	
	/// <summary>
	/// Loads the prefab for the action type, lets its component compute the start position, then
	/// parents it under the manager at scale one. The returned index is meant for UpdateFocus. If
	/// the prefab fails to load, nothing is added and the index of the last existing entry comes
	/// back (-1 when the list is empty).
	/// </summary>
	public int SetFocus(FocusType focusType, FocusActionType focusActionType, Vector3 start, Vector3 end) {
		Vector3 newPosition = Vector3.zero;
		switch(focusActionType)
		{
			case FocusActionType.Scaling :
				focusObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Tutorial/TextFocusScaling") as GameObject) as GameObject;
				if (focusObject != null) {
					TextFocusScaling textScaling = focusObject.GetComponent<TextFocusScaling>();
					newPosition = textScaling.SetPostion(focusType, start, end);
				}
				break;
			case FocusActionType.MoveTo :
				focusObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/Tutorial/TextFocusMoveTo") as GameObject) as GameObject;
				if (focusObject != null) {
					TextFocusMoveTo textScaling = focusObject.GetComponent<TextFocusMoveTo>();
					newPosition = textScaling.SetPostion(focusType, start, end);
				}
				break;
		}
		if (focusObject != null) {
			focusObject.transform.parent = gameObject.transform;
			focusObject.transform.localScale = Vector3.one;
			focusObject.transform.localPosition = newPosition;
			Focus focus = new Focus(focusActionType, focusObject);
			focusList.Add(focus);		
		}		
		// With two earlier foci added, a third successful call returns 2.
		return focusList.Count - 1;
	}
	
	/// <summary>
	/// The position returned by SetPostion is ignored here, so the object's current localPosition
	/// stays put while its tween ends change.
	/// </summary>
	public void UpdateFocus(int index, FocusType focusType, Vector3 start, Vector3 end) {
		Focus focus = focusList[index];
		switch(focus.focusActionType)
		{
			case FocusActionType.Scaling :
				TextFocusScaling textScaling = focus.focus.GetComponent<TextFocusScaling>();
				textScaling.SetPostion(focusType, start, end);
				break;
			case FocusActionType.MoveTo :
				TextFocusMoveTo textMoveTo = focus.focus.GetComponent<TextFocusMoveTo>();
				textMoveTo.SetPostion(focusType, start, end);
				break;
		}
	}
	
	/// <summary>
	/// The object is only toggled when its state differs.
	/// </summary>
	public void SetActiveTouch(bool isActive) {
		if (isActive != touchObject.activeSelf) {
			touchObject.SetActive(isActive);
		}
	}
	
	/// <summary>
	/// Blocks or unblocks touches on the top bar and on the main sub scene; either step is skipped
	/// when its target is not found.
	/// </summary>
	public void SetActivMainBar(bool isActive) {
		MainsceneUIManager mainUIManager = MainsceneUIManager.GetInstance();
		if(mainUIManager != null) {
			mainUIManager.fuelCreditGoldPanel.SetBlockTouch(isActive);
		}
		SSMain mainSubScene = mainUIManager != null ? (SSMain)mainUIManager.GetSubScene((int)SUB_SCENES.MAIN) : null;
		if(mainSubScene != null) {
			mainSubScene.SetActiveTouch(isActive);
			return;
		}
	}
	
	/// <summary>
	/// Stopping first keeps two play coroutines from overlapping; StopTutorialCoroutines restarts
	/// any pending script wait.
	/// </summary>
	public void PlayTutorial(float time = 1f) {
		StopTutorialCoroutines();
		StartCoroutine(PlayTutorialCoroutine(time));
	}
	public IEnumerator PlayTutorialCoroutine(float time) {	
		SetActiveTouch(true);
		if(textTutorialContext != null && !textTutorialContext.Equals(string.Empty)) {
			//텍스트보여주기
			textTutorialPopup = PopupManager.GetInstance().AddTextTutorialPopup(textTutorialTitle, textTutorialContext, textTutorialAction, textTutorialPosition);
			//포커스가없을시 종료
			if(focusList == null || focusList.Count <= 0) {
				yield break ;
			}
			// With text shown, the foci appear only after the delay, which is 1 s by default.
			yield return new WaitForSeconds(time);
		}
		// Without context text, the foci start at once and no popup is shown.
		foreach(Focus focus in focusList) {
			focus.focus.SetActive(true);
			switch(focus.focusActionType)
			{
				case FocusActionType.Scaling :
					focus.focus.GetComponent<TextFocusScaling>().PlayAnimation();
					break;
				case FocusActionType.MoveTo :
					// The MoveTo reset coroutine runs on this manager, so StopAllCoroutines here
					// stops it too.
					StartCoroutine(focus.focus.GetComponent<TextFocusMoveTo>().PlayAnimationReset());
					break;
			}
		}
		yield return null;
	}
	
	/// <summary>
	/// Coroutines stop first so no focus animation touches objects that are about to be destroyed;
	/// the popup is closed last.
	/// </summary>
	public void ReleaseTutorial() {
		StopTutorialCoroutines();
		SetActivMainBar(false);
		ReleaseButton();
		
		foreach(Focus focus in focusList) {
			// Stops the coroutines on the focus component before the object is destroyed.
			focus.DestroyObject();
			Destroy(focus.focus);
		}
		focusList.Clear();
		textTutorialTitle = string.Empty;
		textTutorialContext = string.Empty;
		textTutorialAction = string.Empty;
		textTutorialPosition = Vector3.zero;
		SetActiveTouch(false);
		if(textTutorialPopup != null) {
			textTutorialPopup.Close(true);
		}
	}
	
	/// <summary>
	/// Each entry either returns its button to the stored parent or destroys it.
	/// </summary>
	public void ReleaseButton() {
		foreach(ButtonObjectData buttonData in buttonObjectDataList) {
			buttonData.ReleaseButtonObjectData();
		}
	}
	
	/// <summary>
	/// Forwards to the main overload with a fixed girl id.
	/// </summary>
	public void TutorialScriptPlay(string scriptName, int familiarityLevel, System.Action onComplete = null) {
		TutorialScriptPlay(20503, scriptName, familiarityLevel, onComplete);
	}

	/// <summary>
	/// Loads and runs the script with touches swallowed. The swallow is lifted only by
	/// CheckProcessing, which is started only when a callback is given.
	/// </summary>
	public void TutorialScriptPlay(int girlId, string scriptName, int familiarityLevel, System.Action onComplete = null)
	{
		onCompleteTutorialScript = onComplete;
		if (ScriptManager.Instance != null)
		{
			ScriptManager.Instance.LoadScript(girlId, scriptName, familiarityLevel, true);
			ScriptManager.Instance.RunScript(true);
			ScriptManager.Instance.SetSwallowTouch(true);			
		}
		if (onCompleteTutorialScript != null)
		{
			StartCoroutine(CheckProcessing());			
		}	
	}
	
	/// <summary>
	/// Sets the focused girl before the script runs with RunScript(false), and asks CheckProcessing
	/// to clear the focused girl afterwards.
	/// </summary>
	public void TutorialScriptPlay(UIGirl uiGirl, int girlID, string scriptName, int familiarityLevel, System.Action onComplete = null)
	{
		ScriptManager.Instance.SetFocusedGirl(uiGirl);
		
		onCompleteTutorialScript = onComplete;
		if (ScriptManager.Instance != null)
		{
			ScriptManager.Instance.LoadScript(girlID, scriptName, familiarityLevel, true);
			ScriptManager.Instance.RunScript(false);
			ScriptManager.Instance.SetSwallowTouch(true);	
		}
		if (onCompleteTutorialScript != null)
		{
			StartCoroutine(CheckProcessing(true));			
		}	
	}
	
	/// <summary>
	/// Polls once per frame while the script is processing. The two flags let
	/// StopTutorialCoroutines restart this wait with the same girl-clearing choice after
	/// StopAllCoroutines.
	/// </summary>
	private IEnumerator CheckProcessing(bool needToSetFocusedGirlNull = false)
	{
		isCheckingScript = true;
		checkingFocusedGirlNull = needToSetFocusedGirlNull;
		while(ScriptManager.Instance.IsProcessing)
		{
			yield return null;
		}
		isCheckingScript = false;
		ScriptManager.Instance.SetSwallowTouch(false);
		if (needToSetFocusedGirlNull)
		{
			ScriptManager.Instance.SetFocusedGirl(null);
		}
		onCompleteTutorialScript();
	}

	/// <summary>
	/// StopAllCoroutines would also end a pending script wait, so that wait is started again; this
	/// keeps the callback and the touch-swallow reset.
	/// </summary>
	private void StopTutorialCoroutines()
	{
		StopAllCoroutines();
		if (isCheckingScript)
		{
			StartCoroutine(CheckProcessing(checkingFocusedGirlNull));
		}
	}
}
