/*
 * Describes a requested photo by kind, prefab, color table and index, and carries the rendered
 * texture, which the copy constructor leaves unset. GetID joins the four fields with |, so
 * GARAGECELL, A, B, 3 gives GARAGECELL|A|B|3.
 */
using UnityEngine;

public class PhotoInfo : MonoBehaviour
{
	public PhotoStudio.PHOTOTYPE type;

	public string prefabName;
	public string colorTableID;
	public int colorIndex;

	public Texture photo;

	public PhotoInfo()
	{}

	public PhotoInfo(PhotoStudio.PHOTOTYPE _type, string _prefabName, string _colorTableID, int _colorIndex)
	{
		type = _type;

		prefabName = _prefabName;
		colorTableID = _colorTableID;
		colorIndex = _colorIndex;
	}

	public PhotoInfo(PhotoInfo pInfo)
	{
		type = pInfo.type;

		prefabName = pInfo.prefabName;
		colorTableID = pInfo.colorTableID;
		colorIndex = pInfo.colorIndex;
	}

	public string GetID()
	{
		return type.ToString() + "|" + prefabName + "|" + colorTableID.ToString() + "|" + colorIndex.ToString();
	}
}
