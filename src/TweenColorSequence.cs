/*
 * Cycles this object's colour through colorArray, starting a TweenColor with the matching duration
 * and then waiting the matching delay before the next, wrapping to the first entry after the last.
 */
using UnityEngine;

public class TweenColorSequence : MonoBehaviour {

	[SerializeField] private Color[]	colorArray;
	[SerializeField] private float[]	durationArray;
	[SerializeField] private float[]	delayArray;

	private int		currentIndex;
	private float	delayTime;

	// Use this for initialization
	void Start () {

		currentIndex = 0;
		delayTime = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
		// durationArray and delayArray need at least as many entries as colorArray.
		if(colorArray != null && colorArray.Length <= 0) return;
		
		delayTime -= Time.deltaTime;
		
		if(delayTime <= 0){
			TweenColor.Begin(this.gameObject, durationArray[currentIndex], colorArray[currentIndex]);

			delayTime = delayArray[currentIndex];

			currentIndex ++;
			
			if( currentIndex >= colorArray.Length ) currentIndex = 0;
		}
		
	}
}
