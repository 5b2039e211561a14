/*
 * Animates one car's four attribute bars and labels from zero to their values over half a second,
 * then runs an optional callback. SetData stores the car, an optional set of per-attribute
 * additions and the callback. It then starts IShowGaugeEffect, which reads those fields when it
 * begins.
 */
using UnityEngine;
using System.Collections;

public class CarPerfViewer : MonoBehaviour {

	UIController uiController = new UIController(true);

	UISprite[] attrGauge = new UISprite[4];
	UILabel[] attrValue = new UILabel[4];

	CarAttributes attr2View; // Attributes view: level up consideration is reflected
	CarAttributes suitableAttr; // Attributes view: level up consideration is reflected
	System.Action afterCallback;

	/// <summary>
	/// Each member is a distinct single bit, so several can be combined into one mask without
	/// overlap.
	/// </summary>
	enum AttrType : int{
		CAR = 0x0001,
		PARTS = 0x0002,
		GIRL = 0x0004,
		MASTERY = 0x0008,
		Item = 0x0010,
		TOTAL = 0x0020,
	}

	void Awake(){		
		uiController.LoadUI(gameObject, "AccGauge", "DriftGauge", "MaxSpdGauge", "StabilityGauge",
		                    "AttrValueMaxSpd", "AttrValueAcc", "AttrValueStability", "AttrValueDrift");
                    
		attrGauge[0] = uiController.GetUI<UISprite>("MaxSpdGauge");
		attrGauge[1] = uiController.GetUI<UISprite>("AccGauge");
		attrGauge[2] = uiController.GetUI<UISprite>("StabilityGauge");
		attrGauge[3] = uiController.GetUI<UISprite>("DriftGauge");

		attrValue[0] = uiController.GetUI<UILabel>("AttrValueMaxSpd");
		attrValue[1] = uiController.GetUI<UILabel>("AttrValueAcc");
		attrValue[2] = uiController.GetUI<UILabel>("AttrValueStability");
		attrValue[3] = uiController.GetUI<UILabel>("AttrValueDrift");
	}

	void Start(){

	}

	/// <summary>
	/// Replaces the bar array only when given one; its indices must follow the same max speed,
	/// acceleration, stability and drift order.
	/// </summary>
	void SetUISprites(UISprite[] sprites){
		if(sprites != null){
			attrGauge = sprites;
		}
	}

	IEnumerator IShowGaugeEffect(){
		//UI value
		int[] values = new int[4];
		
		values[0] = attr2View.AttribMaxSpd;
		values[1] = attr2View.AttribAcc;
		values[2] = attr2View.AttribStability;
		values[3] = attr2View.AttribDrift;
		
		int maxVal = Mathf.Max(Mathf.Max(Mathf.Max(attr2View.AttribMaxSpd, attr2View.AttribAcc)
		                                           , attr2View.AttribStability), attr2View.AttribDrift);
		
		//추천 스펙 차의 max 값과 실제 값의 max값 중 더 큰 값을 반환해야한다	
		if(suitableAttr != null){
			// With suitableAttr, each attribute is added to its counterpart before the largest is
			// taken: values 40,30,20,10 plus 5,20,0,0 give sums 45,50,20,10, so the scale is 50
			// and max speed fills 40/50 = 0.8.
			maxVal = Mathf.Max(maxVal, Mathf.Max(Mathf.Max(Mathf.Max(attr2View.AttribMaxSpd+suitableAttr.AttribMaxSpd, attr2View.AttribAcc+suitableAttr.AttribAcc)
			                                               , attr2View.AttribStability+suitableAttr.AttribStability), attr2View.AttribDrift+suitableAttr.AttribDrift));
		}
		
		// A floor of 25 keeps low values from filling their bars; all four bars share this one
		// scale.
		if(maxVal < 25)
			maxVal = 25;
		
		float accumTime = 0f;
		float duration = 0.5f;
		
		while(accumTime <= duration){

			accumTime += Time.deltaTime;

			for(int i = 0; i <4; ++i){
				ShowGaugeEffect(attrGauge[i], values[i], maxVal, accumTime, duration);

				ShowAttrValueUpEffect(attrValue[i], 0, values[i], accumTime, duration);
			}

			yield return null;
		}		

		// The callback runs once, after the frame where the bars reach their final fill.
		if(afterCallback != null)
			afterCallback();
	}

	void ShowGaugeEffect(UISprite gauge, int val, int maxVal, float accumTime, float duration){
		float tmpVal = gauge.fillAmount;
		// The float casts keep a ratio such as 40/50 from becoming integer 0.
		gauge.fillAmount = Mathf.Lerp(0f, ((float)val/(float)maxVal), accumTime / duration); 
	}

	void ShowAttrValueUpEffect(UILabel attrValue, int start, int maxVal, float accumTime, float duration){
		int val = (int)Mathf.Lerp(start, maxVal, accumTime / duration);

		// Positive values show as "+n", negative as "-n" and zero as "+0".
		attrValue.text = val.ToString("+#;-#;+0");
	}
	
	//public
	public void SetData(CarAttributes _attr2View, CarAttributes _suitableAttr = null, System.Action _afterCallback = null){
		afterCallback = _afterCallback;
		attr2View = _attr2View;
		suitableAttr = _suitableAttr;
		
		StartCoroutine(IShowGaugeEffect());
	}
}
