using UnityEngine;

/// <summary>
/// One script in the script test tabs; a click plays it for the girl, tells the target (which
/// clears every "recently played" mark) and then marks this cell.
/// </summary>
public class ScriptPlayCell : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UISprite recentSprite;

	public int girlID;
	public string scriptName;
	public GameObject target;
	public string functionName;

	void Start()
	{
		if (nameLabel != null)
			nameLabel.text = scriptName;
	}

	public void SetScriptPlayRecently(bool recently)
	{
		if (recentSprite != null)
			recentSprite.enabled = recently;
	}

	private void OnClickCell()
	{
		if (string.IsNullOrEmpty(scriptName))
			return;

		ScriptManager.Instance.LoadScript(girlID, scriptName, GameData.Instance.GetFamiliarityLevel(girlID));
		ScriptManager.Instance.RunScript();

		if (target != null && !string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		SetScriptPlayRecently(true);
	}
}
