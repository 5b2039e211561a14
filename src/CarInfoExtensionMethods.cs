/*
 * Extension methods look up a car's type through GameData and build its main and battle prefab
 * paths from ModelHigh.
 */
using UnityEngine;

public static class CarInfoExtensionMethods
{
	public static string MainPrefabPath(this CarInfo carInfo)
	{
		S_Car car = GameData.Instance.GetCarType(carInfo.Cartype);
		// For example, a ModelHigh of X gives Car/Prefab/X/X_MAIN.
		return string.Format("Car/Prefab/{0}/{1}_MAIN", car.ModelHigh, car.ModelHigh);
	}

	public static string BattlePrefabPath(this CarInfo carInfo)
	{
		S_Car car = GameData.Instance.GetCarType(carInfo.Cartype);
		return string.Format("Car/Prefab/{0}/{1}_BATTLE", car.ModelHigh, car.ModelHigh);
	}
}
