/*
 * Static holders for shared cameras, a FuelCreditGoldPanel and the upgrade level cap. Instance
 * points at the most recently awakened GlobalVar and becomes null when any instance is destroyed.
 */
using UnityEngine;

public class GlobalVar : MonoBehaviour
{
	public static int UPGRADE_MAX_LEVEL = 20;
	
	public static Camera mainStageCarCamera;
	public static Camera mainUICamera;
	public static UICamera mainUIEventCamera;
	
	static GlobalVar _instance;
	
	public static FuelCreditGoldPanel fuelCreditGoldPanel;
	
	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		_instance = null;	
	}
	
	public static GlobalVar Instance
	{
		get { return _instance; }	
	}
	
	public static void EnableUIEventCamera(bool bEnable)
	{
		// Does nothing until mainUIEventCamera has been assigned.
		if (mainUIEventCamera != null)
		{
			mainUIEventCamera.enabled = bEnable;
		}
	}
}
