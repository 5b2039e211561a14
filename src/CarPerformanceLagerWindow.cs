/*
 * Drives a window that slides in and shows three race preset slots, each pairing a car ID with a
 * girl ID, plus a setting page that expands to show the chosen slot's attribute bars, images and
 * action buttons. Server preset answers arrive through OnChangeRacePresetAns, which copies preset
 * types 1 to 3 into tabList[0..2]. UpdateTab then redraws every tab, records selectedTab and calls
 * UpdateSettingPage to fill the girl and car panels. Open and Close fade and slide the whole
 * window, while IOpenSettingPage animates the background height and locks the toggle button until
 * it ends. Edits are sent as MsgChangeRacePresetReq, and PlayerPrefs carry the last tab and the
 * pending change context across sub-scene switches.
 */
using UnityEngine;
using System.Collections;

public class CarPerformanceLagerWindow : MonoBehaviour {

	/// <summary>
	/// Values other than TabNone double as indexes into tabList, as UpdateTab and UpdateSettingPage
	/// cast them; TabNone (-1) means no tab is expanded.
	/// </summary>
	public enum EnumTab {
		TabNone = -1,
		TabA	= 0,
		TabB	= 1,
		TabC	= 2,
	}

	/// <summary>
	/// Indexes into settingObjList: 0 is the girl panel and 1 the car panel; Max bounds the loop in
	/// UpdateSettingPage.
	/// </summary>
	public enum EnumSetting {
		SettingGirl	= 0,
		SettingCar	= 1,
		Max			= 2,
	}

	/// <summary>
	/// Positions in attributeList, in the order UpdateAttributeInfo writes the four bars.
	/// </summary>
	public enum EnumAttribute {
		MaxSpd		= 0,
		Acc			= 1,
		Stability	= 2,
		Drift		= 3,
	}

	/// <summary>
	/// Kept in PlayerPrefs so the last chosen tab outlives the window; it reads as TabNone when the
	/// key was never set. IOpenSettingPage reads it to pick the tab to expand, so ClickTab writes
	/// it before opening the page.
	/// </summary>
	public EnumTab LatestSelectedTab {
		get {
			return (EnumTab)PlayerPrefs.GetInt("LatestSelectedTab", -1);
		}

		set {
			PlayerPrefs.SetInt("LatestSelectedTab", (int)value);
		}
	}

	[System.Serializable]
	public class Tab {
		public GameObject	visibleObject;

		public UISprite		bgSprite;
		public UILabel		tabNameLabel;
		public UILabel		gradeLabel;
		public UILabel		performanceLabel;


		public UIInput		editLabel;

		public int			girlID;
		public int			carID;

		public EnumTab		eTab;
	}

	/// <summary>
	/// Depth for collapsed tab backgrounds; the expanded tab gets expandTabDepth instead so it
	/// draws above the others.
	/// </summary>
	public int 		normalTabDepth;

	[SerializeField] private GameObject settingPage;
	[SerializeField] private UISprite viewSettingButtonSprite;
	[SerializeField] private UISprite mainBGSprite;

	[SerializeField] private Tab[] tabList;

	/// <summary>
	/// Set by OnClickViewSettingButton and again at the start of IOpenSettingPage; ClickTab and
	/// IOpenCloseWindow read it to choose between opening and closing.
	/// </summary>
	private bool bSettingPageOpened = false;
	/// <summary>
	/// Start and end heights of mainBGSprite for the setting page animation.
	/// </summary>
	public  int normalWindowHeight = 262;
	public  int expandWindowHeight = 450;

	public int normalTabHeight = 35;
	public int expandTabHeight = 50;
	public int expandTabDepth = 21;

	public float viewSettingOpenDuration	= 0.25f;
	public float viewSettingCloseDuration	= 0.2f;

	/// <summary>
	/// True while IOpenSettingPage runs, so view button clicks during the animation are ignored.
	/// </summary>
	private bool bLockViewSettingButton = false;

	[System.Serializable]
	public class Attribute {
		public UILabel	performanceLabel;
		public UILabel	performanceBonusLabel;
		public UISprite	performanceSprite;
	}

	[SerializeField] private Attribute[] attributeList;

	[System.Serializable]
	public class SettingObj{
		public GameObject	rootObj;
		public UITexture	objTexture;
		public UISprite		bgSprite;
		public GameObject	changeButton;
		public UISprite		gradeSprite;
		public UILabel		gradeLabel;
		public UILabel		performanceLabel;
		public UISprite		performanceIconSprite;
		public UISprite		emotionSprite;
		public UISprite		backSprite;
	}

	[SerializeField] private SettingObj[] settingObjList;

	[SerializeField] private GameObject initSettingButton;
	[SerializeField] private GameObject applySettingButton;

	[SerializeField] private UILabel applyButtonTitle;

	/// <summary>
	/// startPos lies 200 units above originPos; the window slides between the two.
	/// </summary>
	private Vector3	startPos;
	private Vector3	originPos;

	/// <summary>
	/// Tab expanded on the setting page, or null. UpdateTab sets it; Close and a repeated ClickTab
	/// clear it.
	/// </summary>
	private Tab selectedTab;

	/// <summary>
	/// The first IOpenCloseWindow run skips its animation, runs the callback and clears this flag,
	/// so only that first open or close is instant.
	/// </summary>
	private bool bSkipOne = true;

	/// <summary>
	/// Records the rest position before any tween moves the window. Because eTab comes from the
	/// array index, tabList must be ordered TabA, TabB, TabC.
	/// </summary>
	void Awake () {
		originPos	= transform.localPosition;
		startPos	= originPos + Vector3.up * 200;

		for( int i=0 ; i<tabList.Length ; ++i ){
			Tab tab		= tabList [i];
			tab.girlID	= -1;
			tab.carID	= -1;
			tab.eTab	= (EnumTab)i;
		}

		// Both handlers are removed in OnDestroy so the events hold no reference to a destroyed
		// window.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.onChangeRacePresetAns += OnChangeRacePresetAns;
	}

	void OnDestroy(){
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.onChangeRacePresetAns     -= OnChangeRacePresetAns;
	}

	/// <summary>
	/// User data changes can alter the current car and passenger that bonuses are measured against,
	/// so the bars are redrawn for the selected slot while the window is active.
	/// </summary>
	void OnUserdataChange() {
		if (selectedTab != null && gameObject.activeSelf) {
			UpdateAttributeInfo(selectedTab.carID, selectedTab.girlID, 0.3f);
		}
	}

	/// <summary>
	/// Copies the preset set held in GameData into the tabs. Preset types 1, 2 and 3 fill tabs 0, 1
	/// and 2; other types are ignored, and a tab with no matching preset keeps its previous ids.
	/// </summary>
	void OnChangeRacePresetAns() {
		RacePresetSet racePresetSet	= GameData.Instance.user.RacePresetSet;

		int iCnt						= racePresetSet.RacePresetCount;
		for( int i=0 ; i<iCnt ; ++i ){
			RacePreset racePreset	= racePresetSet.GetRacePreset(i);
			if( racePreset.PresetType == 1 ){
				tabList[0].carID	= racePreset.Carid;
				tabList[0].girlID	= racePreset.Girlid;
			} else if( racePreset.PresetType == 2 ){
				tabList[1].carID	= racePreset.Carid;
				tabList[1].girlID	= racePreset.Girlid;
			} else if( racePreset.PresetType == 3 ){
				tabList[2].carID	= racePreset.Carid;
				tabList[2].girlID	= racePreset.Girlid;
			}
		}

		// A tab name is replaced only when the set carries that name.
		if( racePresetSet.HasRacePresetNormal1Name ){
			tabList[0].tabNameLabel.text	= racePresetSet.RacePresetNormal1Name;
		}
		if( racePresetSet.HasRacePresetNormal2Name ){
			tabList[1].tabNameLabel.text	= racePresetSet.RacePresetNormal2Name;
		}
		if( racePresetSet.HasRacePresetNormal3Name ){
			tabList[2].tabNameLabel.text	= racePresetSet.RacePresetNormal3Name;
		}

		// Redraws the selected slot with the new data and sets the buttons by the same empty rule
		// UpdateSettingPage uses: empty when neither id is positive.
		if( selectedTab != null ){
			UpdateTab(selectedTab.eTab);
			UpdateAttributeInfo(selectedTab.carID, selectedTab.girlID, 0.3f);

			bool bEmpty	= false;
			if( false == IsValidGirl(selectedTab.girlID) && false == IsValidCar(selectedTab.carID) ){
				bEmpty		= true;
			}

			settingObjList[0].changeButton.SetActive( false == bEmpty );
			settingObjList[1].changeButton.SetActive( false == bEmpty );
			initSettingButton.SetActive( bEmpty );
			applySettingButton.SetActive( -1 != selectedTab.carID );

			// The game text is a format string that receives the tab's displayed name.
			applyButtonTitle.text	= string.Format(GameData.Instance.GetGameText("apply_setting_name"), selectedTab.tabNameLabel.text);
		}
	}

	/// <summary>
	/// Loads the latest preset data, resets the state flags and collapses the setting page before
	/// the window slides in. The returned coroutine lets callers such as IRestoreWindow wait for
	/// the animation.
	/// </summary>
	public Coroutine Open( EnumTab eTab = EnumTab.TabNone , System.Action callback = null){
		//prefs값 초기화는 하기전 서버에서 보낸 최산 정보를 입력하자.
		OnChangeRacePresetAns();

		isClosing				= false;
		bSettingPageOpened		= false;
		bLockViewSettingButton	= false;

		// With duration 0, IOpenSettingPage takes its branch that has no yield, so it runs to the
		// end inside this call and the page is already collapsed when the slide starts.
		CloseSettingPage(0);

		return StartCoroutine( IOpenCloseWindow( true , callback ) );
	}

	private bool isClosing = false;

	/// <summary>
	/// A second Close during a close deactivates the window at once. isClosing is reset only there
	/// and in Open, so a Close after a finished close animation but before the next Open also takes
	/// that early path.
	/// </summary>
	public Coroutine Close( System.Action callback = null ) {
		if ( isClosing ) {
			gameObject.SetActive ( false );
			isClosing = false;
			return null;
		}

		selectedTab = null;
		isClosing = true;
		// This also stops a running IOpenSettingPage, which can leave bLockViewSettingButton true;
		// Open resets it.
		StopAllCoroutines ();
		return StartCoroutine ( IOpenCloseWindow ( false, callback ) );
	}

	/// <summary>
	/// Opens or closes the window by fading the UIPanel alpha and sliding between startPos and
	/// originPos over 0.2 s. When closing with the setting page expanded, the page is first
	/// animated shut and a 0.1 s pause follows.
	/// </summary>
	private IEnumerator IOpenCloseWindow( bool bOpen , System.Action callback ){
		if( false == bSkipOne ){
			if( false == bOpen && bSettingPageOpened ){
				yield return CloseSettingPage(viewSettingCloseDuration);
				yield return new WaitForSeconds(0.1f);
			}

			float alpha0		= bOpen ? 0.0f : 1.0f;
			float alpha1		= bOpen ? 1.0f : 0.0f;

			Vector3 pos0		= bOpen ? startPos : originPos;
			Vector3 pos1		= bOpen ? originPos : startPos;

			// Start values are set before the tweens begin so each tween runs from them.
			gameObject.GetComponent<UIPanel>().alpha = alpha0;
			gameObject.transform.localPosition	= pos0;

			TweenAlpha ta		= TweenAlpha.Begin(gameObject, 0.2f, alpha1);
			ta.method			= UITweener.Method.EaseOut;

			TweenPosition tp	= TweenPosition.Begin(gameObject, 0.2f, pos1);
			tp.method			= UITweener.Method.EaseOut;

			// Waits slightly past the 0.2 s tweens so the callback runs after they have finished.
			yield return new WaitForSeconds(0.2f + 0.01f);
		}
		else{
			bSkipOne			= false;
		}

		// Runs after the animation, or immediately on the skipped first run. The window is not
		// deactivated here; callers do that in their callback.
		if( null != callback ){
			callback();
		}

	}

	/// <summary>
	/// Toggles the setting page. Clicks are dropped while an animation holds the lock.
	/// </summary>
	public void OnClickViewSettingButton(){
		if( bLockViewSettingButton )
			return;

		if( false == bSettingPageOpened ){
			OpenSettingPage( viewSettingOpenDuration );
			bSettingPageOpened = true;
		}
		else{
			CloseSettingPage( viewSettingCloseDuration );
			bSettingPageOpened = false;
		}
	}
		
	/// <summary>
	/// Both wrappers return the coroutine so callers such as IOpenCloseWindow can yield on it.
	/// </summary>
	public Coroutine OpenSettingPage( float duration ){
		return StartCoroutine(IOpenSettingPage(true, duration));
	}

	public Coroutine CloseSettingPage( float duration ){
		return StartCoroutine(IOpenSettingPage(false, duration));
	}

	/// <summary>
	/// Expands or collapses the setting page. The arrow sprite is flipped with a y scale of -1 when
	/// open. A positive duration animates height and alpha; zero applies the end state at once.
	/// </summary>
	private IEnumerator IOpenSettingPage( bool bOpen , float duration){
		viewSettingButtonSprite.transform.localScale	= new Vector3(1.0f, bOpen ? -1.0f : 1.0f , 1.0f );
		bool bEffect									= 0.0f < duration;
		bSettingPageOpened								= bOpen;
		bLockViewSettingButton							= true;

		int width						= mainBGSprite.width;
		float startH					= bOpen ? normalWindowHeight : expandWindowHeight;
		float endH						= bOpen ? expandWindowHeight : normalWindowHeight;
		EnumTab eTab					= LatestSelectedTab;

		if( bEffect ){
			if( bOpen ){
				UpdateTab(eTab);
				// Bars are zeroed before the fade-in so they grow from zero once the page is
				// visible.
				UpdateAttributeInfo(-1,-1,0);
				settingPage.GetComponent<UIWidget>().alpha				= 0;
			}else{
				settingPage.GetComponent<UIWidget>().alpha				= 1;
				TweenAlpha ta					= TweenAlpha.Begin(settingPage.gameObject, 0.15f, 0.0f);
				ta.method						= UITweener.Method.EaseOut;
			}

			float curTime					= 0;
			float endTime					= duration;

			// SmoothStep eases the height; for example, going from 262 to 450 at half the duration
			// gives 356. The loop can stop a little short of the end, so the exact final height is
			// set after it.
			while( curTime < endTime ){
				mainBGSprite.SetDimensions(width, (int)Mathf.SmoothStep(startH, endH, curTime/endTime));
				curTime						+= Time.smoothDeltaTime;
				yield return null;
			}

			mainBGSprite.SetDimensions(width, (int)endH);

			if( bOpen ){
				TweenAlpha ta					= TweenAlpha.Begin(settingPage.gameObject, 0.15f, 1.0f);
				ta.method						= UITweener.Method.EaseOut;

				// A TweenAlpha disables itself when it finishes, so this waits until the fade-in
				// is complete before the bars are animated.
				while( ta.enabled ){
					yield return null;
				}

				if( null != selectedTab ){
					UpdateAttributeInfo(selectedTab.carID, selectedTab.girlID, 0.3f);
				}
			}else{
				// TabNone returns every tab to normal height and shows all their visibleObjects;
				// selectedTab is left unchanged.
				UpdateTab(EnumTab.TabNone);
			}
		}else{
			settingPage.GetComponent<UIWidget>().alpha				= bOpen ? 1 : 0;

			if( bOpen ){
				UpdateTab(eTab);

				if( null != selectedTab ){
					UpdateAttributeInfo(selectedTab.carID, selectedTab.girlID, 0.3f);
				}
			}else{
				UpdateTab(EnumTab.TabNone);
			}

			mainBGSprite.SetDimensions(width, (int)endH);
		}

		// Reached only when the coroutine is not stopped early.
		bLockViewSettingButton					= false;
	}

	/// <summary>
	/// With both ids -1, all bars drop to zero at once. Otherwise the slot's total attributes are
	/// compared with those of the user's current car and passenger. Bars are scaled by the largest
	/// of the four values: 80, 40, 60 and 20 give fills of 1, 0.5, 0.75 and 0.25. A current max
	/// speed of 70 would show a bonus of +10.
	/// </summary>
	private void UpdateAttributeInfo(int carID,int passengerID,float duration){
		if( carID == -1 && passengerID == -1 ){
			StartCoroutine(IUpdateAttribute( attributeList[0] , 0 , 0 , 0 , 0));
			StartCoroutine(IUpdateAttribute( attributeList[1] , 0 , 0 , 0 , 0));
			StartCoroutine(IUpdateAttribute( attributeList[2] , 0 , 0 , 0 , 0));
			StartCoroutine(IUpdateAttribute( attributeList[3] , 0 , 0 , 0 , 0));
			return;
		}


		CarAttributes	attrib			= GameData.Instance.GetCarTotalAttribute( carID , passengerID , true , true , true , true , true , false);

		int maxSpd						= attrib.AttribMaxSpd;
		int acc							= attrib.AttribAcc;
		int stability					= attrib.AttribStability;
		int drift						= attrib.AttribDrift;

		int max							= Mathf.Max(maxSpd, Mathf.Max(acc, Mathf.Max(stability, Mathf.Max(drift))));

		CarAttributes mainAttrib		= GameData.Instance.GetCarTotalAttribute( GameData.Instance.user.UserInfo.Currentcar , GameData.Instance.user.UserInfo.PassengerGirl , true , true , true , true , true , false);

		int bonusMaxSpd					= attrib.AttribMaxSpd - mainAttrib.AttribMaxSpd;
		int bonusAcc					= attrib.AttribAcc - mainAttrib.AttribAcc;
		int bonusStability				= attrib.AttribStability - mainAttrib.AttribStability;
		int bonusDrift					= attrib.AttribDrift - mainAttrib.AttribDrift;

		StartCoroutine(IUpdateAttribute( attributeList[0] , attrib.AttribMaxSpd , bonusMaxSpd , (float)maxSpd / (float)max , duration));
		StartCoroutine(IUpdateAttribute( attributeList[1] , attrib.AttribAcc , bonusAcc , (float)acc / (float)max , duration));
		StartCoroutine(IUpdateAttribute( attributeList[2] , attrib.AttribStability , bonusStability , (float)stability / (float)max , duration));
		StartCoroutine(IUpdateAttribute( attributeList[3] , attrib.AttribDrift , bonusDrift , (float)drift / (float)max , duration));

	}

	/// <summary>
	/// Animates one row from zero over duration; with a duration of 0 the loop is skipped and the
	/// final values are set at once. Earlier runs are not stopped, so overlapping calls write to
	/// the same widgets, and the run that ends last sets the final values.
	/// </summary>
	private IEnumerator IUpdateAttribute( Attribute attr , int carPerformance , int diffPerformance , float amount , float duration ){
		// Zero or positive differences are shown in green, negative ones in red.
		if( 0 <= diffPerformance ){
			attr.performanceBonusLabel.color	= new Color(102.0f / 255.0f, 254.0f / 255.0f, 51.0f / 255.0f, 1.0f );
		}else{
			attr.performanceBonusLabel.color	= Color.red;
		}

		float curTime	= 0.0f;
		while( curTime < duration ){
			float ratio	= curTime / duration;

			// The format puts a plus sign on positive values and shows zero as "+0": 12 becomes
			// "+12", -5 becomes "-5".
			attr.performanceLabel.text			= Mathf.SmoothStep( 0.0f , carPerformance , ratio ).ToString("+#;-#;+0");
			attr.performanceBonusLabel.text		= Mathf.SmoothStep( 0.0f , diffPerformance , ratio ).ToString("+#;-#;+0");
			attr.performanceSprite.fillAmount	= Mathf.SmoothStep( 0.0f , amount , ratio );

			curTime	+= Time.smoothDeltaTime;
			yield return null;
		}

		attr.performanceLabel.text			= carPerformance.ToString("+#;-#;+0");
		attr.performanceBonusLabel.text		= diffPerformance.ToString("+#;-#;+0");;
		attr.performanceSprite.fillAmount	= amount;

	}

	/// <summary>
	/// Button handlers for the three tabs.
	/// </summary>
	public void OnClickTabA() {
		ClickTab(EnumTab.TabA);
	}

	public void OnClickTabB() {
		ClickTab(EnumTab.TabB);
	}
	
	public void OnClickTabC() {
		ClickTab(EnumTab.TabC);
	}

	/// <summary>
	/// With the page closed, the tab is stored and the page opens on it. With the page open,
	/// clicking the same tab collapses the page and clears the selection; clicking another tab
	/// switches to it without animating the height.
	/// </summary>
	private void ClickTab( EnumTab eTab ){
		if( EnumTab.TabNone == eTab )
			return;

		if( false == bSettingPageOpened ){
			LatestSelectedTab	= eTab;
			OpenSettingPage(viewSettingOpenDuration);
		}
		else{
			//같은 창이 열렸으면 닫아준다.
			if( eTab == LatestSelectedTab ){
				CloseSettingPage(viewSettingCloseDuration);
				selectedTab		= null;
				return;
			}

			LatestSelectedTab			= eTab;

			UpdateTab( eTab );
			if( null != selectedTab ){
				UpdateAttributeInfo(selectedTab.carID , selectedTab.girlID , 0.3f);
			}
		}

	}

	/// <summary>
	/// Ids of zero or less count as empty.
	/// </summary>
	private bool IsValidGirl(int girlID){
		return 0 < girlID;
	}

	private bool IsValidCar(int carID){
		return 0 < carID;
	}

	/// <summary>
	/// Linear search of the user's car list for the given id.
	/// </summary>
	private bool IsOwnedCar(int carID) {
		int iCnt					= GameData.Instance.user.Cars.CarInfoCount;
		for ( int i=0 ; i<iCnt ; ++i ) {
			CarInfo carInfo			= GameData.Instance.user.Cars.GetCarInfo(i);
			if (carID == carInfo.Carid) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Redraws every tab. A tab whose car is not in the user's car list gets carID -1. The first
	/// tab's background width is used for all tabs. Each tab is reset to normal height and depth,
	/// then the chosen one is expanded, raised and stored in selectedTab. TabNone does not change
	/// selectedTab.
	/// </summary>
	private void UpdateTab( CarPerformanceLagerWindow.EnumTab eTab ){
		int width				= -1;

		foreach( Tab tab in tabList ){
			if ( false == IsOwnedCar (tab.carID) ) {
				tab.carID = -1;
			}

			if( -1 == width ){
				width			= tab.bgSprite.width;
			}

			tab.bgSprite.SetDimensions(width, normalTabHeight);

			CarAttributes attr	= GameData.Instance.GetCarTotalAttribute( tab.carID, tab.girlID, true, true, true, true, true, true );
			int performance		= CommonFunction.CalculatePerformance(attr);
			// A performance of zero or less is shown as "-".
			tab.performanceLabel.text = 0 < performance ? performance.ToString() : "-";

			CarInfo carInfo		= GameData.Instance.GetCarInfo(tab.carID);
			if( null != carInfo && carInfo.HasUpgradeLevel ){
				tab.gradeLabel.text = carInfo.UpgradeLevel.ToString();
			}
			else{
				tab.gradeLabel.text = "-";
			}

			// visibleObjects show only when no tab is expanded; the expanded tab's object is
			// turned back on below.
			tab.visibleObject.SetActive( EnumTab.TabNone != eTab ? false : true );
		}

		tabList[0].bgSprite.SetDimensions(width, (EnumTab.TabA == eTab ? expandTabHeight : normalTabHeight));
		tabList[1].bgSprite.SetDimensions(width, (EnumTab.TabB == eTab ? expandTabHeight : normalTabHeight));
		tabList[2].bgSprite.SetDimensions(width, (EnumTab.TabC == eTab ? expandTabHeight : normalTabHeight));

		tabList[0].bgSprite.depth	= (EnumTab.TabA == eTab ? expandTabDepth : normalTabDepth);
		tabList[1].bgSprite.depth	= (EnumTab.TabB == eTab ? expandTabDepth : normalTabDepth);
		tabList[2].bgSprite.depth	= (EnumTab.TabC == eTab ? expandTabDepth : normalTabDepth);

		if ( EnumTab.TabNone != eTab ) {
			selectedTab					= tabList[(int)eTab];
			selectedTab.visibleObject.SetActive(true);
		}

		UpdateSettingPage(eTab);
	}

	/// <summary>
	/// Fills the girl and car panels for a tab. The slot counts as empty for TabNone or when
	/// neither id is positive; then change buttons and backgrounds are hidden and the init button
	/// is shown. With TabNone both ids stay -1, so UpdateGirlInfo and UpdateCarInfo hide the
	/// textures.
	/// </summary>
	private void UpdateSettingPage( EnumTab eTab ){
		int girlID	= -1;
		int carID	= -1;

		bool bEmpty	= false;
		if( EnumTab.TabNone == eTab ){
			bEmpty	= true;
		}else{
			girlID = tabList[(int)eTab].girlID;
			carID = tabList[(int)eTab].carID;

			if( false == IsValidGirl(girlID) && false == IsValidCar(carID) ){
				bEmpty	= true;
			}
		}

		for( int i=0 ; i<(int)EnumSetting.Max ; ++i ){
			SettingObj obj = settingObjList[i];

			obj.changeButton.SetActive( false == bEmpty );
			obj.bgSprite.enabled = false == bEmpty;

			bool bValid = false;
			if( 0 == i && true == IsValidGirl(girlID) ){
				bValid = true;
			}
			else if( 1 == i && true == IsValidGirl(carID) ){
				bValid = true;
			}

			obj.gradeSprite.enabled			= bValid;
			obj.gradeLabel.enabled			= bValid;
			obj.performanceLabel.enabled	= bValid;
			obj.performanceIconSprite.enabled	= bValid;
			obj.emotionSprite.enabled		= false;
			obj.backSprite.enabled = false;

			if( bValid ){
				obj.backSprite.enabled = true;

				if( 0 == i ){
					// The girl panel shows her bonus to the slot's car with a leading "+".
					obj.performanceLabel.text		= "+" + GetGirlPerformance(girlID, carID);
					MyGirlInfo myGirl				= GameData.Instance.GetMyGirlInfo(girlID);
					obj.gradeLabel.text				= myGirl.Rarity.ToString();
					S_GirlInfo girlInfo				= GameData.Instance.GetSGirlInfo(girlID);
					if( girlInfo.HasBiasIcon ){
						obj.performanceIconSprite.spriteName	= string.Format("biasicon_{0}", girlInfo.BiasIcon);
					}
					else{
						obj.performanceIconSprite.enabled	= false;
					}

					if( 1 == myGirl.Emotion ){
						obj.emotionSprite.enabled		= true;
					}
				}
				else if( 1 == i ){
					// Computed with no passenger (-1), so this panel shows the car's own value
					// while the tab shows the combined one.
					CarAttributes carAttributes		= GameData.Instance.GetCarTotalAttribute(carID, -1, true, true, false, false, true, false);
					int performance					= CommonFunction.CalculatePerformance(carAttributes);
					obj.performanceLabel.text		= performance.ToString();
					CarInfo carInfo					= GameData.Instance.GetCarInfo(carID);
					S_Car sCar						= GameData.Instance.GetCarType(carInfo.Cartype);
					obj.gradeLabel.text				= sCar.Grade.ToString();
				}
			}
		}

		initSettingButton.SetActive(bEmpty);
		// Apply needs a positive carID, not just a non-empty slot.
		applySettingButton.SetActive(IsValidCar(carID));

		if( null != selectedTab ) {
			applyButtonTitle.text						= string.Format(GameData.Instance.GetGameText("apply_setting_name"), selectedTab.tabNameLabel.text);
		}

		UpdateGirlInfo(girlID);
		UpdateCarInfo(carID);
	}

	/// <summary>
	/// Sum of the performance of the girl's item bonus and of her passenger bonus for the given
	/// car.
	/// </summary>
	public int GetGirlPerformance( int girlID , int carID ){
		MyGirlInfo myGirl				= GameData.Instance.GetMyGirlInfo(girlID);
		CarAttributes attrib1			= GameData.Instance.GetItemBonus(girlID);
		CarAttributes attrib2			= GameData.Instance.GetPassengerBonus(myGirl.Girlid, carID);
		int performance					= CommonFunction.CalculatePerformance(attrib1);
		performance						+= CommonFunction.CalculatePerformance(attrib2);

		return performance;
	}

	/// <summary>
	/// Loads the girl's image asynchronously and shows it cropped by uvRect. The texture and
	/// background are turned on only when the callback delivers a texture; a missing girl or
	/// invalid id hides both.
	/// </summary>
	private void UpdateGirlInfo(int girlID) {
		UITexture girlTexture	= settingObjList[(int)EnumSetting.SettingGirl].objTexture;
		UISprite bgSprite		= settingObjList[(int)EnumSetting.SettingGirl].bgSprite;

		MyGirlInfo myGirlInfo	= GameData.Instance.GetMyGirlInfo(girlID);
		if ( null != myGirlInfo && IsValidGirl(girlID) ) {
			StartCoroutine( GirlImageManager.Instance.GetGirlImage( myGirlInfo, GirlImageManager.IMAGE_TYPE.GIRLGIFT_CELL, delegate(Texture2D tex , bool isReloaded ){
				if( null != tex ){
					girlTexture.mainTexture				= tex;
					girlTexture.mainTexture.wrapMode	= TextureWrapMode.Clamp;
					girlTexture.uvRect					= new Rect(0, 0.293f, 1, 0.723f);
					girlTexture.enabled					= true;
					bgSprite.enabled					= true;
				}	
			}));
		}
		else {
			girlTexture.enabled		= false;
			bgSprite.enabled		= false;
		}
	}

	/// <summary>
	/// Renders the slot's car into a texture sized to the panel widget, asynchronously; the texture
	/// is shown when the render callback fires. Otherwise it is hidden.
	/// </summary>
	private void UpdateCarInfo( int carID ){
		UITexture carTexture	= settingObjList[(int)EnumSetting.SettingCar].objTexture;

		CarInfo m_CarInfo	= GameData.Instance.GetCarInfo( carID );
		if( null != m_CarInfo && IsValidCar(carID) ){
			int width	= settingObjList[(int)EnumSetting.SettingCar].objTexture.width;
			int height	= settingObjList[(int)EnumSetting.SettingCar].objTexture.height;

			StartCoroutine( CarImageManager.Instance.IRenderCarToTexture( m_CarInfo, delegate(Texture tex) {
				carTexture.mainTexture	= tex;
				carTexture.enabled		= true;
			} , width, height, 20.0f / 255.0f, 126.0f / 255.0f ) );
		}else{
			carTexture.enabled		= false;
		}
	}

	//초기화 버튼 선택시
	public void OnClickInitSetting(){
		// After confirmation, the slot is reset to the user's current car and passenger and sent
		// to the server; the view refreshes when the preset answer arrives.
		PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("init_setting_popup_msg"), GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bOk) {
			if (bOk && null != selectedTab) {
				selectedTab.girlID	= GameData.Instance.user.UserInfo.PassengerGirl;
				selectedTab.carID	= GameData.Instance.user.UserInfo.Currentcar;

				SendMsgRacePreset( selectedTab );
			}
		} , Vector3.zero);
	}

	//적용 버튼 클릭시
	public void OnClickApplySetting() {
		// After confirmation, three requests are sent in order: clear the passenger (-1), set the
		// current car, then set the slot's girl as passenger. A loading dialog with a 10 s timeout
		// waits for the reply.
		PopupManager.GetInstance().AddTwoButtonCommonMPopup(TwoButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("apply_setting_popup_msg"), GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), delegate(bool bOk) {
			if (bOk && null != selectedTab && IsValidCar(selectedTab.carID) ) {
				//탑승 기종을 변경한다.
				MsgSelectPassengerReq.Builder builder	= MsgSelectPassengerReq.CreateBuilder();

				builder.SetPassenger(-1);
				Session.Instance._.Send(builder.Build());

				MsgSetCurrentCarReq.Builder builder2	= MsgSetCurrentCarReq.CreateBuilder();
				CarInfo.Builder carInfo					= CarInfo.CreateBuilder();
				carInfo.SetCarid(selectedTab.carID); 
				builder2.SetCarInfo(carInfo.Build());

				Session.Instance._.Send(builder2.Build());

				MsgSelectPassengerReq.Builder builder3	= MsgSelectPassengerReq.CreateBuilder();

				builder3.SetPassenger(selectedTab.girlID);
				Session.Instance._.Send(builder3.Build());

				LoadingDialog.Instance.StartLoad (LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() {
					GameData.Instance.NetworkTimeout(false);
				}, null);
			}
		} , Vector3.zero);
	}

	//걸 변경 버튼 클릭시
	public void OnClickChangeGirl() {
		// Stores the sub-scene and car in PlayerPrefs while the passenger picker is open; the
		// chosen girl is written into the slot, sent, and the keys are reset.
		if( null != selectedTab ){
			SUB_SCENES eSubScene		= MainsceneUIManager.GetInstance().GetCurrentSubSceneType();

			PlayerPrefs.SetInt("from_setting_subscene", (int)eSubScene );
			PlayerPrefs.SetInt("change_setting_car_id", selectedTab.carID);

			PopupManager.GetInstance().AddPassengerSelectPopup(delegate(int girlID) {	
				selectedTab.girlID = girlID;
				SendMsgRacePreset( selectedTab );

				InitializePlayerPrefs();
			});
		}
	}

	//차량 변경 버튼 클릭시
	public void OnClickChangeCar() {
		// Saves the sub-scene, ids and tab index under the keys that InitializePlayerPrefs resets,
		// then leaves for car selection. Already in the garage, the window closes and deactivates
		// and the garage enters car select mode; elsewhere the scene fades to the garage.
		SUB_SCENES eSubScene		= MainsceneUIManager.GetInstance().GetCurrentSubSceneType();

		PlayerPrefs.SetInt("from_setting_subscene", (int)eSubScene );
		PlayerPrefs.SetInt("change_setting_car_id", selectedTab.carID);
		PlayerPrefs.SetInt("change_setting_girl_id", selectedTab.girlID);
		PlayerPrefs.SetInt("change_setting_tab_index", (int)selectedTab.eTab);

		if ( eSubScene == SUB_SCENES.MYGARAGE ) {
			Close( () => gameObject.SetActive( false ) );
			SSMyGarage ssMyGarage	= (SSMyGarage)MainsceneUIManager.GetInstance().GetSubScene(4);
			ssMyGarage.SetCarSelectMode ();
		}
		else {
			MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
		}
	}

	/// <summary>
	/// Maps TabA, TabB and TabC to preset types 1, 2 and 3, the reverse of OnChangeRacePresetAns;
	/// any other tab sends nothing.
	/// </summary>
	private void SendMsgRacePreset( Tab tab ){
		int iPrestTypeValue = -1;
		switch( tab.eTab ){
			case EnumTab.TabA:
				iPrestTypeValue = 1;
				break;
			case EnumTab.TabB:
				iPrestTypeValue = 2;
				break;
			case EnumTab.TabC:
				iPrestTypeValue = 3;
				break;
			default:
				return;
		}

		SendMsgRacePreset(iPrestTypeValue, tab.carID, tab.girlID);
	}

	/// <summary>
	/// Sends a preset set that holds only this one preset and shows a loading dialog that calls
	/// NetworkTimeout after 10 s.
	/// </summary>
	private void SendMsgRacePreset( int presetType , int carID , int girlID ){
		if( presetType < 1 || presetType > 3 ){
			return;
		}

		MsgChangeRacePresetReq.Builder builder	= MsgChangeRacePresetReq.CreateBuilder();
		RacePresetSet.Builder racePresetSet		= RacePresetSet.CreateBuilder();
		RacePreset.Builder racePreset			= RacePreset.CreateBuilder();

		racePreset.SetPresetType(presetType);
		racePreset.SetGirlid(girlID);
		racePreset.SetCarid(carID);

		racePresetSet.AddRacePreset(racePreset.Build());
		builder.SetRacePresetSet(racePresetSet);

		Session.Instance._.Send(builder.Build());

		LoadingDialog.Instance.StartLoad (LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate() {
			GameData.Instance.NetworkTimeout(false);
		}, null);
	}

	/// <summary>
	/// An iTab of -1 returns null and changes nothing; any other value must index tabList and gets
	/// the given ids.
	/// </summary>
	public Tab SetTab( int iTab, int iCar , int iGirl ){
		Tab tab	= null;

		if( -1 != iTab ) {
			tab		= tabList [ iTab ];
			tab.carID = iCar;
			tab.girlID = iGirl;
		}

		return tab;
	}

	/// <summary>
	/// The coroutine runs up to its first yield inside StartCoroutine, so the preset is sent and
	/// Open has started before the PlayerPrefs keys are reset.
	/// </summary>
	public void RestoreWindow( int iTab, int iCar, int iGirl, System.Action finishedCallback ) {
		Tab tab		= SetTab (iTab, iCar, iGirl);
		StartCoroutine (IRestoreWindow (tab, finishedCallback ));

		//이전저장된 정보를 초기화 시키자.
		InitializePlayerPrefs();
	}

	/// <summary>
	/// Open leaves the page collapsed, so ClickTab afterwards expands the restored tab; for TabNone
	/// it returns without effect.
	/// </summary>
	private IEnumerator IRestoreWindow( Tab tab , System.Action finishedCallback ) {
		if( null != tab ){
			SendMsgRacePreset( tab );
		}

		CarPerformanceLagerWindow.EnumTab eTab	= null != tab ? tab.eTab : EnumTab.TabNone; 
		yield return Open (eTab, null);
		ClickTab ( eTab );

		if ( null != finishedCallback )
			finishedCallback ();
	}

	/// <summary>
	/// -1 marks each change-context key as unset.
	/// </summary>
	public static void InitializePlayerPrefs(){
		PlayerPrefs.SetInt("from_setting_subscene", -1 );
		PlayerPrefs.SetInt("change_setting_car_id", -1);
		PlayerPrefs.SetInt("change_setting_girl_id", -1 );
		PlayerPrefs.SetInt("change_setting_tab_index", -1);
	}

	public void OnClickEditTabName1(){
		// Sends a preset set that carries only the first slot's new name. The label is not changed
		// here; OnChangeRacePresetAns sets it when the set in GameData has the name.
		PopupManager.GetInstance().AddInputPopup( tabList[0].tabNameLabel.text , 10 , delegate(string newName ) {
			MsgChangeRacePresetReq.Builder builder			= MsgChangeRacePresetReq.CreateBuilder();
			RacePresetSet.Builder racePresetSetBuilder		= RacePresetSet.CreateBuilder();
			racePresetSetBuilder.SetRacePresetNormal1Name(newName);

			builder.SetRacePresetSet(racePresetSetBuilder.Build());

			MsgChangeRacePresetReq racePresetSet = builder.Build();
			Session.Instance._.Send(racePresetSet);
		} );
	}

	public void OnClickEditTabName2(){
		// Same as OnClickEditTabName1, for the second slot's name.
		PopupManager.GetInstance().AddInputPopup( tabList[1].tabNameLabel.text , 10 , delegate(string newName ) {
			MsgChangeRacePresetReq.Builder builder			= MsgChangeRacePresetReq.CreateBuilder();
			RacePresetSet.Builder racePresetSetBuilder		= RacePresetSet.CreateBuilder();
			racePresetSetBuilder.SetRacePresetNormal2Name(newName);

			builder.SetRacePresetSet(racePresetSetBuilder.Build());

			MsgChangeRacePresetReq racePresetSet = builder.Build();
			Session.Instance._.Send(racePresetSet);
		} );
	}

	public void OnClickEditTabName3(){
		// Same as OnClickEditTabName1, for the third slot's name.
		PopupManager.GetInstance().AddInputPopup( tabList[2].tabNameLabel.text , 10 , delegate(string newName ) {
			MsgChangeRacePresetReq.Builder builder			= MsgChangeRacePresetReq.CreateBuilder();
			RacePresetSet.Builder racePresetSetBuilder		= RacePresetSet.CreateBuilder();
			racePresetSetBuilder.SetRacePresetNormal3Name(newName);

			builder.SetRacePresetSet(racePresetSetBuilder.Build());

			MsgChangeRacePresetReq racePresetSet = builder.Build();
			Session.Instance._.Send(racePresetSet);
		} );
	}

}
