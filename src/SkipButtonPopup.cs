using System;
using UnityEngine;

/// <summary>
/// A lone skip button laid over a running effect; clicking it calls the effect's skip callback
/// once and closes.
/// </summary>
public class SkipButtonPopup : Popup
{
	private GameObject owner;
	private Action callback;

	public void SetData(GameObject _gameObject, Action _callback)
	{
		owner = _gameObject;
		callback = _callback;
		// The button appears at once, without the opening fade.
		useFade = false;
		useDamping = false;
	}

	/// <summary>
	/// Forgets the effect, so a late click does nothing.
	/// </summary>
	public void Clear()
	{
		owner = null;
		callback = null;
	}

	private void OnClickSkip()
	{
		Action action = callback;
		bool ownerAlive = owner != null;
		Clear();
		if (action != null && ownerAlive)
			action();
		Close();
	}
}
