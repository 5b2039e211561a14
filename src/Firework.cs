/*
 * Plays a firework sprite animation together with a paired reflection, on a repeating timer with
 * random jitter. Each time the countdown in Update runs out, it picks a new interval, scale,
 * rotation and position for the firework. It then derives the reflection's scale and position from
 * those values and restarts both sprite animations through RunAnimation. Awake must run before the
 * first burst so that the two UISpriteAnimation components are cached.
 */
using UnityEngine;

public class Firework : MonoBehaviour {
	
	[SerializeField]
	private float loopInterval;
	
	[SerializeField]
	private float randLoopInterval;
	
	[SerializeField]
	private float fireworkScale;
	
	[SerializeField]
	private float randFireworkScale;
	
	[SerializeField]
	private float reflectFactorX;
	
	[SerializeField]
	private float reflectFactorY;	
	
	[SerializeField]
	private float randReflectFactorX;
	
	[SerializeField]
	private float randReflectFactorY;
	
	[SerializeField]
	private float fireworkXPos;
	
	[SerializeField]
	private float randFireworkXPos;
	
	[SerializeField]
	private float fireworkYPos;
	
	[SerializeField]
	private float randFireworkYPos;
	
	[SerializeField]
	private float reflectXPos;
	
	[SerializeField]
	private float randReflectXPos;
	
	[SerializeField]
	private float reflectYPos;
	
	[SerializeField]
	private float randReflectYPos;
	
	[SerializeField]
	private float fireworkRotate;
	
	[SerializeField]
	private float randFireworkRotate;
	
	[SerializeField]
	private GameObject fireworkObject;
	
	[SerializeField]
	private UISprite fireworkSprite;
	
	[SerializeField]
	private GameObject reflectfireworkObject;
	
	[SerializeField]
	private UISprite reflectFireworkSprite;
	
	private UISpriteAnimation fireworkSpriteAnimation;
	private UISpriteAnimation reflectFireworkSpriteAnimation;
	
	/// <summary>
	/// This starts at 0, so the first Update fires a burst right away. After that it counts down by
	/// frame time.
	/// </summary>
	private float timeToNextAnimation;
	
	// Use this for initialization
	void Awake () {
		// RunAnimation calls Reset on both cached components, so each sprite needs a
		// UISpriteAnimation attached.
		fireworkSpriteAnimation = fireworkSprite.GetComponent<UISpriteAnimation>();
		reflectFireworkSpriteAnimation = reflectFireworkSprite.GetComponent<UISpriteAnimation>();
	}
	
	private void RunAnimation() {
		fireworkSpriteAnimation.Reset();
		reflectFireworkSpriteAnimation.Reset();
	}
	
	// Update is called once per frame
	void Update () {
		timeToNextAnimation -= Time.deltaTime;
		
		if(timeToNextAnimation <= 0f) {
			// Each random setting spreads evenly around its base value by half its width:
			// loopInterval 2 with randLoopInterval 1 gives 1.5 to 2.5 seconds. The floor of 0.1
			// keeps both the interval and the scale positive.
			timeToNextAnimation = Mathf.Max(0.1f, loopInterval + Random.Range(randLoopInterval * -0.5f, randLoopInterval * 0.5f));
			float nowScale = Mathf.Max(0.1f, fireworkScale + Random.Range(randFireworkScale * -0.5f, randFireworkScale * 0.5f));
			
			fireworkObject.transform.localScale = new Vector3(nowScale, nowScale, 1f);
			// The reflection reuses this burst's scale, multiplied by its own jittered factor on
			// each axis. For example, scale 2 with a Y factor of 0.5 gives a height of 1. Each
			// axis is floored at 0.1.
			reflectfireworkObject.transform.localScale = new Vector3(Mathf.Max(0.1f, nowScale * (reflectFactorX + Random.Range(randReflectFactorX * -0.5f, randReflectFactorX * 0.5f))),
																Mathf.Max(0.1f, nowScale * (reflectFactorY + Random.Range(randReflectFactorY * -0.5f, randReflectFactorY * 0.5f))), 1f);
			fireworkObject.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, fireworkRotate + Random.Range(randFireworkRotate * -0.5f, randFireworkRotate * 0.5f)));
			fireworkObject.transform.localPosition = new Vector3(fireworkXPos + Random.Range(randFireworkXPos * -0.5f, randFireworkXPos * 0.5f),
																fireworkYPos + Random.Range(randFireworkYPos * -0.5f, randFireworkYPos * 0.5f), 1f);
			// This reads the firework position set just above, so the reflection follows each new
			// burst at its offset. If these two statements were swapped, the reflection would be
			// placed against the previous burst.
			reflectfireworkObject.transform.localPosition = new Vector3(fireworkObject.transform.localPosition.x + reflectXPos + Random.Range(randReflectXPos * -0.5f, randReflectXPos * 0.5f),
																fireworkObject.transform.localPosition.y + reflectYPos + Random.Range(randReflectYPos * -0.5f, randReflectYPos * 0.5f), 1f);
			
			RunAnimation();
		}
	}
}
