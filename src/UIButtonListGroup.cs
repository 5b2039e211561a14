/*
 * Dropdown-style group. Awake finds the SortButton, TitleLabel and ButtonRoot children through
 * UIController; Start hands itself to every ButtonElement below it and shows the list; an
 * element's click writes its text to the title and hides the list. OnClickButton toggles the list.
 */
using UnityEngine;
using System.Collections;

public class UIButtonListGroup : MonoBehaviour {

	private int elemCount = 0;
	
	private GameObject sortButton;
	private GameObject buttonRoot;

	private UILabel titleLabel;
	
	private ButtonElement[] buttonElems;
	
	private UIController uiController = new UIController(true);
	
	void Awake() {
		
		uiController.LoadUI(gameObject, new string[] {
			"SortButton", "TitleLabel", "ButtonRoot"
		});
		
		buttonRoot = uiController.GetUI("ButtonRoot").gameObject;
		sortButton = uiController.GetUI("SortButton").gameObject;
		titleLabel = uiController.GetUI<UILabel>("TitleLabel");
	}
	
	// Use this for initialization
	void Start () {
	
		// The true argument also collects elements under inactive objects, and elemCount ends
		// equal to their number.
		buttonElems =  gameObject.GetComponentsInChildren<ButtonElement>(true);
		if(buttonElems == null) return;
		foreach(ButtonElement uiButtonGroup in buttonElems) {
			
			uiButtonGroup.SetGroup(this);
			
			elemCount ++;
		}
		ShowButtons(true);
	}
	
	void OnClickButton() {
		ShowButtons(!buttonRoot.activeSelf);
	}
	
	public void ShowButtons(bool bShow) {
		buttonRoot.SetActive(bShow);
	}
	
	/// <summary>
	/// index is 1-based: OnButton(1) clicks buttonElems[0].
	/// </summary>
	public void OnButton(int index) {
		if (index < 0 || index > elemCount) index = 0;
		if (buttonElems.Length < index) return;
		
		buttonElems[index - 1].OnClick();
	}
	
	public void OffButton() 
	{
	}
	
	public void RunEffect(bool bUp)
	{
		if (bUp) StartCoroutine(RollUp());
		else StartCoroutine(RollDown());
	}
	
	IEnumerator RollUp()
	{
		yield return null;
	}
	
	IEnumerator RollDown()
	{
		yield return null;
	}
	
	public void SetInfoLabel(string text)
	{
		titleLabel.text = text;
	}
}
