/*
 * Registers this object's Camera and UICamera in GlobalVar and clears them when destroyed.
 */
using UnityEngine;

public class MainUICamera : MonoBehaviour 
{
	void Awake () 
	{
		GlobalVar.mainUICamera = gameObject.GetComponent<Camera>();
		GlobalVar.mainUIEventCamera = gameObject.GetComponent<UICamera>();
	
	}
		
	void OnDestroy ()
	{
		GlobalVar.mainUICamera = null;
		GlobalVar.mainUIEventCamera = null;
	}
}
