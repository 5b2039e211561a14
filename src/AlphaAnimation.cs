/*
 * Blinks the object by moving it between its starting local position and a spot far off along x,
 * switching whenever TimeEvent.process returns ShowAnimation or HideAnimation and queuing the
 * opposite event with the same time.
 */
using UnityEngine;

public class AlphaAnimation : MonoBehaviour {
	
	TimeEvent timeEvent;
	Vector3 position;
	public float time = 0;
	
	// Use this for initialization
	void Start () 
	{
		timeEvent = new TimeEvent();
		timeEvent.addEvent(time, "ShowAnimation");
		position = transform.localPosition;
	}
	
	void LateUpdate () 
	{
		if(timeEvent != null)
		{
			for(int i = 0;i < timeEvent.getCount();i++)
			{
				string name = timeEvent.process(Time.deltaTime, i);
				if(name.Equals("ShowAnimation"))
				{
					transform.localPosition = position;
					timeEvent.addEvent(time, "HideAnimation");
				}
				else if(name.Equals("HideAnimation"))
				{
					transform.localPosition = new Vector3(-1000000, 0, 0);
					timeEvent.addEvent(time, "ShowAnimation");
				}
			}
		}
	}
}
