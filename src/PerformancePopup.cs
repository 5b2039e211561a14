/*
 * Shows a car's id, performance and star count, then keeps the popup over that car every frame by
 * projecting the car's position from the main camera onto the UI camera.
 */
using UnityEngine;

public class PerformancePopup : MonoBehaviour {

	public Camera					uiCamera;
	public Camera					mainCamera;
	
	public GameObject				target;
	
	public UILabel					idLabel;
	public UILabel					performanceLabel;
	public UISprite[]				stars;
	
	bool							dataReady = false;
	public bool						isPlayer = true;
	public void SetData( BattleCar targetCar, string id, int performance, int numOfStar, bool existPassenger = false )
	{
		this.target = targetCar.gameObject;
		
		idLabel.text				= id;
		performanceLabel.text		= performance.ToString();

        if (existPassenger)
        {
            // A passenger turns the performance number pink.
            performanceLabel.color = new Color(1f, 0.4f, 1f);
        }
		
		for (int i = 0; i < stars.Length; i++)
		{
			stars[i].enabled = i < numOfStar;
		}
		
		dataReady = true;
	}
	
	void Update()
	{
		if( dataReady && uiCamera != null )
		{
			// In the frame that picks up Camera.main, nothing moves; positioning starts on the
			// next frame.
			if( mainCamera == null )
			{
				mainCamera = Camera.main;
			}
			
			else
			{
				// Aims two units above the car, converts that to screen space, then converts it
				// back to world space through the UI camera.
				Vector3 position = mainCamera.WorldToScreenPoint( target.transform.position + ( Vector3.up * 2 ) );
				transform.position = uiCamera.ScreenToWorldPoint( position );
			}
		}
	}
}
