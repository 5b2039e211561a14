/// <summary>
/// Shows a girl's mini portrait, name and unlock conditions. SetPopup loads the portrait by id,
/// sets the name only when game data has the girl, and hands the id to GirlUnlockCondition.
/// SetDepth raises the nested panels by this popup's panel depth.
/// </summary>
public class GirlUnlockConditionPopup : Popup 
{
	[UnityEngine.SerializeField]
	private UITexture girlTexture;

	[UnityEngine.SerializeField]
	private UILabel titleGirlNameLabel;

	[UnityEngine.SerializeField]
	private GirlUnlockCondition girlUnlockCondition;

	public void SetDepth()
	{
		int setDepth = GetGameObject().GetComponent<UIPanel>().depth;
		UIPanel[] panels = transform.GetComponentsInChildren<UIPanel>();
		foreach(UIPanel panel in panels)
			panel.depth += setDepth;
		GetComponent<UIPanel>().depth = setDepth;
	}

	public void SetPopup(int girlID)
	{
		girlTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + girlID.ToString()) as UnityEngine.Texture;
		S_GirlInfo info = GameData.Instance.GetSGirlInfo(girlID);
		if(info != null)
			titleGirlNameLabel.text = GameData.Instance.GetContentText(info.Name);
		girlUnlockCondition.SetData(girlID);
	}

	private void OnClickClose()
	{
		Close();
	}
}
