/*
 * Toggle button that swaps between on and off sprites and label styles. The chosen Trigger decides
 * which input event (hover in or out, press, release, click, double click) turns it on. Turning on
 * happens only from off and then notifies a UIButtonToggleGroup on the direct parent, which
 * switches siblings by index and forwards the choice.
 */
using UnityEngine;

public class UIButtonToggle : MonoBehaviour {

	public enum Trigger {
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	/// <summary>
	/// Identifies this toggle within its group; siblings sharing an index turn on together in
	/// SetToggleOn.
	/// </summary>
	public int	index;

	public UISprite	toggleOnSprite;
	public UISprite	toggleOffSprite;

	public UILabel	toggleLabel;

	public Color	toggleOnLabelColor;
	public Color	toggleOnLabelEffectColor;

	public Color	toggleOffLabelColor;
	public Color	toggleOffLabelEffectColor;

	public int		toggleOnLabelSize;
	public int		toggleOffLabelSize;

	// 동작 방식 선택
	public Trigger trigger = Trigger.OnClick;

	private bool isToggleOn = false;
	
	private bool mStarted = false;
	private bool mHighlighted = false;
	
	// Use this for initialization
	void Start () {
		mStarted = true;
	}

	public void Toggle(bool toggleOn) {
		isToggleOn = toggleOn;
		if(toggleOn) {
			toggleOnSprite.gameObject.SetActive(true);
			toggleOffSprite.gameObject.SetActive(false);

			toggleLabel.color = toggleOnLabelColor;
			toggleLabel.effectColor = toggleOnLabelEffectColor;
			// The on and off sizes are applied as label height.
			toggleLabel.height = toggleOnLabelSize;
		} else {
			toggleOnSprite.gameObject.SetActive(false);
			toggleOffSprite.gameObject.SetActive(true);

			toggleLabel.color = toggleOffLabelColor;
			toggleLabel.effectColor = toggleOffLabelEffectColor;
			toggleLabel.height = toggleOffLabelSize;
		}
	}

	void OnClickToggle() {
		if(!isToggleOn) {
			Toggle(true);
			UIButtonToggleGroup uiButtonToggleGroup = transform.parent.GetComponent<UIButtonToggleGroup>();
			if(uiButtonToggleGroup != null) {
				uiButtonToggleGroup.OnToggle(this);
			}
		}
	}

	// Refresh the hover state when the component gets enabled again
	void OnEnable ()
	{
		// After re-enabling, replays the current hover state so a hover-driven trigger can fire;
		// mStarted keeps this from running before Start.
		if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject));
	}


	//--------------------------------------------------------------
	// 이하 버튼 이벤트들은 전부 건들지 않아도 정상작동하는 부분
	//--------------------------------------------------------------
	void OnHover (bool isOver)
	{
		if (enabled)
		{
			if ((isOver && trigger == Trigger.OnMouseOver) ||
				(!isOver && trigger == Trigger.OnMouseOut)) {
				OnClickToggle();
			}

			// Remembered so OnEnable knows to re-check hover.
			mHighlighted = isOver;
		}
	}
	
	void OnPress (bool isPressed)
	{
		if (enabled){
			if ((isPressed && trigger == Trigger.OnPress) || 
				(!isPressed && trigger == Trigger.OnRelease)) {
				OnClickToggle();
			}
		}
	}

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick) {
			OnClickToggle();
		}
	}
	
	void OnDoubleClick()
	{
		if (enabled && trigger == Trigger.OnDoubleClick){
			OnClickToggle();
		}
	}
}
