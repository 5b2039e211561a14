/*
 * Holds the CarInfo given through SetData and returns it from GetCarInfo.
 */
using UnityEngine;

public class UICar : MonoBehaviour {

	private CarInfo carInfo;

	public CarInfo GetCarInfo() {
		return carInfo;
	}

	public void SetData(CarInfo _carInfo) {
		carInfo = _carInfo;
	}
}
