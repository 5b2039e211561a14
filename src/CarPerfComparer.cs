/*
 * Animates a side-by-side comparison of two cars' four attributes and their combined performance
 * score. ShowComparer either starts the IShowGaugeEffect coroutine, which steps bars and labels
 * frame by frame over duration seconds, or calls ShowNonEffectComparer, which draws the final
 * state at once. Both paths first fill the shared myAttrArr, oppAttrArr and view fields. Each
 * nested Gauge keeps its last target, so the next SetValue can decide whether the bar must empty
 * and flip sides before growing. In every array, index 0 to 3 means max speed, acceleration,
 * stability and drift, and index 4 is the total.
 */
using UnityEngine;
using System.Collections;

public class CarPerfComparer : MonoBehaviour {
	UIController uiController = new UIController(true);
	//secne ui objects
	Gauge[] gauge = new Gauge[4];
	UISprite[] attrGauge = new UISprite[4];
	UILabel[] myAttrValue = new UILabel[5];
	UILabel[] oppAttrValue = new UILabel[5];
	UILabel[] gapAttrValue = new UILabel[5];

	int[] myAttrArr = new int[4];
	int[] oppAttrArr = new int[4];

	CarAttributes myAttr2View; // Attributes view: level up consideration is reflected
	CarAttributes oppAttr2View; // Attributes view: level up consideration is reflected

	bool bReset = false;

	float duration = 0.7f; // sec

	/// <summary>
	/// The array order set here must match myAttrArr and oppAttrArr, or a bar or label would show
	/// another attribute's numbers.
	/// </summary>
	void Awake(){
		uiController.LoadUI(gameObject, "AccGauge", "DriftGauge", "MaxSpdGauge", "StabilityGauge",
		                    "MyTotalValue", "MyMaxSpdValue", "MyAccValue", "MyStabilityValue", "MyDriftValue",
		                    "OppTotalValue", "OppMaxSpdValue", "OppAccValue", "OppStabilityValue", "OppDriftValue",
		                    "MaxSpdGapValue","AccGapValue", "StabilityGapValue", "DriftGapValue", "TotalGapValue");

        attrGauge[0] = uiController.GetUI<UISprite>("MaxSpdGauge");
        attrGauge[1] = uiController.GetUI<UISprite>("AccGauge");
        attrGauge[2] = uiController.GetUI<UISprite>("StabilityGauge");
        attrGauge[3] = uiController.GetUI<UISprite>("DriftGauge");

        for (int i = 0; i < 4; ++i) {
			gauge[i] = new Gauge(attrGauge[i]);
		}

		myAttrValue[0] = uiController.GetUI<UILabel>("MyMaxSpdValue");
		myAttrValue[1] = uiController.GetUI<UILabel>("MyAccValue");
		myAttrValue[2] = uiController.GetUI<UILabel>("MyStabilityValue");
		myAttrValue[3] = uiController.GetUI<UILabel>("MyDriftValue");
		myAttrValue[4] = uiController.GetUI<UILabel>("MyTotalValue");

		oppAttrValue[0] = uiController.GetUI<UILabel>("OppMaxSpdValue");
		oppAttrValue[1] = uiController.GetUI<UILabel>("OppAccValue");
		oppAttrValue[2] = uiController.GetUI<UILabel>("OppStabilityValue");
		oppAttrValue[3] = uiController.GetUI<UILabel>("OppDriftValue");
		oppAttrValue[4] = uiController.GetUI<UILabel>("OppTotalValue");

		gapAttrValue[0] = uiController.GetUI<UILabel>("MaxSpdGapValue");
		gapAttrValue[1] = uiController.GetUI<UILabel>("AccGapValue");
		gapAttrValue[2] = uiController.GetUI<UILabel>("StabilityGapValue");
		gapAttrValue[3] = uiController.GetUI<UILabel>("DriftGapValue");
		gapAttrValue[4] = uiController.GetUI<UILabel>("TotalGapValue");
	}

	void ShowGaugeEffect(UISprite gauge, float start, float end, float t){
		float tmp = gauge.fillAmount;
		gauge.fillAmount = Mathf.Lerp(start, end, t);
	}

	//=================public=====================
	public void ShowComparer(bool bShowEffect, CarAttributes _myAttr2View, CarAttributes _oppAttr2View, bool _bReset = false){		
		if(bShowEffect){
			ShowEffectComparer(_myAttr2View, _oppAttr2View, _bReset);
		}else{
			ShowNonEffectComparer(_myAttr2View, _oppAttr2View);
		}
	}

	void ShowEffectComparer(CarAttributes _myAttr2View, CarAttributes _oppAttr2View, bool _bReset){		
		// Cancels any running animation first, so two coroutines never write the same bars and
		// labels.
		StopAllCoroutines();
		// A missing opponent becomes an all-zero car; a null _myAttr2View leaves the display
		// unchanged.
		if(_oppAttr2View == null){
			_oppAttr2View = CarAttributes.CreateBuilder().SetAttribAcc(0).SetAttribDrift(0).SetAttribMaxSpd(0).SetAttribStability(0).Build();
		}

		if(_myAttr2View != null && _oppAttr2View != null){
			bReset = _bReset;
			myAttr2View = _myAttr2View;
			oppAttr2View = _oppAttr2View;
			
			myAttrArr[0] = myAttr2View.AttribMaxSpd;
			myAttrArr[1] = myAttr2View.AttribAcc;
			myAttrArr[2] = myAttr2View.AttribStability;
			myAttrArr[3] = myAttr2View.AttribDrift;
			
			oppAttrArr[0] = oppAttr2View.AttribMaxSpd;
			oppAttrArr[1] = oppAttr2View.AttribAcc;
			oppAttrArr[2] = oppAttr2View.AttribStability;
			oppAttrArr[3] = oppAttr2View.AttribDrift;
			
			int attr = CommonFunction.CalculatePerformance(_myAttr2View);
			int attr2 = CommonFunction.CalculatePerformance(_oppAttr2View);
			int gap = attr - attr2;

			myAttrValue[4].text = attr.ToString();
			oppAttrValue[4].text = attr2.ToString();
			// The total gap is mine minus the opponent's, while the per-attribute gaps are the
			// opponent's minus mine; a positive total gets a leading plus and one bracketed
			// prefix, and zero or negative totals get the other.
			gapAttrValue[4].text = gap>0 ? string.Format("[9BFF73]+{0}", gap) : string.Format("[E99999]{0}", gap);

			StartCoroutine(IShowGaugeEffect());
		}
	}

	void ShowNonEffectComparer(CarAttributes _myAttr2View, CarAttributes _oppAttr2View){
		if(_oppAttr2View == null){
			_oppAttr2View = CarAttributes.CreateBuilder().SetAttribAcc(0).SetAttribDrift(0).SetAttribMaxSpd(0).SetAttribStability(0).Build();
		}

		if(_myAttr2View != null && _oppAttr2View != null){
			myAttr2View = _myAttr2View;
			oppAttr2View = _oppAttr2View;
			
			myAttrArr[0] = myAttr2View.AttribMaxSpd;
			myAttrArr[1] = myAttr2View.AttribAcc;
			myAttrArr[2] = myAttr2View.AttribStability;
			myAttrArr[3] = myAttr2View.AttribDrift;
			
			oppAttrArr[0] = oppAttr2View.AttribMaxSpd;
			oppAttrArr[1] = oppAttr2View.AttribAcc;
			oppAttrArr[2] = oppAttr2View.AttribStability;
			oppAttrArr[3] = oppAttr2View.AttribDrift;
			
			int attr = CommonFunction.CalculatePerformance(_myAttr2View);
			int attr2 = CommonFunction.CalculatePerformance(_oppAttr2View);
			int gap = attr - attr2;
			
			myAttrValue[4].text = attr.ToString();
			oppAttrValue[4].text = attr2.ToString();
			gapAttrValue[4].text = gap>0 ? string.Format("[9BFF73]+{0}", gap) : string.Format("[E99999]{0}", gap);

			//==========================
			int[] gapValue = new int[4]; // temp value
			
			gapValue[0] = oppAttr2View.AttribMaxSpd - myAttr2View.AttribMaxSpd;
			gapValue[1] = oppAttr2View.AttribAcc - myAttr2View.AttribAcc;
			gapValue[2] = oppAttr2View.AttribStability - myAttr2View.AttribStability;
			gapValue[3] = oppAttr2View.AttribDrift - myAttr2View.AttribDrift;
			
			int maxVal = Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Abs(gapValue[0]), Mathf.Abs(gapValue[1])), Mathf.Abs(gapValue[2])), Mathf.Abs(gapValue[3]));
			// All four bars share one scale: the largest absolute gap, but at least 125, so a gap
			// of 10 fills 10/125 = 0.08 of its bar instead of the whole bar.
			maxVal = maxVal>125 ? maxVal : 125;
			
			for(int i = 0; i < 4; ++i){
				gauge[i].SetValue(gapValue[i], maxVal);
			}
			
			for(int i = 0; i <4; ++i){
				float gap2 = Mathf.Abs(gapValue[i]);

				// Equal time and duration give t = 1, so a one-way bar lands on its target, and a
				// two-way bar is already past its halfway point, flips and lands full in one call.
				gauge[i].ShowGauge(1f, 1f);		
				
				ShowAttrValueUpEffect(myAttrValue[i], 0, myAttrArr[i], 1f);
				ShowAttrValueUpEffect(oppAttrValue[i], 0, oppAttrArr[i], 1f);
				// Moves the gap label beyond the bar's outer end, on whichever side the bar now
				// points.
				ShowGapValue(gapAttrValue[i], GetFilledGaugePos(attrGauge[i], gauge[i].gaugeDir), gapValue[i], 1f);
			}

		}
	}


	//=================private=====================
	IEnumerator IShowGaugeEffect(){
		int[] gapValue = new int[4]; // temp value
		
		gapValue[0] = oppAttr2View.AttribMaxSpd - myAttr2View.AttribMaxSpd;
		gapValue[1] = oppAttr2View.AttribAcc - myAttr2View.AttribAcc;
		gapValue[2] = oppAttr2View.AttribStability - myAttr2View.AttribStability;
		gapValue[3] = oppAttr2View.AttribDrift - myAttr2View.AttribDrift;
		
		int maxVal = Mathf.Max(Mathf.Max(Mathf.Max(Mathf.Abs(gapValue[0]), Mathf.Abs(gapValue[1])), Mathf.Abs(gapValue[2])), Mathf.Abs(gapValue[3]));
		maxVal = maxVal>125 ? maxVal : 125;

		// SetValue must run before the loop so each Gauge captures its start fill and knows
		// whether it needs a two-way move.
		for(int i = 0; i < 4; ++i){
			gauge[i].SetValue(gapValue[i], maxVal);
		}

		float accumTime = 0f;
		
		// accumTime grows before use, so the last frame can have t above 1; Mathf.Lerp clamps t to
		// 0..1, so that frame draws the exact end values before the loop exits.
		while(accumTime <= duration){
			
			accumTime += Time.deltaTime;
			
			for(int i = 0; i <4; ++i){
				float gap = Mathf.Abs(gapValue[i]);

				
				float t = accumTime / duration;
				
				gauge[i].ShowGauge(accumTime, duration);
				
				ShowAttrValueUpEffect(myAttrValue[i], 0, myAttrArr[i], t);
				ShowAttrValueUpEffect(oppAttrValue[i], 0, oppAttrArr[i], t);
				ShowGapValue(gapAttrValue[i], GetFilledGaugePos(attrGauge[i], gauge[i].gaugeDir), gapValue[i], t);
				
			}
			
			yield return null;
		}
	}

	/// <summary>
	/// Over one second, empties each bar from its current fill and counts the own-car labels down
	/// to zero, then clears bReset.
	/// </summary>
	IEnumerator Reset2Zero(){
		float[] arr = new float[4];
		arr[0] = attrGauge[0].fillAmount;
		arr[1] = attrGauge[1].fillAmount;
		arr[2] = attrGauge[2].fillAmount;
		arr[3] = attrGauge[3].fillAmount;
		
		float accumTime = 0f;
		float duration = 1f;
		
		while(accumTime <= duration){
			
			accumTime += Time.deltaTime;
			
			for(int i = 0; i <4; ++i){
				
				float t = accumTime / duration;
				
				ShowGaugeEffect(attrGauge[i], arr[i], 0f, t);
				ShowAttrValueUpEffect(myAttrValue[i], myAttrArr[i], 0, t);
			}
			
			yield return null;
		}
		
		bReset = false;
		yield return null;
	}

	void ShowGapValue(UILabel gapLabel, float posX, int maxVal, float t){
		// The gap is shown as its absolute value, so this format gives "+n"; for example, a gap of
		// -30 at t = 1 reads "+30".
		ShowAttrValueUpEffect(gapLabel, 0, Mathf.Abs(maxVal), t, "+#;-#;+0");
		Vector3 tmpP = gapLabel.transform.localPosition;
		tmpP.x = posX;
		gapLabel.transform.localPosition = tmpP;
	}
	
	void ShowAttrValueUpEffect(UILabel attrValue, int start, int maxVal, float t, string format = ""){
		// The cast truncates toward zero: going from 0 to 87 at t = 0.5 gives 43.5, which shows as
		// 43.
		int tmpVal = (int)Mathf.Lerp(start, maxVal, t);
		
		attrValue.text = tmpVal.ToString(format);
	}

	/// <summary>
	/// The sprite width plus 40 is subtracted when the bar points left (dir 1) and added otherwise,
	/// including the initial gaugeDir of -1; with x = -148 and width 200, a left bar gives -388.
	/// </summary>
	float GetFilledGaugePos(UISprite gauge, int dir){
		float d = gauge.width + 40;
		d = dir==1 ? gauge.transform.localPosition.x-(d) : gauge.transform.localPosition.x+(d);

		return d;
	}	


	struct Gauge{
		enum Direction : int
		{
			CENTER = 0,
			LEFT = 1,
			RIGHT = 2,
		}
			
		UISprite gaugeSprite;
		float startValue;
		float toValue;
		float maxValue;
		
		/// <summary>
		/// bTwoWay marks a move that must empty the bar and then refill it on the opposite side;
		/// bRotate lets that flip happen once per move.
		/// </summary>
		bool bTwoWay;
		bool bRotate;
		
		int dir;
		public int gaugeDir;
		
		public Gauge(UISprite _gaugeSprite){
			bTwoWay = false;
			bRotate = true;
			
			startValue = 0f;
			toValue = 0f;
			maxValue = 0f;
			dir = (int)Direction.CENTER;
			gaugeDir = -1;
			
			gaugeSprite = _gaugeSprite;
		}
		
		public void ShowGauge(float accumTime, float duration){
			if(bTwoWay){
				TwoWayGauge(accumTime, duration);
			}else{
				OneWayGauge(accumTime, duration);
			}
		}
		
		//+ or - 로 한방향만 진행될때
		void OneWayGauge(float accumTime, float duration){			
			float tmpVal = Mathf.Abs(toValue);
			// Fills from the amount captured in SetValue to |toValue| / maxValue; callers in this
			// class pass a maxValue of at least 125, so this division never sees zero.
			float tmpValue = tmpVal / maxValue; // to gauge value
			
			float temp = Mathf.Lerp(startValue, tmpValue, accumTime / duration);
			
			gaugeSprite.fillAmount = temp; 
		}
		
		//+ or - 방향이 반대되는 2번의 게이지 조작이 필요할때
		void TwoWayGauge(float accumTime, float duration){
			
			float tmpVal = Mathf.Abs(toValue);
			float toGauge = tmpVal / maxValue; // to gauge value
			// Each half of the move gets half the duration: from fill 0.4 on the right to a target
			// of -30 with maxValue 125 over 0.7 s, the bar empties by 0.35 s, then turns left and
			// fills to 0.24 by 0.7 s.
			float tempDuration = duration / 2;
			
			float tmp = 0f;
			//먼저 원점으로 돌아간다
			if(accumTime <= tempDuration){
				tmp = Mathf.Lerp(startValue, 0f, accumTime / tempDuration);
			}else{
				// SetGaugeDirection clears bRotate, so the flip runs only on the first frame of
				// the second half.
				if(bRotate){
					SetGaugeDirection(dir);
				}
				
				tmp = Mathf.Lerp(0f, toGauge, (accumTime - tempDuration) / tempDuration);
			}
			
			gaugeSprite.fillAmount = tmp; 
		}
		
		public void SetValue(float _toValue, float _maxValue){
			startValue = gaugeSprite.fillAmount;
			
			int tmpDir = _toValue<0 ? (int)Direction.LEFT : (int)Direction.RIGHT;
			// A two-way move is chosen only when the previous target was non-zero and pointed the
			// other way; otherwise the bar turns at once (zero counts as RIGHT) and fills from its
			// current amount.
			if(toValue != 0f && this.dir != tmpDir){
				//==============================
				//get two way gauge info
				this.bTwoWay = true;
				
			}else{
				SetGaugeDirection(tmpDir);
				this.bTwoWay = false;
			}
			
			toValue = _toValue;
			maxValue = _maxValue;
			this.dir = tmpDir;
			bRotate = true;
		}
		
		void SetGaugeDirection(int _dir){		
			float posX1 = -148f;
			float posX2 = 148f; 
			
			if(_dir == (int)Direction.LEFT){
				this.gaugeDir = _dir;
				
				Vector3 p = gaugeSprite.transform.localPosition;
				p.x = posX1;
				gaugeSprite.transform.localPosition = p;
				
				// Rotating 180 degrees about z makes the fill extend the opposite way.
				gaugeSprite.transform.localRotation = Quaternion.AngleAxis(180f, new Vector3(0f, 0f, 1f));
			}else{
				this.gaugeDir = _dir;
				
				Vector3 p = gaugeSprite.transform.localPosition;
				p.x = posX2;
				gaugeSprite.transform.localPosition = p;
				gaugeSprite.transform.localRotation = Quaternion.AngleAxis(0f, new Vector3(0f, 0f, 1f));
				
			}
			
			bRotate = false;
		}
	}

}
