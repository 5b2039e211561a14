/*
 * Shows a user's exhibited cars in the 3D garage (the player's own showroom or a visited user's),
 * with a heroine panel and a per-car info window. Enter reads the SSShowroomParam and caches the
 * garage and cameras. It then calls SetData, which reads the owner name and ride car and hands the
 * car list to the garage, and finally enters MAIN. SetState switches between three UI states: each
 * picks a car layout through SetCarState, which swaps the garage's car-list function and rebuilds
 * the cars, and each starts the SetGirl coroutine to fill or hide the girl window. A car tap
 * arriving through the camera callback moves MAIN to CAR_INFO, and back returns to MAIN or leaves
 * the scene. After each garage rebuild OnRideCarCheck marks the car in use, and Exit undoes the
 * garage, camera and popup changes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// 	ショールーム用サブシーン
/// </summary>
public class SSShowroom : SubScene, MyCarCameraCallback
{
	/// <summary>
	/// Selects which panels are visible: every car with the main heroine, one car with its info
	/// window, or one car with the passenger heroine.
	/// </summary>
	private enum STATE
	{
		NONE,
		MAIN,			// ショールーム
		CAR_INFO,		// ショールーム（車情報一覧）
		CAR_GIRL,		// ショールーム（同乗ヒロイン詳細）
	}
	/// <summary>
	/// Tracks the garage layout so SetCarState rebuilds the cars only when the layout actually
	/// changes.
	/// </summary>
	private enum CAR_STATE
	{
		NONE,
		SINGLE_CAR,		// 単独の車を近寄って表示
		MULTI_CAR,		// 複数の車を引いて表示
	}

	/// <summary>
	/// Hidden again on every frame by Update through OnRideCarMarkProcess.
	/// </summary>
	[SerializeField] GameObject onRideCarMark;		// 乗車中の車をマーキングするポインタ

	/// <summary>
	/// Tab bar; it is hidden in MAIN and shown in both single-car states.
	/// </summary>
	[SerializeField] GameObject buttonObject;
	/// <summary>
	/// Passenger tab; CAR_INFO shows it only when the focused car is the ride car and the visit has
	/// a passenger heroine.
	/// </summary>
	[SerializeField] GameObject passengerButton;

	[SerializeField] UISprite carInfoButtonSprite;
	[SerializeField] UISprite passengerButtonSprite;
	[SerializeField] UISprite rankSprite;

	[SerializeField] GameObject girlWindow;
	[SerializeField] UILabel girlTitleLabel;
	[SerializeField] UILabel girlNameLabel;
	[SerializeField] GirlRarityBar girlRarityBar;
	[SerializeField] UILabel girlFamiliarityLabel;
	[SerializeField] UILabel girlAttributesBonusLabel;
	[SerializeField] UISprite passengerDetailButtonSprite;

	[SerializeField] GameObject passengerDetailObject;
	[SerializeField] HeartGauge passengerDetailHeartGauge;
	[SerializeField] UILabel passengerDetailNormalBonusLabel;
	[SerializeField] UILabel passengerDetailSpecialBonusLabel;

	[SerializeField] GameObject carInfoWindow;
	[SerializeField] StarBar infoGradeStarBar;
	[SerializeField] UILabel infoNameLabel;
	[SerializeField] UILabel infoLevelLabel;
	[SerializeField] CarPerformance infoCarPerformance;
	/// <summary>
	/// Indexed from 0 up to the car type's slot count in SetCarInfoWindow, so it must hold at least
	/// that many buttons.
	/// </summary>
	[SerializeField] PartsButton[] partsButtonArray;
	[SerializeField] Align partsAlign;
	
	private VisitInfo visitInfo;
	private UnityEngine.Camera uiCamera;
	private UnityEngine.Camera carCamera;

	/// <summary>
	/// False when visiting another user. That changes the heroine titles, adds outfit bonuses,
	/// turns off drag and touch voice, and hides popups for the whole visit.
	/// </summary>
	private bool isPlayerShowroom = true;
	/// <summary>
	/// Character name of the showroom's user, read in SetData and formatted into titles.
	/// </summary>
	private string showroomOwner = string.Empty;

	private CarInGarage carInGarage;

	/// <summary>
	/// Written by SetGirl through CalculateFamiliarity and read by PlayGreetingVoice, so it
	/// reflects the heroine most recently shown.
	/// </summary>
	private int familiarityLevel;
	private float familiarityBarRate;

	/// <summary>
	/// Car the user tapped. OnClickCar sets it and switching to MULTI_CAR clears it, so CAR_INFO
	/// and the single-car filter need it to be non-null.
	/// </summary>
	private CarInfo currentCarInfo = null;
	/// <summary>
	/// Copy of the visited user's cars. Both the full layout and the single-car filter draw from
	/// this list.
	/// </summary>
	private List<CarInfo> carInfoList = new List<CarInfo>();
	/// <summary>
	/// Car objects from the garage's latest SetCars callback; null until the first rebuild
	/// finishes.
	/// </summary>
	private List<GameObject> carList = null;

	/// <summary>
	/// Heroine view currently shown. It is destroyed before a new one is made and again on Exit.
	/// </summary>
	private UIGirl uiGirl = null;
	
	/// <summary>
	/// Car id in use by the showroom's user, read in SetData; the -1 initial value matches no car
	/// until then.
	/// </summary>
	private int rideCarID = -1;
	
	/// <summary>
	/// Scene object of the ride car within carList, or null when that car is not on display.
	/// </summary>
	private GameObject onRideCar;
	
	/// <summary>
	/// Enter uses SetState to move from NONE to MAIN, so the tap handler ignores taps until setup
	/// has run.
	/// </summary>
	private STATE state = STATE.NONE;
	private CAR_STATE carState = CAR_STATE.NONE;

	// MyCarCmeraCallback
	void MyCarCameraCallback.OnClickCar( GameObject carObject )
	{
		// Taps are ignored outside MAIN so a tap on the focused car cannot reopen the info view;
		// a tap on no car opens nothing.
		if( state == STATE.MAIN )
		{
			if( carObject != null )
			{
				// The tapped object is expected to carry a UICar; its CarInfo becomes the subject
				// of the info view.
				this.currentCarInfo = carObject.GetComponent<UICar>().GetCarInfo();
				SetState( STATE.CAR_INFO );
			}
		}
	}

	// ------------------------------------------------------------------
	// 	Android BackKeyイベント処理関数
	//
	//	派生クラスからオーバーライド
	// ------------------------------------------------------------------
	public override void OnClickAndroidBackButton()
	{
		// The hardware back key follows the same path as the on-screen back button.
		OnClickBack();
	}

	//==============================================================================
	//
	//	SubSceneBase
	//
	//==============================================================================
	public override IEnumerator Enter( SubSceneParameter param = null )
	{
		// The white backdrop and the top bar's back button are set up before the cars are built.
		MainsceneUIManager.GetInstance().Set3DBackgroundType( MainsceneUIManager.BGTYPE.WHITESPACE );

		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive( true );
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton( this.gameObject, "OnClickBack" );

		// Registering here routes car taps to OnClickCar; Exit clears the registration so taps
		// stop reaching this scene after it leaves.
		MainScene3DObjects.Instance.myCarCamera.SetMyCarCameraCallback( this );
		MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable( true );
		MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_CENTER_RIGHT, 0, 60.0f );
		
		// Enter requires an SSShowroomParam. Any other parameter type leaves showroomParam null.
		var showroomParam = param as SSShowroomParam;
		this.visitInfo = showroomParam.visitInfo;
		this.isPlayerShowroom = showroomParam.playerShowRoom;

		// Set before SetState(MAIN), so the MULTI_CAR request there is a no-op and only SetCarList
		// builds the initial layout.
		this.carState = CAR_STATE.MULTI_CAR;
		
		// These must be cached before SetData because SetCarList drives carInGarage through this
		// field.
		this.carInGarage = MainScene3DObjects.Instance.carInGarage;
		this.carCamera = MainScene3DObjects.Instance.main3DCamera;
		this.uiCamera = MainsceneUIManager.GetInstance().uiCamera;
		
		SetData();
		
		SetState( STATE.MAIN );

		// Popups stay hidden while visiting; Exit brings them back with HideAllPopup(false).
		if( !this.isPlayerShowroom )
		{
			PopupManager.GetInstance().HideAllPopup( true );
		}
		yield return null;
	}
	//------------------------------------------------------------------------------
	private IEnumerator SetGirl( MyGirlInfo myGirlInfo, bool isMainGirl )
	{
		// Any open detail panel is closed on each heroine change so it never shows stale data.
		ShowGirlDetailWindow( false );
		
		// A null heroine hides the whole window; CAR_INFO passes null on purpose.
		if( myGirlInfo == null )
		{
			girlWindow.SetActive( false );
		}
		else
		{	
			girlWindow.SetActive( true );
			// Own showroom uses fixed titles; a visit formats the owner's name into the title
			// template.
			if( isPlayerShowroom )
			{
				if( isMainGirl )
				{
					girlTitleLabel.text =  GameData.Instance.GetGameText( "main_girl" );
				}
				else
				{
					girlTitleLabel.text =  GameData.Instance.GetGameText( "passenger" );
				}
			}
			else
			{
				if( isMainGirl )
				{
					girlTitleLabel.text =  string.Format( GameData.Instance.GetGameText( "heroine_of" ), showroomOwner );
				}
				else
				{
					girlTitleLabel.text =  string.Format( GameData.Instance.GetGameText( "passenger_of" ), showroomOwner );
				}
			}
			int girlID = myGirlInfo.Girlid;
			S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo( girlID );
			
			// Stores the level and bar rate in fields; the level feeds the label below and later
			// greeting choices.
			GameData.Instance.CalculateFamiliarity( girlID, myGirlInfo.Familiarity, out this.familiarityLevel, out this.familiarityBarRate ); 
			
			// Removing the previous view first keeps repeated state changes from stacking heroine
			// views.
			if( uiGirl != null )
			{
				GameObject.Destroy( uiGirl.gameObject );
				uiGirl = null;
			}
			// Runs on ResourceManager's coroutine runner and waits for it, so the view is built
			// and placed before the labels below are filled.
			yield return ResourceManager.Instance.StartCoroutine(
				UIGirl.IMakeUIGirl( girlID, myGirlInfo, null, girlWindow.transform, !this.isPlayerShowroom, false,
					new Action<UIGirl>( 
									(_uiGirl) =>
									{
										uiGirl = _uiGirl;
										// Unity's bool conversion fails for a missing or destroyed
										// view, so placement is skipped if creation failed.
										if( uiGirl )
										{
											// Scales the view by 1.3 and shifts it 450 units left
											// and 1 up, then draws it at depth 15.
											uiGirl.SetTransformCenter( 1.3f, 1.3f );
											Vector3 uiGirlPos = uiGirl.transform.localPosition;
											uiGirlPos.x += -450;
											uiGirlPos.y += 1;
											uiGirl.transform.localPosition = uiGirlPos;
											uiGirl.SetDepth( 15 );
											uiGirl.SetScrollViewHeight( 640f );
											uiGirl.SetFaceByGirlInfo( myGirlInfo );
											// Dragging and touch voices are allowed only in the
											// player's own showroom.
											uiGirl.SetDragEnable( isPlayerShowroom );
											uiGirl.SetTouchVoiceEnabled( isPlayerShowroom );
										}
									}
					)));

			girlNameLabel.text = GameData.Instance.GetContentText( girlInfo.Name );
		

			girlFamiliarityLabel.text = this.familiarityLevel.ToString();
			// The rarity bar reads the heroine data directly.
			girlRarityBar.SetData( myGirlInfo );

			CarInfo rideCarInfo = null;
			// Finds the car in use for the upgrade level; a car in use that is not shown (not
			// exhibited) counts at level 1, as in the detail window below.
			for( int i = 0; i < visitInfo.CarInfoCount; i++ )
			{
				var _carInfo = visitInfo.GetCarInfo( i );
				if( _carInfo.Carid == rideCarID )
				{
					rideCarInfo = _carInfo;
					break;
				}
			}
			
			// GetPassengerBonus takes the heroine id, her familiarity level and the ride car's
			// upgrade level, and CalculatePerformance turns the result into the shown number.
			int passengerBonus = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus( myGirlInfo.Girlid, GameData.Instance.GetFamiliarityLevel( myGirlInfo.Girlid, myGirlInfo.Familiarity ), rideCarInfo != null ? rideCarInfo.UpgradeLevel : 1 ));
			// On a visit, adds the four attributes of each outfit piece worn. For example, a dress
			// with Acc 3, Drift 2, MaxSpd 1 and Stability 0 adds 6.
			if( !isPlayerShowroom )
			{
				int totalVisitDressBonus = 0;
				if( myGirlInfo.HasVisitDress )
				{
					totalVisitDressBonus += ( myGirlInfo.VisitDress.AttribAcc + myGirlInfo.VisitDress.AttribDrift  + myGirlInfo.VisitDress.AttribMaxSpd + myGirlInfo.VisitDress.AttribStability );
				}
				if( myGirlInfo.HasVisitSpecialDress )
				{
					totalVisitDressBonus += ( myGirlInfo.VisitSpecialDress.AttribAcc + myGirlInfo.VisitSpecialDress.AttribDrift + myGirlInfo.VisitSpecialDress.AttribMaxSpd + myGirlInfo.VisitSpecialDress.AttribStability );
				}
				if( myGirlInfo.HasVisitAccessory1 )
				{
					totalVisitDressBonus += ( myGirlInfo.VisitAccessory1.AttribAcc + myGirlInfo.VisitAccessory1.AttribDrift  + myGirlInfo.VisitAccessory1.AttribMaxSpd + myGirlInfo.VisitAccessory1.AttribStability );
				}
				if( myGirlInfo.HasVisitAccessory2 )
				{
					totalVisitDressBonus += ( myGirlInfo.VisitAccessory2.AttribAcc + myGirlInfo.VisitAccessory2.AttribDrift + myGirlInfo.VisitAccessory2.AttribMaxSpd + myGirlInfo.VisitAccessory2.AttribStability );
				}
				if( myGirlInfo.HasVisitAccessory3 )
				{
					totalVisitDressBonus += ( myGirlInfo.VisitAccessory3.AttribAcc + myGirlInfo.VisitAccessory3.AttribDrift  + myGirlInfo.VisitAccessory3.AttribMaxSpd + myGirlInfo.VisitAccessory3.AttribStability );
					
				}
				if( myGirlInfo.HasVisitAccessory4 )
				{
					totalVisitDressBonus += ( myGirlInfo.VisitAccessory4.AttribAcc + myGirlInfo.VisitAccessory4.AttribDrift  + myGirlInfo.VisitAccessory4.AttribMaxSpd + myGirlInfo.VisitAccessory4.AttribStability );
				}
				passengerBonus += totalVisitDressBonus;
			}

			// Pink tint used for every bonus number in this window.
			Color onBoardColor = new Color( 1.0f, 0.4f, 1.0f, 1.0f );
			// The format always shows a sign: 12 becomes "+12", -5 becomes "-5", and 0 becomes
			// "+0".
			string passengerNormalBonusString = CommonFunction.MakeNGUIColorString( passengerBonus.ToString( "+#;-#;+0" ), onBoardColor );
			girlAttributesBonusLabel.text = GameData.Instance.GetGameText( "car_performance" ) + " " + passengerNormalBonusString;
			
#region passenger detail window
			// show detail
			passengerDetailHeartGauge.SetFamiliarity( girlID, myGirlInfo.Familiarity, false );
			// The detail panel uses upgrade level 1 and no outfit bonus, so its figure can differ
			// from the summary line above.
			if( myGirlInfo != null && girlInfo != null )
			{
				var bonusFactorString = CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus( girlID, familiarityLevel, 1 )).ToString();
				bonusFactorString = CommonFunction.MakeNGUIColorString( bonusFactorString, onBoardColor );

				// Only attribute types 1 and 2 write this label; any other type leaves the text
				// from the previous heroine.
				if( girlInfo.AttrType == 1 )
				{
    				passengerDetailNormalBonusLabel.text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type1"), bonusFactorString);
				}
				else if( girlInfo.AttrType == 2 )
				{
					passengerDetailNormalBonusLabel.text = string.Format(GameData.Instance.GetGameText("battlemap_passenger_attr_type2"), bonusFactorString);
				}
				
				passengerDetailSpecialBonusLabel.text = "-";
				// A heroine with no skill gets a grey dash.
				if( girlInfo.Skills <= 0 )
				{
					passengerDetailSpecialBonusLabel.text = "-";
					passengerDetailSpecialBonusLabel.color = new Color( 0.42352942f, 0.42352942f, 0.42352942f, 1 );
				}
				else
				{
					// The skill factor is highlighted in pink and the text turns white only when
					// she has a PERSONALITY slot item and a nonzero special dress slot. Otherwise
					// the same skill text is shown in grey with a plain factor.
					if( GameData.Instance.GetGirlHasSpecificSlotInGirlItem( girlID, new S_GirlItemInfo.Types.GIRLITEM_SLOT[] { S_GirlItemInfo.Types.GIRLITEM_SLOT.PERSONALITY } )  && myGirlInfo.SpecialDressSlot > 0 )
					{
						string descString = string.Format( GameData.Instance.GetGameText( "girl_special_skill_" + girlInfo.Skills ), CommonFunction.MakeNGUIColorString( girlInfo.SkillFactor.ToString(), onBoardColor ) );
						passengerDetailSpecialBonusLabel.text = descString;
						passengerDetailSpecialBonusLabel.color = Color.white;
					}
					else
					{
						string descString = string.Format( GameData.Instance.GetGameText( "girl_special_skill_" + girlInfo.Skills ), girlInfo.SkillFactor );
						passengerDetailSpecialBonusLabel.text = descString;
						passengerDetailSpecialBonusLabel.color = new Color( 0.42352942f, 0.42352942f, 0.42352942f, 1 );
						
					}
					
				}
			}
#endregion
		}
		
		yield return null;
	}
	
	//------------------------------------------------------------------------------
	private void SetCarInfoWindow( CarInfo carInfo )
	{
		// Fills the info window for one car: grade stars, name, level and per-slot parts. It also
		// computes the performance totals.
		var carType = GameData.Instance.GetCarType( carInfo.Cartype );

		// The constant arrives as a number and is cast to int for the level comparison.
		int maxUpgradeLevel = (int)GameData.Instance.GetVConst( "maxUpgradeLevel" );
		
		// Basic Info
		infoGradeStarBar.SetNumStar( carType.Grade );
		GameData.Instance.GetCarNameWithPostfix( carInfo, infoNameLabel );
					
		// At or above the max level a suffix is appended. For example, level 10 with max 10 gives
		// "Lv.10 (" + the max text + ")".
		string isMax = ( carInfo.UpgradeLevel < maxUpgradeLevel ) ? string.Empty : " (" + GameData.Instance.GetGameText( "max" ) + ")";
		infoLevelLabel.text = "Lv."+carInfo.UpgradeLevel.ToString() + isMax;

		// Performance, Parts
		var totalItemAttr = (CarAttributes)CarAttributes.CreateBuilder().Build();
		var totalBonus = (CarAttributes)null;
		var masteryTotalBonus = (CarAttributes)CarAttributes.CreateBuilder().Build();
		
		// Loops over the car type's slot count. Slots at or past ItemInfoCount get a null item and
		// show as empty, because items match slots by position.
		for( int slotIndex = 0; slotIndex < carType.Slot; slotIndex++ )
		{
			var itemInfo = (ItemInfo)null;
			if( slotIndex < carInfo.ItemInfoCount )
			{
				itemInfo = carInfo.GetItemInfo( slotIndex );
				totalItemAttr = CommonFunction.SumAttributes( totalItemAttr, itemInfo.Attributes );
			}
			partsButtonArray[slotIndex].SetData( carInfo, slotIndex, itemInfo, true );
		}
		// Lays out only the buttons for this car type's slot count.
		partsAlign.SetNumObject( carType.Slot );
		
		// One total is base plus items and the other is base plus mastery; both go to the
		// performance widget together with their parts.
		totalBonus = CommonFunction.SumAttributes( carInfo.Attributes, totalItemAttr );
		masteryTotalBonus = CommonFunction.SumAttributes( carInfo.Attributes, carInfo.MasteryAttr );
		infoCarPerformance.SetCarPerfData( carInfo.Attributes, totalItemAttr, null, totalBonus, null, carInfo.MasteryAttr, masteryTotalBonus, carInfo.Mastery, carInfo.MasteryCapacity, true );
	}
	//------------------------------------------------------------------------------
	public override IEnumerator OnFinishSceneTransition()
	{		
		// 通知のフィルタリング設定
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.SHOWROOM );

		yield return null;
	}
	
	//------------------------------------------------------------------------------
	private void PlayGreetingVoice( MyGirlInfo myGirlInfo ) {
		// The greeting depends on the heroine's familiarity level from the last SetGirl call.
		if (myGirlInfo != null) {
			S_Script script = null;
			// Below level 3 she uses the basic greeting. From level 3, the local hour picks the
			// greeting: 7 to 11 morning, 12 to 18 noon, 19 to 23 evening, 0 to 6 dawn.
			if (this.familiarityLevel >= 3) {
				if (this.isPlayerShowroom) {
					if (myGirlInfo.Emotion == 1 || myGirlInfo.Emotion == 2) {
						script = ScriptManager.Instance.LoadSingleTextScript(myGirlInfo.Girlid, "Greeting_Peevish");
					}
				}
				if (7 <= System.DateTime.Now.Hour && System.DateTime.Now.Hour < 12) {
					script = ScriptManager.Instance.LoadSingleTextScript(myGirlInfo.Girlid, "Greetings_Morning");
				}
				if (12 <= System.DateTime.Now.Hour && System.DateTime.Now.Hour < 19) {
					script = ScriptManager.Instance.LoadSingleTextScript(myGirlInfo.Girlid, "Greetings_Noon");
				}
				if (19 <= System.DateTime.Now.Hour && System.DateTime.Now.Hour <  24) {
					script = ScriptManager.Instance.LoadSingleTextScript(myGirlInfo.Girlid, "Greetings_Evening");
				}
				if ( 0 <= System.DateTime.Now.Hour && System.DateTime.Now.Hour <  7) {
					script = ScriptManager.Instance.LoadSingleTextScript(myGirlInfo.Girlid, "Greetings_Dawn");
				}
			}
			else {
				script = ScriptManager.Instance.LoadSingleTextScript(myGirlInfo.Girlid, "Greetings_Basic");
			}
			
			// Plays only when a view exists and the script has sound, cancelling any voice already
			// playing first.
			if (this.uiGirl != null &&
				script != null &&
				script.HasSound) {
				SoundManager.Instance.ForceCancelVoice();
				SoundManager.Instance.PlayVoice(script.Sound, this.uiGirl);
			}
		}
	}

	//------------------------------------------------------------------------------
	public override void Exit()
	{
		// 通知のフィルタリング設定
		GameData.Instance.SetAnnounceFilter( Announce.Types.EnumPlace.DEFAULT );
		
		// Removes the heroine view so it does not outlive the scene.
		if( uiGirl != null )
		{
			Destroy( uiGirl.gameObject ); 
			uiGirl = null;
		}
		// Unregisters the tap callback set in Enter.
		if( MainsceneUIManager.GetInstance() != null &&
			MainScene3DObjects.Instance.myCarCamera != null )
		{
			MainScene3DObjects.Instance.myCarCamera.SetMyCarCameraCallback( null );
		}
		// Restores the garage settings that SetCarList changed, then calls OnUserdataChange on it.
		if( carInGarage != null )
		{
			carInGarage.gameObject.SetActive( true );
			carInGarage.SetGetCarListFunction( null );
			carInGarage.multipleMode = false;
			carInGarage.OnUserdataChange();
		}
		if( !this.isPlayerShowroom )
		{
			PopupManager.GetInstance().HideAllPopup( false );
		}
		
		// Removes the marker that OnRideCarCheck attached to the ride car.
		if( onRideCar != null ) {
			Transform d = onRideCar.transform.FindChild("onboard");
			if( d != null ) {
				Destroy(d.gameObject);
			}
		}
	}
	
	//------------------------------------------------------------------------------
	private void SetData()
	{
		showroomOwner = visitInfo.UserInfo.Charname;

		// Visits replace the bar with a text title naming the owner; the back button still routes
		// to OnClickBack.
		if( !isPlayerShowroom )
		{
			MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStyle( FuelCreditGoldPanel.BUTTONTYPE.PREV, 
			                                                                 GameData.Instance.GetGameText( "topbar_prev" ), 
			                                                                 FuelCreditGoldPanel.BARTYPE.TEXT,
			                                                                 this.gameObject,
			                                                                 "OnClickBack",
			                                                                 true,
			                                                                 true,
																			 string.Format( GameData.Instance.GetGameText( "showroom_of" ), showroomOwner ) );
		}
		
		rideCarID = visitInfo.UserInfo.Currentcar;
		
		SetCarList();
		// Sprite names start at tier_0. For example, RankTier 3 gives "tier_2".
		rankSprite.spriteName = "tier_" + ( visitInfo.WorldTourRec.RankTier - 1 );
	}
	
	//------------------------------------------------------------------------------
	private void SetCarList()
	{
		// Clearing first keeps repeated calls from duplicating cars.
		this.carInfoList.Clear();
		for( int i = 0; i < visitInfo.CarInfoCount; ++i )
		{
			carInfoList.Add( visitInfo.GetCarInfo( i ) );
		}
		
		if( carInGarage != null )
		{
			carInGarage.gameObject.SetActive( true );
			
			// The garage pulls its cars through this function, which returns the live list rather
			// than a snapshot.
			Func<List<CarInfo>> getFunc = () => {
				return carInfoList;
			};
			
			carInGarage.SetGetCarListFunction( getFunc );
			carInGarage.multipleMode = true;
			
			// Runs after the garage has built the car objects. The camera preset follows the
			// count: 1 gets the single-car view, 2 the two-car view, and any other count the
			// three-car view.
			carInGarage.SetCars( () => {
				carList = carInGarage.GetCarObjectList();
				
				OnRideCarCheck();
				
				if( carList.Count == 1 ) {
					MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_SINGLE_CAR, 0, 60.0f );
				}
				else if( carList.Count == 2 ) {
					MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_TWO_CAR, 0, 60.0f );
				}
				else {
					MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_THREE_CAR, 0, 60.0f );
				}
			} );
		}
	}

	//------------------------------------------------------------------------------
	private void SetState( STATE newState )
	{
		STATE oldState = this.state;
		this.state = newState;
		// Each state sets the car layout, tab bar, info window and heroine panel; the rank sprite
		// stays off in all three.
		switch( this.state )
		{
		case STATE.MAIN:
			SetCarState( CAR_STATE.MULTI_CAR );
			
			buttonObject.SetActive( false );
			carInfoWindow.SetActive( false );
			
			// MAIN shows the main heroine, or hides the window when there is none.
			StartCoroutine( SetGirl( visitInfo.HasMainGirl ? visitInfo.MainGirl : null, true ) );
			
			rankSprite.enabled = false;
			
			break;
			
		case STATE.CAR_INFO:
			SetCarState( CAR_STATE.SINGLE_CAR );
			// Needs currentCarInfo, which OnClickCar sets before entering this state.
			SetCarInfoWindow( currentCarInfo );
			
			buttonObject.SetActive( true );
			passengerButton.SetActive( ( currentCarInfo.Carid == rideCarID && visitInfo.HasPassengerGirl ) );
			
			// Tab sprites mark which of the two single-car tabs is active.
			carInfoButtonSprite.spriteName = "tab_on";
			passengerButtonSprite.spriteName = "tab_off";
			
			carInfoWindow.SetActive( true );
			
			StartCoroutine( SetGirl( null, false ) );
			
			rankSprite.enabled = false;
			
			break;
			
		case STATE.CAR_GIRL:
			SetCarState( CAR_STATE.SINGLE_CAR );
			
			buttonObject.SetActive( true );
			
			carInfoButtonSprite.spriteName = "tab_off";
			passengerButtonSprite.spriteName = "tab_on";
			
			carInfoWindow.SetActive( false );
			
			// Reached through the passenger tab, which CAR_INFO shows only when a passenger
			// heroine exists.
			StartCoroutine( SetGirl( visitInfo.PassengerGirl, false ) );
			
			rankSprite.enabled = false;
			
			break;
		}
	}

	//------------------------------------------------------------------------------
	private void SetCarState( CAR_STATE newCarState )
	{
		// Switching between CAR_INFO and CAR_GIRL keeps SINGLE_CAR, so the focused car is not
		// rebuilt.
		if( carState != newCarState )
		{
			carState = newCarState;
			
			Func<List<CarInfo>> GetFunc = null;
			
			switch( this.carState )
			{
			case CAR_STATE.SINGLE_CAR:
				// Returns a list holding the first car whose id matches currentCarInfo, or an
				// empty list if none matches.
				GetFunc = () => {
					var carInfoList = new List<CarInfo>();
					foreach( var carInfo in this.carInfoList )
					{
						if( carInfo.Carid == currentCarInfo.Carid )
						{
							carInfoList.Add( carInfo );
							break;
						}
					}
					return carInfoList;
				};
				
				carInGarage.SetGetCarListFunction( GetFunc );
				carInGarage.SetCars( () => {
					carList = carInGarage.GetCarObjectList();
					
					OnRideCarCheck();
				} );
				// Moves the camera to the focus position while the single car is rebuilt.
				MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_FOCUS, 0.2f, 60.0f );
				
				break;
				
			case CAR_STATE.MULTI_CAR:
				// Leaving focus clears the tapped car, so CAR_INFO is only reachable again through
				// a new tap.
				currentCarInfo = null;
				
				GetFunc = () => {
					return carInfoList;
				};
				
				carInGarage.SetGetCarListFunction( GetFunc );
				// Rebuilds all cars and picks the camera preset by count, the same way SetCarList
				// does.
				carInGarage.SetCars( () => {
					carList = carInGarage.GetCarObjectList();
					OnRideCarCheck();
					
					if( carList.Count == 1 ) {
						MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_SINGLE_CAR, 0, 60.0f );
					}
					else if( carList.Count == 2 ) {
						MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_TWO_CAR, 0, 60.0f );
					}
					else {
						MainScene3DObjects.Instance.myCarCamera.SetCameraPosType( MyCarCamera.POSTYPE.POS_SHOWROOM_THREE_CAR, 0, 60.0f );
					}
				} );
				break;
			}
			
		}
	}
	
	//==============================================================================
	//
	//	Behaviour
	//
	//==============================================================================
	//------------------------------------------------------------------------------
	void Update()
	{
        OnRideCarMarkProcess();
	}
	
	//------------------------------------------------------------------------------
	private void OnRideCarCheck() {
		// Cleared first so a rebuild that lacks the ride car leaves no stale reference.
		onRideCar = null;
		
		foreach( var uiCarObject in carList ) {
			if( uiCarObject != null ) {
				var uiCar = uiCarObject.GetComponent<UICar>();
				// Matches by car id against the ride car read in SetData.
				if( uiCar.GetCarInfo().Carid == rideCarID ) {
					onRideCar = uiCarObject;
					break;
				}
			}
		}
		
		// The marker is added only if the car has none yet, so repeated rebuilds do not stack
		// markers.
		if( onRideCar != null && onRideCar.transform.FindChild("onboard") == null ) {
			GameObject go = Instantiate( ResourceManager.Instance.Load("Prefabs/Effect/onboard") ) as GameObject;
			Utility.ReassignShader( go );
			
			float size = 0.0f;
			
			// The offset comes from the half-width of the first mesh whose lower-cased name ends
			// in "body"; if none matches, the size stays 0.
			var meshes = onRideCar.GetComponentsInChildren<MeshFilter>();
			
			foreach( var mesh in meshes ) {
				string name = mesh.gameObject.name.ToLower();
				if( name.EndsWith( "body" ) ) {
					size = mesh.sharedMesh.bounds.extents.x;
					break;
				}
			}
			
			Transform parent_transform = go.transform;
			// The "onboard" name is what the lookup above and Exit search for.
			parent_transform.name = "onboard";
			parent_transform.parent = onRideCar.transform;
			// The marker sits to the car's left. For example, a half-width of 2.0 puts it at x =
			// -(1.0 + 0.7) = -1.7.
			parent_transform.localPosition = new Vector3( -( size * 0.5f + 0.7f ), 0, 0 );
			parent_transform.localRotation = Quaternion.Euler( 0, 0, 0 );
		}
	}
	
	//------------------------------------------------------------------------------
	private void OnRideCarMarkProcess()
	{
	    if( onRideCarMark != null )
	    {
	        // 未使用表示なので消しておく
	        onRideCarMark.gameObject.SetActive( false );
	    }
	}

	//------------------------------------------------------------------------------
	private void ShowGirlDetailWindow( bool isShow )
	{
		passengerDetailObject.SetActive( isShow );
		
		// The button arrow flips to 1 when the panel is shown and back to 0 when it is hidden.
		int directionIndex = ( isShow ) ? 1 : 0;
		passengerDetailButtonSprite.flip = ( UIBasicSprite.Flip )directionIndex;
	}
	
	//==============================================================================
	//
	//	Callback
	//
	//==============================================================================
	//------------------------------------------------------------------------------
	private void OnClickBack()
	{
		UXAudio.OnBack();
		// Back leaves the scene only from MAIN; from either single-car view it returns to MAIN.
		if( state == STATE.MAIN )
		{
			MainsceneUIManager.GetInstance().BackToPrevScene( SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK );
		}
		else
		{
			SetState( STATE.MAIN );
		}
	}

	//------------------------------------------------------------------------------
	private void OnClickCarInfo()
	{
		SetState( STATE.CAR_INFO );
	}
	
	//------------------------------------------------------------------------------
	private void OnClickPassenger()
	{
		SetState( STATE.CAR_GIRL );
	}
	
	//------------------------------------------------------------------------------
	private void OnClickPassengerDetail()
	{
		// Toggles the panel based on whether it is currently active.
		ShowGirlDetailWindow( !passengerDetailObject.activeSelf );
	}
	
	//------------------------------------------------------------------------------
	private void OnClickPassengerDetailWindowClose()
	{
		ShowGirlDetailWindow( false );
	}
}
