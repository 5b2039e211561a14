/*
 * Plays every UITweener on each tweenObjectArray object in turn, waiting that entry's delayArray
 * time before the next and looping after the last; delayTime starting at 0 plays the first object
 * on the first frame.
 */
using UnityEngine;

public class TweenSequence : MonoBehaviour {

	[SerializeField] private GameObject[]	tweenObjectArray;
	[SerializeField] private float[]		delayArray;
	
	private int		currentIndex;
	private float	delayTime;

	// Use this for initialization
	void Start () {

		currentIndex = 0;
		delayTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
		if(tweenObjectArray != null && tweenObjectArray.Length <= 0) return;
		
		delayTime -= Time.deltaTime;
		
		if(delayTime <= 0){
			// delayArray must have at least as many entries as tweenObjectArray.
			UITweener[] uiTweenerArray = tweenObjectArray[currentIndex].GetComponents<UITweener>();

			foreach(UITweener uiTweener in uiTweenerArray){
				uiTweener.PlayCustom(true);
			}

			delayTime = delayArray[currentIndex];

			currentIndex ++;
			
			if( currentIndex >= tweenObjectArray.Length ) currentIndex = 0;
		}
		
	}
}
