using UnityEngine;

/// <summary>
/// A one-line message that closes by itself after its duration. Style 1 and 2 pick one of two
/// backgrounds.
/// </summary>
public class SimpleNotice : Popup
{
	[SerializeField] private UILabel messageLabel;
	[SerializeField] private GameObject[] styleObjects;

	private float closeTime;

	public void SetContents(string message, float duration, int style)
	{
		messageLabel.text = message;
		for (int i = 0; i < styleObjects.Length; i++)
			styleObjects[i].SetActive(i + 1 == style);
		closeTime = Time.realtimeSinceStartup + duration;
	}

	void Update()
	{
		if (!isClosing && Time.realtimeSinceStartup >= closeTime)
			Close();
	}
}
