/*
 * Forwards presses to a target object by message and fades the button in or out with its
 * TweenAlpha. When a fade-out finishes, the button deactivates itself. A shared flag lets enabling
 * take over from a fade-out that is still running.
 */
using UnityEngine;

/// <summary>
/// Add time button script
/// </summary>
public class AddTimeButton : MonoBehaviour 
{
    /// <summary>
    /// Target which must have 'FunctionName'
    /// </summary>
	public GameObject Target;
    public string FunctionName;
    public UISprite boosterChargeSprite;
    public UISprite boosterFullChargeSprite;
    /// <summary>
    /// Set when either fade starts and cleared by that fade's end callback. While it is true,
    /// ButtonEnable runs even though the object is still active.
    /// </summary>
    private bool isEnableAnimating;

    // Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () { }

    public virtual void OnPress(bool isPressed)
    {
        if (enabled && Target != null)
        {
            // If the target has no method named FunctionName, nothing happens and no error is
            // raised.
            Target.SendMessage(FunctionName, isPressed, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    public void ButtonEnable()
    {
        if (gameObject.activeSelf == false || isEnableAnimating)
        {
            isEnableAnimating = true;

            gameObject.SetActive(true);
            TweenAlpha tweenAlpha = gameObject.GetComponent<TweenAlpha>();
            // Cleared first so only the new end callback fires. Otherwise an earlier disable
            // callback would deactivate the button after it fades back in.
            tweenAlpha.onFinished.Clear();
            tweenAlpha.onFinished.Add(new EventDelegate(ButtonEnableAnimationEnd));
            tweenAlpha.Play(true);
        }
    }

    public void ButtonDisable()
    {
        if (gameObject.activeSelf == true)
        {
            isEnableAnimating = true;

            TweenAlpha tweenAlpha = gameObject.GetComponent<TweenAlpha>();
            tweenAlpha.onFinished.Clear();
            tweenAlpha.onFinished.Add(new EventDelegate(ButtonDisableAnimationEnd));
            // Plays the tween in reverse. ButtonDisableAnimationEnd then deactivates the object.
            tweenAlpha.Play(false);
        }
    }

    private void ButtonEnableAnimationEnd()
    {
        isEnableAnimating = false;
    }

    private void ButtonDisableAnimationEnd()
    {
        isEnableAnimating = false;
        gameObject.SetActive(false);
    }
}
