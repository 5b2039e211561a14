/*
 * Spawns a combination effect from a prefab cached in Start, placing it at (-1000, -1000, -1000)
 * and passing it two source cars and a result car. Its finish callback points at an empty handler.
 * CombinationEffectStart relies on Start having loaded the prefab first.
 */
using UnityEngine;

public class CombinationGameObject : MonoBehaviour {
	GameObject 	combinationObj	= null ;
	Object		prefab			= null ;
	Combination combination		= null ;

	void Start() {
		// Debug
		GameData.Instance.metaDataState = null;

		prefab 	= (Object)ResourceManager.Instance.Load("Prefabs/Effect/combination_car") ;
	}

	/// <summary>
	/// Builds a CarInfo from only a car type id and a color index; returns null when GameData has
	/// no instance.
	/// </summary>
	private CarInfo CreateCarInfo(int cartypeId, int colortableindex){
		GameData gameData = GameData.Instance;
		if (gameData == null) {
			return null;
		}

		CarInfo.Builder carBuilder = CarInfo.CreateBuilder (); 
		carBuilder.SetCartype (cartypeId);
		carBuilder.SetColorIndex (colortableindex);

		return carBuilder.Build ();
	}

	public void CompletedCombinationEffect() {
	}

	public void CombinationEffectStart(CarInfo carLeft, CarInfo carRight, CarInfo makeCar){
		combinationObj 	= (GameObject)GameObject.Instantiate (prefab, new Vector3 (-1000, -1000, -1000), Quaternion.identity) ;
		combination		= combinationObj.GetComponent<Combination> ();

		combination.SetCallbackEffectFinish (CompletedCombinationEffect);
		combination.LoadCars (carLeft, carRight);
		combination.LoadMakeCar (makeCar);
	}
}
