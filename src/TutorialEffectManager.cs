using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Holds one finger, one focus and one tutorial popup at a time, and remembers where a highlighted
/// button came from so it can be put back.
/// </summary>
public class TutorialEffectManager : MonoBehaviour
{
	private FingerScript finger = null;			// instance of finger
	private FocusScript focus = null;			// instance of focus
	private System.Action onCompleteTutorialScript;

	//need set depth element
	private Popup popup = null;					// instance of popup
	/// <summary>
	/// -1 means no depth was changed; release only restores panel depths when this was set.
	/// </summary>
	private int oldPopupDepth = -1;
	private int oldPopupDepthParent = -1;
	private Transform old= null;				// parent of button object 				
	private GameObject oldObject = null;		// button object	
	public GameObject skipObject = null;		// for skip button	
	
	private UIDragScrollView dragScrollView = null;
	
	public Popup tutorialSkipPopup;

    #region All Release
    public void DestroyAll()
	{
		FingerDestroy();
		FocusDestroy();
	}
    #endregion

	#region Finger
	public void FingerDestroy()
	{
		if (finger != null)
		{
			Destroy(finger.gameObject);
		}
	}
	
	public void SetActiveDimmed(bool isShow)
	{
		if(popup != null)
		{
			popup.gameObject.GetComponent<TutorialPopup>().SetActiveDimmed(isShow);
		}
	}

	/// <summary>
	/// Only one finger exists at a time: any previous one is destroyed and the new one is parented
	/// under this manager.
	/// </summary>
	public void FingerAnimation(AnimationData animationData, Vector3 pos)
	{
		if (finger != null)
		{
			FingerDestroy();
		}
		
        Object obj = ResourceManager.Instance.Load("Prefabs/Tutorial/Finger");
        finger = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<FingerScript>();
		finger.transform.parent = transform;
		
		finger.PlayAnimation(animationData, pos);
	}
	#endregion

	#region Focus
	public void FocusDestroy()
	{
		if (focus != null)
		{
			Destroy(focus.gameObject);
		}
	}

	/// <summary>
	/// Same rule as the finger: the previous focus is destroyed before a new one is created.
	/// </summary>
	public void FocusAnimation(AnimationData animationData, Vector3 pos)
	{
		if (focus != null)
		{
			FocusDestroy();
		}
		
        Object obj = ResourceManager.Instance.Load("Prefabs/Tutorial/Focus");
        focus = (GameObjectBrivavel.Instantiate(obj) as GameObject).GetComponent<FocusScript>();
		focus.transform.parent = transform;
		
		focus.PlayAnimation(animationData, pos);
	}
	#endregion

    #region Tutorial
	/// <summary>
	/// Forwards a fixed girl id to the full overload.
	/// </summary>
	public void TutorialScriptPlay(string scriptName, int familiarityLevel, System.Action onComplete = null)
	{
		TutorialScriptPlay(20503, scriptName, familiarityLevel, onComplete);
	}
	public void TutorialScriptPlay(int girlId, string scriptName, int familiarityLevel, System.Action onComplete = null)
	{
		// Only one completion callback is kept; a later call replaces it.
		onCompleteTutorialScript = onComplete;

		if (ScriptManager.Instance != null)
		{
			ScriptManager.Instance.LoadScript(girlId, scriptName, familiarityLevel, true);
			ScriptManager.Instance.RunScript(true);
			ScriptManager.Instance.SetSwallowTouch(true);
		}

		// Touch swallowing is released in CheckProcessing, which only starts when a callback was
		// given.
		if (onCompleteTutorialScript != null)
			StartCoroutine(CheckProcessing());
	}
	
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
			StartCoroutine(CheckProcessing(true));
	}
 
	/// <summary>
	/// Polls once per frame until the script stops processing, then re-enables touches and runs the
	/// stored callback.
	/// </summary>
	IEnumerator CheckProcessing(bool needToSetFocusedGirlNull = false)
	{
		while (ScriptManager.Instance.IsProcessing == true)
			yield return null;

		ScriptManager.Instance.SetSwallowTouch(false);
        if (needToSetFocusedGirlNull == true)
        {
            ScriptManager.Instance.SetFocusedGirl(null);
        }
		onCompleteTutorialScript();
	}
	#endregion

    #region Popup
    // init (add in popup manager) popup, reorder depth, disable drag scroll view
    public void OpenPopup(GameObject buttonObject, int depth = -1)
    {
        // add popup
        if (popup == null)
        {
            // A second OpenPopup reuses the popup that is already open.
            popup = PopupManager.GetInstance().AddTutorialPopup();
        }

        // reorder depth
        if (depth != -1)
        {
            // popup(controller) 
            UIPanel panel = popup.GetComponent<UIPanel>();
            // The old depth is saved so TutorialPopupRelease can put it back.
            oldPopupDepth = panel.depth;
            panel.depth = depth;
            panel.Refresh();
            
            // popup collider's parent
            UIPanel parentPanel = popup.transform.parent.gameObject.GetComponent<UIPanel>();
            // The PopupManager root panel is left untouched.
            if (!parentPanel.gameObject.name.Equals("PopupManager"))
            {
                oldPopupDepthParent = parentPanel.depth;
                // The parent panel sits one step under the popup, e.g. depth 50 puts the parent at
                // 49.
                parentPanel.depth = depth - 1;
                parentPanel.Refresh();
            }
        }
        
        // init for button(progress)
        if (buttonObject != null)
        {
            Vector3 objectPosition = new Vector3(buttonObject.transform.localPosition.x, buttonObject.transform.localPosition.y, buttonObject.transform.localPosition.z);
            // The original parent is stored so the button can be returned on release or removal.
            old = buttonObject.transform.parent;
            oldObject = buttonObject;
            Transform popupTransform = popup.gameObject.transform;
            // The button is moved into the popup so it is drawn with it, and NGUI is told the
            // parent changed so its widgets re-find their panel.
            buttonObject.transform.parent = popupTransform;
            NGUITools.MarkParentAsChanged(buttonObject);

            // disable drag scroll view
            dragScrollView = buttonObject.GetComponent<UIDragScrollView>();
            // Dragging the highlighted button would otherwise scroll the list it came from.
            if (dragScrollView != null)
            {
                dragScrollView.enabled = false;
            }
        }
    }

    /// <summary>
    /// Clears finger and focus, restores panel depths while the popup still exists, returns the
    /// button, then closes the popup.
    /// </summary>
    public void TutorialPopupRelease()
    {
        DestroyAll();
        if (popup != null)
        {
            if (oldPopupDepth != -1)
            {
                // popup(controller)
                UIPanel panel = popup.GetComponent<UIPanel>();
                panel.depth = oldPopupDepth;
                panel.Refresh();
                
                // popup colider'p parent
                UIPanel parentPanel = popup.transform.parent.gameObject.GetComponent<UIPanel>();
                if (!parentPanel.gameObject.name.Equals("PopupManager"))
                {
                    parentPanel.depth = oldPopupDepthParent;
                    parentPanel.Refresh();
                }
            }
        }

        // enable drag scroll view
        if (dragScrollView != null)
        {
            dragScrollView.enabled = true;
            dragScrollView = null;
        }
        // whether UIDragScrollView exists or not
        if (oldObject != null && old != null)
        {
            // The button goes back to its old parent before Close, so it is no longer a child of
            // the popup when the popup closes.
            oldObject.transform.parent = old;
            NGUITools.MarkParentAsChanged(oldObject);
            oldObject = null;
            old = null;
        }

        // remove popup
        if (popup != null)
        {
            popup.Close(true);
        }
        popup = null;
    }

    /// <summary>
    /// Returns the button and re-enables dragging but keeps the popup and its depths.
    /// </summary>
    public void TutorialPopupRemoveButton()
    {
        // enable drag scroll view
        if (dragScrollView != null)
        {
            dragScrollView.enabled = true;
            dragScrollView = null;
        }
        // whether UIDragScrollView exists or not
        if (oldObject != null && old != null)
        {
            oldObject.transform.parent = old;
            NGUITools.MarkParentAsChanged(oldObject);
            oldObject = null;
            old = null;
        }
    }

    public void SetTutorialDepth(int depth)
    {
        UIPanel panel = gameObject.GetComponent<UIPanel>();
        panel.depth = depth;
        panel.Refresh();
    }

    /// <summary>
    /// Needs an open popup; popup is null before OpenPopup and after release.
    /// </summary>
    public void SetPopupDepth(int depth)
    {
        UIPanel panel = popup.GetComponent<UIPanel>();
        panel.depth = depth;
        panel.Refresh();
    }
    #endregion

    #region Pause
	public void PauseAnimation()
	{
		if (focus != null)
		{
			focus.PauseAnimation();
		}
		if (finger != null)
		{
			finger.PauseAnimation();
		}
	}
	public void ResumeAnimation()
	{
		if (focus != null)
		{
			focus.ResumeAnimation();
		}
		if (finger != null)
		{
			finger.ResumeAnimation();
		}
	}
	/// <summary>
	/// Needs a battle with a player car; timeScale 0 stops everything driven by scaled time.
	/// </summary>
	public void PauseTutorialBattle()
	{
		Time.timeScale = 0;
		PauseAnimation();
		BattleManager.Instance.playerCar.carSound.OnTutorialPause();
	}
	public void ResumeTutorialBattle()
	{
		Time.timeScale = 1f;
		ResumeAnimation();
		BattleManager.Instance.playerCar.carSound.OnTutorialResume();
	}
	public void OnClickSkip()
	{
        // The battle is frozen before the skip question appears; both answers resume it.
        PauseTutorialBattle();

        tutorialSkipPopup = PopupManager.GetInstance().AddCommonPopup(string.Empty, CommonPopup.ICONTYPE.NONE,
            GameData.Instance.GetGameText("tutorial_popup_skip_context"),
            GameData.Instance.GetGameText("tutorial_popup_skip_ok"),
            GameData.Instance.GetGameText("tutorial_popup_skop_cancel"),
            delegate(bool b)
            {
                // Only a yes answer skips the tutorial.
                if(b == true)
                {
                    ResumeTutorialBattle();
                    TutorialManager.Instance.SkipTutorial();
                }
                else
                {
                    ResumeTutorialBattle();
                }
                return;
            },
            40000);

        // Puts the whole popup hierarchy on the UI_Upper layer.
        CommonFunction.SetLayerRecursively(tutorialSkipPopup.gameObject, LayerMask.NameToLayer("UI_Upper"));
	}

    #endregion


    #region Active
    // tutorial is now active or not
    public bool IsTutorialActive()
    {
        //if fingerPrefab, focusPrefab, tutorialPopup are all null -> tutorial is not active and return false  
        if (finger == null && focus == null && popup == null)
        {
            // A destroyed finger or focus compares equal to null through Unity's object equality
            // once destruction completes, so it stops counting as active.
            return false;
        }

        return true;
    }
    #endregion
}
