/*
 * Relays each input event it receives to another GameObject by calling SendMessage with the same
 * method name and argument. When no target is set, the event is dropped. DontRequireReceiver lets
 * the target leave out any handler without raising an error.
 */
using UnityEngine;

public class ForwardTouch : MonoBehaviour {
	
	public GameObject target;
	
	void OnHover (bool isOver)
	{
		if (target != null) target.SendMessage("OnHover", isOver, SendMessageOptions.DontRequireReceiver);
	}

	void OnPress (bool pressed)
	{
		if (target != null) target.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnSelect (bool selected)
	{
		if (target != null) target.SendMessage("OnSelect", selected, SendMessageOptions.DontRequireReceiver);
	}

	void OnClick ()
	{
		if (target != null) target.SendMessage("OnClick", null, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDoubleClick ()
	{
		if (target != null) target.SendMessage("OnDoubleClick", null, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnDrag (Vector2 delta)
	{
		if (target != null) target.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}

	void OnPinch (float deltaDistance)
	{
		if (target != null) target.SendMessage("OnPinch", deltaDistance, SendMessageOptions.DontRequireReceiver);
	}	
}
