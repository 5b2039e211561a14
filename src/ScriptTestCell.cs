/*
 * Remembers a girl id, a target GameObject and a method name. OnClickCell then calls that method
 * on the target and passes it this cell's GameObject, so the receiver can read GetGirlID from it.
 */
using UnityEngine;

/// <summary>
/// One girl in the script test lists; a click sends this cell's GameObject to the target.
/// </summary>
public class ScriptTestCell : MonoBehaviour
{
	[SerializeField] private UISprite selectSprite;
	[SerializeField] private UILabel nameLabel;

	private int girlID = -1;
	private GameObject target;
	private string functionName;

	public void SetData(int _girlID, GameObject _target, string _functionName)
	{
		girlID = _girlID;
		target = _target;
		functionName = _functionName;
		SetCellSelect(false);

		S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlID);
		// The label shows the girl's name followed by the id in brackets; for an unknown id 12 it
		// shows only "[12]".
		if (nameLabel != null)
			nameLabel.text = (girlInfo != null ? GameData.Instance.GetContentText(girlInfo.Name) : string.Empty) + "[" + girlID + "]";
	}

	public int GetGirlID()
	{
		return girlID;
	}

	public void SetCellSelect(bool select)
	{
		if (selectSprite != null)
			selectSprite.enabled = select;
	}

	public void OnClickCell()
	{
		// DontRequireReceiver means a target without that method ignores the call rather than
		// logging an error.
		if (target != null && !string.IsNullOrEmpty(functionName))
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}
