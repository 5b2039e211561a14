/*
 * Shows one emotion effect at a time. Play hides every effect group, turns on the group for the
 * given face and starts the Animation on each sprite in it. IPlay wraps Play as a coroutine that
 * finishes once the first sprite's animation stops playing.
 */
using UnityEngine;
using System.Collections;

public class GirlEffect : MonoBehaviour {
	
	[SerializeField]
	private GameObject angryObject;
	
	[SerializeField]
	private GameObject boringObject;
	
	[SerializeField]
	private GameObject happyObject;
	
	[SerializeField]
	private GameObject peevishObject;
	
	[SerializeField]
	private GameObject shyObject;
	
	[SerializeField]
	private UISprite[] angrySpriteArray;
	
	[SerializeField]
	private UISprite[] boringSpriteArray;
	
	[SerializeField]
	private UISprite[] happySpriteArray;
	
	[SerializeField]
	private UISprite[] peevishSpriteArray;
	
	[SerializeField]
	private UISprite[] shySpriteArray;
	
	/// <summary>
	/// This holds the first sprite's Animation from the last set played. IPlay polls it to know
	/// when the effect is done.
	/// </summary>
	private Animation currentPlayingAnimation;
	
	public void Play(UIGirl.Face type) {
		Reset();
		
		UISprite[] arrayToPlay = null;
		switch(type) {
		case UIGirl.Face.Angry:
			arrayToPlay = angrySpriteArray;
			angryObject.SetActive(true);
			break;
		case UIGirl.Face.Boring:
			arrayToPlay = boringSpriteArray;
			boringObject.SetActive(true);
			break;
		case UIGirl.Face.Happy:
			arrayToPlay = happySpriteArray;
			happyObject.SetActive(true);
			break;
		// Base has no effect set of its own and reuses the happy set.
		case UIGirl.Face.Base:
			arrayToPlay = happySpriteArray;
			happyObject.SetActive(true);
			break;
		case UIGirl.Face.Peevish:
			arrayToPlay = peevishSpriteArray;
			peevishObject.SetActive(true);
			break;
		case UIGirl.Face.Shy:
			arrayToPlay = shySpriteArray;
			shyObject.SetActive(true);
			break;
		}
		
		currentPlayingAnimation = arrayToPlay[0].GetComponent<Animation>();
		
		if(type == UIGirl.Face.Angry) {
			Vector3 point = new Vector3(0, 360, 0);
			// Converts a point 360 units up in the UI root's space into the angry sprite's space,
			// then stretches the sprite's height toward it, never below 194.
			point = angrySpriteArray[0].transform.InverseTransformPoint( NGUITools.GetRoot(gameObject).transform.TransformPoint(point) );
			angrySpriteArray[0].height = Mathf.Max(194, (int)(point.y - angrySpriteArray[0].transform.position.y));
		}

		foreach(UISprite spriteUnit in arrayToPlay) {
			spriteUnit.alpha = 0.0f;
			// Each sprite starts at alpha 0 before its Animation plays.
			spriteUnit.GetComponent<Animation>().Play();
		}
	}
	
	public IEnumerator IPlay(UIGirl.Face type) {
		Play(type);
		
		if(currentPlayingAnimation != null) {
			while(currentPlayingAnimation.isPlaying) {
				yield return null;
			}
		}
	}
	
	public void Reset() {
		angryObject.SetActive(false);
		boringObject.SetActive(false);
		happyObject.SetActive(false);
		peevishObject.SetActive(false);
		shyObject.SetActive(false);
	}
}
