using UnityEngine;

/// <summary>
/// A plain captioned list button carrying an index; a click sends its GameObject to the target's
/// method.
/// </summary>
public class CommonButton : MonoBehaviour
{
	[SerializeField] private UILabel label;
	[SerializeField] private UISprite backgroundSprite;

	private int index;
	private GameObject target;
	private string functionName;

	public void SetData(int _index, GameObject _target, string _functionName, string text)
	{
		index = _index;
		target = _target;
		functionName = _functionName;
		if (label != null)
			label.text = text;
	}

	public int GetIndex()
	{
		return index;
	}

	public void SetColor(Color color)
	{
		if (backgroundSprite != null)
			backgroundSprite.color = color;
	}

	private void OnClick()
	{
		if (target != null && !string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
