/*
 * Clicking a list entry copies its label text into the owning UIButtonListGroup's title and hides
 * that group's buttons; SetGroup must run before OnClick.
 */
using UnityEngine;

public class ButtonElement : MonoBehaviour {

	private UIButtonListGroup	elemManager;
	public int index;

	public UILabel titleLabel;
	public UISprite backSprite;

	private System.Action buttonCallback;

	// Use this for initialization
	void Start () {
	}
	
	public void SetGroup(UIButtonListGroup _elemManager)
	{
		elemManager	= _elemManager;
	}
	
	public void OnClick()
	{
		elemManager.SetInfoLabel(titleLabel.text);
		elemManager.ShowButtons(false);
	}

	
}
