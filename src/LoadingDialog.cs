/*
 * Singleton loading overlay. StartLoad first clears any current load, then shows either a fill
 * gauge driven by GameEvent loading-progress events or a network spinner whose two sprites rotate
 * opposite ways, and enables a touch-swallowing object. In network mode FixedUpdate checks an
 * optional deadline and, once passed, calls EndLoad and then the timeout callback. EndLoad hides
 * every part and stops the spinner coroutine. Awake registers the instance and event handlers;
 * OnDestroy removes them.
 */
using UnityEngine;
using System.Collections;

public class LoadingDialog : MonoBehaviour {

	public enum LOADINGTYPE {
		NONE,
		GAUGE,
		NETWORK,
		NO_EFFECT,
		COUNT,
	}

	public UISprite loadingGauge;
	public UISprite networkLoadingSprite;
	public UISprite networkLoading2Sprite;
	public UITexture girlShadowTexture;
	public GameObject battleLoadingLabel;
	public GameObject gaugeObject;
	public UILabel tipLable;
	public GameObject networkLoadingObject;
	[SerializeField] private GameObject touchObject;

	private static LoadingDialog instance;
	private LOADINGTYPE loadingType;

	private TweenAlpha labelTweenAlpha;

	/// <summary>
	/// Absolute Time.fixedTime deadline, 0 meaning none; StartLoad at fixedTime 10 with t 5 stores
	/// 15.
	/// </summary>
	private float timeout;
	private System.Action onTimeout;

	public static LoadingDialog Instance {
		get { return instance; }
	}
	
	public static string preLoadingTip = string.Empty;
	
	public void StartLoad(LOADINGTYPE type, float t = 0, System.Action _onTimeout = null, string tip = null)
	{
		EndLoad();
		if (t > 0) {
			timeout = Time.fixedTime + t;
		} else {
			timeout = 0;
		}
		onTimeout = _onTimeout;
		
		loadingType = type;
		
		gaugeObject.SetActive(false);
		networkLoadingObject.SetActive(false);
		touchObject.SetActive(true);
		preLoadingTip = tip;

		// Set
		switch(loadingType){
		case LOADINGTYPE.GAUGE:
			if(tip != null) {
				tipLable.text =  tip;
			}
			loadingGauge.fillAmount = 0;

			gaugeObject.SetActive(true);
			break;
		case LOADINGTYPE.NETWORK:
			networkLoadingObject.SetActive(true);
			StartCoroutine("RotateLoadingSprite");

			break;
		case LOADINGTYPE.NO_EFFECT: break;
		}
	}

	void FixedUpdate()
	{
		if (loadingType == LOADINGTYPE.NETWORK) {
			if (timeout > 0 && Time.fixedTime > timeout) {
				// Saved before EndLoad because EndLoad clears onTimeout; the callback runs after
				// the dialog is hidden, so it may start a new load.
				System.Action cb = onTimeout;
				EndLoad();
				if (cb != null) {
					cb();
				}
			}
		}
	}

	public void EndLoad()
	{

		tipLable.text = null;
		timeout = 0;
		onTimeout = null;
		
		loadingType = LOADINGTYPE.NONE;
		
		StopCoroutine("RotateLoadingSprite");
		
		gaugeObject.SetActive(false);
		networkLoadingObject.SetActive(false);
		touchObject.SetActive(false);
	}
	
	public void SetSwallowTouch(bool swallowTouch) {
		if(touchObject != null) {
			touchObject.SetActive(swallowTouch);
		}
	}

	void Awake()
	{
		instance = this;
		GameEvent.Instance.onLoadingProgress += this.OnLoadingProgress;
		GameEvent.Instance.onNetworkEvent += this.OnNetworkEvent;
	}
	
	void OnDestroy()
	{
		GameEvent.Instance.onLoadingProgress -= this.OnLoadingProgress;
		GameEvent.Instance.onNetworkEvent -= this.OnNetworkEvent;
		instance = null;
	}
	
	IEnumerator RotateLoadingSprite() {
		
		float angle = 0;
		float angle2 = 0;

		while(true) {

			angle += -Time.deltaTime * 270f;
			networkLoadingSprite.transform.localRotation = Quaternion.Euler(new Vector3(0,0, angle));
			
			// Subtracting a negative step makes angle2 grow, so the second sprite turns the
			// opposite way, 300 degrees per second against 270.
			angle2 -= -Time.deltaTime * 300f;
			networkLoading2Sprite.transform.localRotation = Quaternion.Euler(new Vector3(0,0, angle2));
			yield return null;
		}
	}
	
	public void OnLoadingProgress(string state, int percent)
	{
		if (loadingType == LOADINGTYPE.GAUGE) {
			// Percent 0 to 100 maps to fillAmount 0 to 1, so 45 gives 0.45; events are ignored
			// outside GAUGE mode.
			loadingGauge.fillAmount = (float)percent / 100f;
		}
	}
	
	public void OnNetworkEvent(string state)
	{
	}		
}
