using UnityEngine;
using System.Collections;

/// <summary>
/// One of the two girls compared in the change-girl popup: name, grade and portrait.
/// </summary>
public class ChangeGirlCell : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private StarBar gradeBar;
	[SerializeField] private UITexture girlTexture;

	/// <summary>
	/// Fills the text at once, then waits for the portrait.
	/// </summary>
	public IEnumerator SetData(int girlID)
	{
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		if (sGirlInfo == null || myGirlInfo == null)
		{
			nameLabel.text = string.Empty;
			gradeBar.SetNumStar(0);
			girlTexture.enabled = false;
			yield break;
		}

		nameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);
		gradeBar.SetNumStar(myGirlInfo.Rarity);

		if (GirlImageManager.Instance != null)
		{
			yield return StartCoroutine(GirlImageManager.Instance.GetGirlImage(myGirlInfo, GirlImageManager.IMAGE_TYPE.GIRLMAIN_CELL,
				(Texture2D tex, bool b) =>
				{
					if (tex != null)
					{
						girlTexture.mainTexture = tex;
						girlTexture.enabled = true;
					}
				}));
		}
	}

	void OnDestroy()
	{
		girlTexture.mainTexture = null;
	}
}
