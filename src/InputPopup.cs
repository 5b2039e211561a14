/*
 * Text-entry popup. SetPopup trims the start text to the character limit, and OK calls the
 * callback only when the entered text is non-empty and differs from that start text; both buttons
 * close.
 */
using UnityEngine;

public class InputPopup : Popup
{
	public UIInput input;
	public UILabel inputLabel;

	public GameObject okBtn;
	public GameObject cancelBtn;
	private string startString;

	private System.Action<string> okCallback;
	
	public void SetPopup(string _startString, int length, System.Action<string> _okCallback)
	{
		startString = _startString.Substring(0, Mathf.Min(_startString.Length, length));
		input.value = startString;
		input.characterLimit = length;
		okCallback = _okCallback;
	}

	public void OnClickOk()
	{
		if(okCallback != null && startString.Equals(inputLabel.text) == false && 0 < inputLabel.text.Length)
		{
			okCallback(inputLabel.text);
		}
		Close ();
	}
	

	public void OnClickExit()
	{
		Close();
	}

}
