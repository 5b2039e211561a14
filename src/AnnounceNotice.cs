using UnityEngine;

/// <summary>
/// A server announcement shown on top of everything for its duration.
/// </summary>
public class AnnounceNotice : Popup
{
	[SerializeField] private UILabel messageLabel;

	private float closeTime;

	public void SetPopup(string message, float duration)
	{
		messageLabel.text = message;
		closeTime = Time.realtimeSinceStartup + duration;
	}

	/// <summary>
	/// Seconds until the notice closes by itself, 0 once it is due.
	/// </summary>
	public float GetLeftDuration()
	{
		return Mathf.Max(0f, closeTime - Time.realtimeSinceStartup);
	}

	/// <summary>
	/// Child panels are raised by the popup's own depth.
	/// </summary>
	public void SetDepth()
	{
		int depth = GetComponent<UIPanel>().depth;
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
			panel.depth += depth;
		GetComponent<UIPanel>().depth = depth;
	}

	void Update()
	{
		if (!isClosing && Time.realtimeSinceStartup >= closeTime)
			Close();
	}
}
