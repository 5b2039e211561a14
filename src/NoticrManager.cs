/*
 * Keeps one shared NoticrManager, found by object name and cached, and tracks at most one notice
 * popup, which HideNotice closes and forgets.
 */
using UnityEngine;

public class NoticrManager : MonoBehaviour
{
	private static NoticrManager noticrManager = null;
	
	private Popup popup = null;
	
	public static NoticrManager GetInstance()
	{
		// The search runs only while nothing is cached; with no object named NoticrManager it
		// returns null and searches again on the next call.
		if (noticrManager == null)
		{
			GameObject obj = GameObject.Find("NoticrManager");
			
			if (obj != null)
			{
				return noticrManager = obj.GetComponent<NoticrManager>();
			}
		}
		
		return noticrManager;
	}
	
	public void SetData()
	{
	}
	
	public bool NextNotice()
	{
		return false;
	}
	
	private Popup ShowNotice()
	{
		if (popup != null)
		{
			return null;
		}
		
		return null;
	}
	
	private void HideNotice(Popup popup)
	{
		popup.Close(true);
		this.popup = null;
	}
}
