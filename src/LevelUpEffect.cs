/*
 * Loads the player's current car prefab asynchronously, instantiates it and applies its colour,
 * decal and plate text; SetData waits for that load, then parents the car under car at the local
 * origin, turned 250 degrees about Y.
 */
using UnityEngine;
using System.Collections;

public class LevelUpEffect : MonoBehaviour {
	public Transform car;

	private GameObject playerCar;

	public IEnumerator SetData() {
		yield return StartCoroutine(LoadCar());
		playerCar.transform.parent = car;
		playerCar.transform.localPosition = Vector3.zero;
		playerCar.transform.localRotation = Quaternion.Euler(new Vector3(0, 250, 0));
	}

	/// <summary>
	/// Unpacks a 0xRRGGBB int into channels of 0 to 1, e.g. 0xFF8000 gives (1, 0.502, 0) with alpha
	/// fixed at 1.
	/// </summary>
	Color IntToColor (int d) {
		return new Color ((d >> 16 & 0xff) / 255f, (d >> 8 & 0xff) / 255f, (d & 0xff) / 255f, 1f);
	}

	IEnumerator LoadCar() {
		var myCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);
		Object pObj = null;
		yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(myCarInfo.MainPrefabPath(),
		(_obj, param) => {
			pObj = _obj;
		},
		false));

		if(pObj != null)
		{
			playerCar = GameObjectBrivavel.Instantiate(pObj) as GameObject;
			CarColor pColor = playerCar.gameObject.GetComponent<CarColor>();
			if (pColor != null)
			{
				pColor.SetColor(myCarInfo);
				pColor.SetDecal(myCarInfo);
				pColor.SetNumPlateText(GameData.Instance.GetCarPlateName(myCarInfo));
			}
		}
	}
}
