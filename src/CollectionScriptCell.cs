using UnityEngine;

/// <summary>
/// One race scene in the collection's script list; an open scene replays its script when clicked.
/// </summary>
public class CollectionScriptCell : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel descLabel;
	[SerializeField] private UISprite lockSprite;
	[SerializeField] private UISprite bossSprite;

	private int zoneID;
	private int difficulty;
	private string scriptName;
	private bool isLocked;

	public void SetData(int _zoneID, int _difficulty, string _scriptName, string scriptDesc, bool bLocked, bool isBoss)
	{
		zoneID = _zoneID;
		difficulty = _difficulty;
		scriptName = _scriptName;
		isLocked = bLocked;

		nameLabel.text = GameData.Instance.GetContentText(scriptDesc);
		descLabel.text = isBoss ? "BOSS" : "Lv." + difficulty;
		lockSprite.enabled = isLocked;
		bossSprite.enabled = isBoss;
	}

	/// <summary>
	/// Race scenes are played like the race plays them: girl 0, no familiarity level.
	/// </summary>
	private void OnClickCell()
	{
		if (isLocked)
			return;

		ScriptManager.Instance.LoadScript(0, scriptName, -1, true);
		ScriptManager.Instance.RunScript();
	}
}
