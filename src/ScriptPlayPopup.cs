using UnityEngine;

/// <summary>
/// Asks whether to play a girl's scene now: her portrait and name, with play and close buttons.
/// </summary>
public class ScriptPlayPopup : Popup
{
	[SerializeField] private UITexture girlFaceTexture;
	[SerializeField] private UILabel nameLabel;

	private int girlID;

	public void SetPopup(int _girlID)
	{
		girlID = _girlID;
		S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
		nameLabel.text = girlInfo != null ? GameData.Instance.GetContentText(girlInfo.Name) : string.Empty;
		girlFaceTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID.ToString()) as Texture;
	}

	public void SetDepth()
	{
		int depth = GetComponent<UIPanel>().depth;
		foreach (UIPanel panel in GetComponentsInChildren<UIPanel>())
			panel.depth += depth;
		GetComponent<UIPanel>().depth = depth;
	}

	/// <summary>
	/// Runs the scene the game has queued for this girl.
	/// </summary>
	private void OnClickPlay()
	{
		Close(false);
		ScriptManager.Instance.RunScript();
	}

	private void OnClickClose()
	{
		Close(false);
	}
}
