using UnityEngine;

/// <summary>
/// Implementers receive the tapped car's GameObject itself, not an id.
/// </summary>
public interface MyCarCameraCallback
{
	void OnClickCar(GameObject carObject); //! 해당 카트 선택시 호출
}
