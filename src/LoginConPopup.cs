/*
 * Shows a localized message with three localized buttons and reports the pressed button to a
 * caller-supplied callback, then closes. SetData must run before any click because it stores the
 * callback. Each click handler passes its button's index and calls Close even when no callback was
 * set.
 */
using UnityEngine;

public class LoginConPopup : Popup
{
	[SerializeField] UILabel mainLabel;
	[SerializeField] UILabel firstButtonLabel;
	[SerializeField] UILabel secondButtonLabel;
	[SerializeField] UILabel thirdButtonLabel;
	[SerializeField] GameObject contentsObject;
	System.Action<int> callback;
    /// <summary>
    /// The callback receives 0, 1 or 2 for the first, second and third button.
    /// </summary>
    private enum ButtonType
    {
        FIRST=0,
        SECOND,
        THIRD
    }
    private enum LoginPopupStyle
    {
        HAVEGOOGLE=0,
        DONHAVEGOOGLE,
        HAVEFACEBOOK,
        DONHAVEFACEBOOK,
        STARTGUEST
    }
    void Start() 
	{
	}
	
	public void SetData(string _mainLabel, string _fButtonLabel, string _sButtonLabel, string _tButtonLabel, System.Action<int> _callback) 
	{
		mainLabel.text = GameData.Instance.GetGameText(_mainLabel);
		firstButtonLabel.text = GameData.Instance.GetGameText (_fButtonLabel);
		secondButtonLabel.text = GameData.Instance.GetGameText (_sButtonLabel);
		thirdButtonLabel.text = GameData.Instance.GetGameText (_tButtonLabel);
		callback = _callback;
	}
	/// <summary>
	/// Sets this popup's UIPanel depth to 100000 so NGUI draws it above panels with a lower depth.
	/// </summary>
	public void SetDepth()
    {
        ((GameObject)GetGameObject()).GetComponent<UIPanel>().depth = 100000;
    }
    public void SetPostion(Vector3 pos)
    {
        contentsObject.gameObject.transform.localPosition = pos;
    }
	void OnClickFirst()
	{
		if(callback != null)
		{
			callback ((int)ButtonType.FIRST);
		}
		Close ();
	}
	
	void OnClickSecond()
	{
		if(callback != null)
		{
			callback((int)ButtonType.SECOND);
		}
		Close ();
	}
	
	void OnClickThird()
	{
		if(callback != null)
		{
			callback((int)ButtonType.THIRD);
		}
		Close ();
	}
}
