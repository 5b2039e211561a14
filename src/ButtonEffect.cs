/*
 * Animates a button with iTween, either pulsing its local scale or sliding it sideways in an
 * endless ping-pong loop, and polls a TimeEvent every LateUpdate.
 */
using UnityEngine;

public class ButtonEffect : MonoBehaviour {
	
	float baseScale;
	float targetScale;
	
	string[] spriteName;
	TimeEvent timeEvent = null;

	void Start () {
	
	}
	
	void LateUpdate() {
		if(timeEvent != null) {
			for(int i = 0; i < timeEvent.getCount(); i++) {
				string key = timeEvent.process(Time.deltaTime, i);
				
				if(key.Equals("SpriteAnimation")) {
					
				}
			}
		}
	}
	
	void PlayEffectScale(Vector3 scale) {
		// Each leg takes 0.3 s. Ignoring time scale keeps the loop running even when
		// Time.timeScale is 0.
		iTween.ScaleTo(gameObject, iTween.Hash
    		(
    			"time", 0.3f,
    			"scale", scale,
    			"islocal", true,
    			"easetype", iTween.EaseType.linear,
    			"loopType", "pingPong",
    			"ignoretimescale", true
    		)
    	);
	}
	
	void PlayEffectSprite(string[] name) {
		
	}

	void PlayEffectMove() {
       	// The target is 20 units left of the current local position, and ping-pong swings the
       	// button back and forth between the two.
       	Vector3 pos = transform.localPosition;
		pos.x = pos.x - 20.0f;
    	iTween.MoveTo(gameObject, iTween.Hash
    		(
    			"time", 0.3f,
    			"islocal", true,
    			"position", pos,
    			"easetype", iTween.EaseType.linear,
    			"loopType", "pingPong",
    			"ignoretimescale", true
    		)
    	); 
	}
}
