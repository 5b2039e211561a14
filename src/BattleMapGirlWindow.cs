/*
 * Drives the battle-map panel that shows the current passenger girl. SetPassenger, a coroutine,
 * builds or removes the owned UIGirl model, fills the name, familiarity and car-performance
 * labels, and then refreshes the detail window. The detail window opens and closes through the
 * button handlers, ShowWindow and the back button. Choosing a passenger is blocked while the lock
 * sprite is enabled. Otherwise it opens a selection popup that sends the choice to the server,
 * with a separate tutorial path. SetGirlPanelOffsetY only affects models built by later
 * SetPassenger calls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class BattleMapGirlWindow : MonoBehaviour 
{
	[SerializeField]
	UIPanel		girlPanel;
	[SerializeField]
	UILabel		girlNameLabel;
	[SerializeField]
	UILabel		girlFamiliarityLabel;
	[SerializeField]
	UILabel		girlAttributesBonusLabel;
	[SerializeField]
	GirlRarityBar girlRarityBar;
	[SerializeField]
	UISprite		girlFamiliarityBGSprite;
	
	[SerializeField]
	GameObject	passengerDetailButton;
	[SerializeField]
	GameObject	noPassengerObject;
	[SerializeField]
	UISprite		passengerDetailButtonSprite;
	[SerializeField]
	GameObject	passengerDetailObject;
	[SerializeField]
	HeartGauge		passengerDetailHeartGauge;
	[SerializeField]
	GameObject	passengerDetailBonusObject;
	[SerializeField]
	UILabel		passengerDetailNormalBonusLabel;
	[SerializeField]
	UILabel		passengerDetailSpecialBonusLabel;
	[SerializeField]
	GameObject	passengerDetailBonusPeevishObject;
	[SerializeField]
	UILabel		passengerDetailPeevishBonusLabel;
	[SerializeField]
	UISprite passengerLockSprite;

	/// <summary>
	/// Extra vertical shift added to the fixed 47-unit lift that SetPassenger applies to each newly
	/// built model.
	/// </summary>
	float girlPanelOffsetY = 0f;
	
	/// <summary>
	/// The model instance this window owns. It is destroyed on Exit, when a new girl is set, and
	/// when the girl ID is 0 or less.
	/// </summary>
	UIGirl		passangerGirl	= null;
	
	/// <summary>
	/// Returns true when it used the back press to close an open detail window, so the caller can
	/// skip its own handling. False leaves the press to the caller.
	/// </summary>
	public bool OnClickAndroidBackButton()
	{
		if( passengerDetailObject.activeSelf )
		{
			ShowPassengerDetailWindow( false );
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Activation changes only when the state differs, but the detail window always collapses, so a
	/// reopened panel starts with its details hidden.
	/// </summary>
	public void ShowWindow( bool isShow )
	{
		if( this.gameObject.activeSelf != isShow ) {
			this.gameObject.SetActive( isShow );
		}
		ShowPassengerDetailWindow( false );
	}

	/// <summary>
	/// Clearing the field makes a second call do nothing.
	/// </summary>
	public void Exit()
	{
		if( passangerGirl != null ) {
			Destroy( passangerGirl.gameObject );
			passangerGirl = null;
		}
	}

	void ButtonLockCheck()
	{
		// Passes open = true when the bit valued 512 is set in the user's Completion flags, with
		// no animation for this refresh.
		SetButtonLockPassenger( (GameData.Instance.user.UserInfo.Completion & 512L) != 0 , false );
	}
	
	#region BUTTON_Lock
	/// <summary>
	/// OnClickSelectPassenger reads passengerLockSprite.enabled after this helper runs to decide
	/// whether selection is blocked.
	/// </summary>
	public void SetButtonLockPassenger( bool open , bool useAnimation )
	{
		CommonFunction.SetButtonLock( GameData.Instance , passengerLockSprite , open , useAnimation );
	}
	#endregion
	
	
	/// <summary>
	/// Must run through StartCoroutine. A girlID above zero shows that girl, and zero or a negative
	/// value clears the panel. It ends by refreshing the detail window, which reads the passenger
	/// from user info rather than from girlID.
	/// </summary>
	public IEnumerator SetPassenger( int girlID )
	{
		ButtonLockCheck();
		
		if( girlID > 0 )
		{
			passengerDetailButton.SetActive( true );
			noPassengerObject.SetActive( false );
			
			// Drops the previous model and clears its rarity stars and bonus text before the new
			// one is built.
			if( passangerGirl != null ) {
				Destroy( passangerGirl.gameObject );
				passangerGirl = null;
				girlRarityBar.SetNumStar( 0 );
				girlRarityBar.SetStarColor( 0 );
				girlAttributesBonusLabel.text = string.Empty;
			}
			
			if( passangerGirl == null || passangerGirl.girlID != girlID )
			{
				// Creation runs on ResourceManager's coroutine runner, and this method waits for
				// it. If the callback receives null, no model is kept, but the labels below are
				// still filled from data.
				yield return ResourceManager.Instance.StartCoroutine( UIGirl.IMakeUIGirl( girlID , GameData.Instance.GetMyGirlInfo( girlID ) , null , girlPanel.transform , false , false , delegate( UIGirl _uiGirl )
				{
					// Destroys any model assigned while creation was in flight, so only one
					// instance stays owned.
					if( passangerGirl != null ) {
						Destroy( passangerGirl.gameObject );
						passangerGirl = null;
					}
					
					passangerGirl			= _uiGirl;
					
					if( passangerGirl != null ) {
						// The model is lifted 47 units plus the offset; an offset of 10 places it
						// 57 units above where SetTransformCenter left it. It is drawn one depth
						// above girlPanel.
						passangerGirl.SetTransformCenter( 0.9f , 0.9f , false );
						Vector3 pos = passangerGirl.transform.localPosition;
						pos.y += 47f + girlPanelOffsetY;
						passangerGirl.transform.localPosition = pos;
						passangerGirl.SetDepth( girlPanel.depth + 1 );
						passangerGirl.SetDragEnable( true );
						passangerGirl.SetScrollViewHeight( 560f );
						passangerGirl.SetFaceByGirlInfo( null );
					}
				}));
				
				if( passangerGirl != null ) {
					// Marks the panel dirty so NGUI rebuilds its draw calls with the new child.
					girlPanel.SetDirty();
				}
			}
			else
			{
				Vector3 pos = passangerGirl.transform.localPosition;
				pos.y += 47f + girlPanelOffsetY;
			}
			
			S_GirlInfo gInfo			= GameData.Instance.GetSGirlInfo( girlID );
			MyGirlInfo mInfo			= GameData.Instance.GetMyGirlInfo( girlID );
			
			// Labels are written only when both the owned and the static girl info exist.
			// Otherwise the name and familiarity labels keep their earlier text.
			if( mInfo != null && gInfo != null )
			{
				int		familiarityLevel;
				float	familiarityBarRate;
				GameData.Instance.CalculateFamiliarity( mInfo.Girlid , out familiarityLevel , out familiarityBarRate );
				girlFamiliarityBGSprite.enabled = true;
				girlNameLabel.text			= GameData.Instance.GetContentText( gInfo.Name );
				girlFamiliarityLabel.text	= familiarityLevel.ToString();
				
				int	passengerBonus = 0;
				// The current car's passenger bonus and the girl's item bonus are each converted
				// by CalculatePerformance, then added.
				passengerBonus = CommonFunction.CalculatePerformance( GameData.Instance.GetPassengerBonus( mInfo.Girlid , GameData.Instance.user.UserInfo.Currentcar ) )
					+ CommonFunction.CalculatePerformance( GameData.Instance.GetItemBonus( girlID ) );
				
				girlRarityBar.SetData( mInfo );
				Color pinkColor = new Color(1f, 0.4f, 1f, 1f);
				
				string passengerNormalBonusString = "";
				// Emotion 1 or 2 replaces the number with "+0" and the localized condition in
				// parentheses. Value 1 picks the peevish text and 2 picks the block text.
				if (mInfo.Emotion == 1 ||mInfo.Emotion == 2) {
					StringBuilder sb = new StringBuilder();
					string emotionKey = (mInfo.Emotion == 1)?"peevish_condition":"block_condition";

					sb.AppendFormat("+0 ({0})", GameData.Instance.GetGameText(emotionKey, null));
					passengerNormalBonusString = sb.ToString();
					passengerNormalBonusString = CommonFunction.MakeNGUIColorString(passengerNormalBonusString, pinkColor);
					
					girlAttributesBonusLabel.text = GameData.Instance.GetGameText( "car_performance" , null ) + " " + passengerNormalBonusString;
				}
				else {
					// The format always shows a sign: 12 gives "+12", -3 gives "-3", and 0 gives
					// "+0".
					passengerNormalBonusString = passengerBonus.ToString( "+#;-#;+0" );
					passengerNormalBonusString = CommonFunction.MakeNGUIColorString(passengerNormalBonusString, pinkColor);
					
					girlAttributesBonusLabel.text = GameData.Instance.GetGameText( "car_performance" , null ) + " " + passengerNormalBonusString;
				}
			}
		}
		else
		{
			if( passangerGirl != null ) {
				Destroy( passangerGirl.gameObject );
				passangerGirl = null;
			}
			passengerDetailButton.SetActive( false );
			noPassengerObject.SetActive( true );
			girlFamiliarityBGSprite.enabled = false;
			girlNameLabel.text = string.Empty;
			girlFamiliarityLabel.text	= string.Empty;
			girlRarityBar.SetNumStar( 0 );
			girlRarityBar.SetStarColor( 0 );
			girlAttributesBonusLabel.text = string.Empty;
		}
		
		// Runs for both branches, so the detail window follows every change, including clearing.
		SetPassengerDetailWindow();
		yield return null;
	}
	

	
	// Pessanger Detail!
	void SetPassengerDetailWindow()
	{
		// The girl comes from the stored UserInfo.PassengerGirl, not from the ID given to
		// SetPassenger.
		int girlID = GameData.Instance.user.UserInfo.PassengerGirl;
		passengerDetailHeartGauge.SetFamiliarity( girlID , false );
		
		MyGirlInfo mInfo = GameData.Instance.GetMyGirlInfo( girlID );
		S_GirlInfo gInfo = GameData.Instance.GetSGirlInfo( girlID );
		
		//  Attribute Bonus!
		passengerDetailBonusObject.SetActive( false );
		passengerDetailBonusPeevishObject.SetActive( false );
		
		if( mInfo != null && gInfo != null )
		{
			Color pinkColor = new Color(1f, 0.4f, 1f, 1f);
			// Only emotion 1 gets the peevish message here. Emotion 2 falls through to the bonus
			// branches, unlike the main label.
			if( mInfo.Emotion == 1 )
			{
				passengerDetailBonusPeevishObject.SetActive( true );
				passengerDetailPeevishBonusLabel.text =
					CommonFunction.MakeNGUIColorString(GameData.Instance.GetGameText("peevish_in_battle_map", null), pinkColor);
			}
			else if( GameData.Instance.GetPassengerBonusIsActivated() )
			{
				passengerDetailBonusObject.SetActive( true );
				
				// The bonus uses the girl's familiarity level and is shown in pink. Only AttrType
				// 1 and 2 write the normal label; other types leave its earlier text.
				string bonusValue = CommonFunction.CalculatePerformance( GameData.Instance.GetPassengerBonus( girlID , GameData.Instance.GetFamiliarityLevel( girlID ) , 1 , -1 ) ).ToString();
				bonusValue = CommonFunction.MakeNGUIColorString( bonusValue , pinkColor );
				
				if( gInfo.AttrType == 1 ) {
					passengerDetailNormalBonusLabel.text = string.Format( GameData.Instance.GetGameText( "battlemap_passenger_attr_type1" , null ) , bonusValue );
				}
				else if( gInfo.AttrType == 2 ) {
					passengerDetailNormalBonusLabel.text = string.Format( GameData.Instance.GetGameText( "battlemap_passenger_attr_type2" , null ) , bonusValue );
				}
				
				passengerDetailSpecialBonusLabel.text = "-";
				
				// A Skills value of 0 or less means no special skill and is shown as "-" in grey
				// (0x6C/255, about 0.42 per channel).
				if( gInfo.Skills <= 0 ) {
					passengerDetailSpecialBonusLabel.text = "-";
					passengerDetailSpecialBonusLabel.color = new Color( 0x6C / 255f , 0x6C / 255f , 0x6C / 255f , 1f );
				}
				else 
				{
					// The skill appears active, in white with a pink factor, only when the girl
					// has a costume-slot item and SpecialDressSlot is above zero. Otherwise the
					// same text is shown in grey with a plain factor.
					if( GameData.Instance.GetGirlHasSpecificSlotInGirlItem( girlID , new S_GirlItemInfo.Types.GIRLITEM_SLOT[]{ S_GirlItemInfo.Types.GIRLITEM_SLOT.COSTUME } )
					   && mInfo.SpecialDressSlot > 0 ) 
					{
						string skillDetail = string.Format( GameData.Instance.GetGameText( "girl_special_skill_" + gInfo.Skills.ToString() , null ) , CommonFunction.MakeNGUIColorString( gInfo.SkillFactor.ToString() , new Color( 1f , 0.4f , 1f , 1f ) ) );
						passengerDetailSpecialBonusLabel.text			= skillDetail;
						passengerDetailSpecialBonusLabel.color			= Color.white;
					}
					else
					{
						string skillDetail								= string.Format( GameData.Instance.GetGameText( "girl_special_skill_" + gInfo.Skills.ToString() , null ) , gInfo.SkillFactor.ToString() );
						passengerDetailSpecialBonusLabel.text			= skillDetail;
						passengerDetailSpecialBonusLabel.color			= new Color( 0x6C / 255f , 0x6C / 255f , 0x6C / 255f , 1f );
					}
				}
			}
			else
			{
				// When the passenger bonus is not activated, both lines show "-".
				passengerDetailBonusObject.SetActive( true );
				passengerDetailNormalBonusLabel.text = "-";
				passengerDetailSpecialBonusLabel.text = "-";
			}
		}
	}
	
	void ShowPassengerDetailWindow( bool isShow )
	{
		passengerDetailObject.SetActive( isShow );
		// The button sprite is flipped horizontally while the window is open, so it works as an
		// open/closed indicator.
		passengerDetailButtonSprite.flip = isShow ? UIBasicSprite.Flip.Horizontally : UIBasicSprite.Flip.Nothing;
	}
	
	#region  BUTTON   ====================================================================================================
	
	void OnClickPassengerDetail()	{
		// Toggles the detail window based on its current active state.
		ShowPassengerDetailWindow( !passengerDetailObject.activeSelf );
	}
	
	void OnClickPassengerDetailWindowClose() {
		ShowPassengerDetailWindow( false );
	}

	void OnClickSelectPassenger()
	{
		// An enabled lock sprite means selection is locked, so only an unlock hint is shown.
		if( passengerLockSprite.enabled ){
			PopupManager.GetInstance().AddSimpleNotice( GameData.Instance.GetContentText( "Unlock_Hint_HeroinChange" ) , 1f );
		}else{
			PopupManager.GetInstance().AddPassengerSelectPopup(delegate( int girlID )
			{
				// On selection, the request is sent and a network loading dialog starts. That
				// dialog's callback disconnects the session.
				MsgSelectPassengerReq.Builder builder = MsgSelectPassengerReq.CreateBuilder().SetPassenger(girlID);
				
				Session.Instance._.Send(builder.Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 5, delegate() {
					Session.Instance.Disconnect();
				},null);
				
			});
			// The tutorial overlay is released before either branch below sets up its own state.
			TextTutorialManager.GetInstance().ReleaseTutorial();
			//튜토리얼
			if (GameData.Instance.tutorialStep == GameData.TutorialStep.BATTLEMAP_SELECT_NOTPASSENGER_GIRL)
			{
				TextTutorialManager.GetInstance().SetActiveTouch(true);
				StartCoroutine(ToturialSelectPassenger());
			}
			else
			{
				// Outside that tutorial step, a Completion update with value 16777216 is sent as
				// soon as the popup opens, before any girl is picked. A loading dialog starts
				// whose callback reports a network timeout.
				Session.Instance._.Send(MsgUpdateCompletionReq.CreateBuilder().SetUserInfo(UserInfo.CreateBuilder()
				                                                                            .SetCompletion(16777216L)
				                                                                            .Build())
				                        .Build());
				LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, delegate() {
					GameData.Instance.NetworkTimeout(false);
				},null);
			}
		}
	}
	
	IEnumerator ToturialSelectPassenger()
	{
		// Waits half a second after the popup opens before reading its cells.
		yield return new WaitForSeconds(0.5f);
		GameData.Instance.tutorialState = 2;
		GameObject obj = null;
		
		PassengerSelectPopup passengerSelectPopup = PopupManager.GetInstance().passengerSelectPopup.GetComponent<PassengerSelectPopup>();
		List<PassengerSelectCell> cList = passengerSelectPopup.GetCellList();
		string girlName = string.Empty;
		int girlID = 0;
		// Picks the first non-null cell whose girl ID is not -1. That cell's SelectButton child
		// becomes the tutorial target.
		foreach(PassengerSelectCell c in cList)
		{
			if(c != null)
			{
				if(c.GetCellGirlID() != -1)
				{
					girlID = c.GetCellGirlID();
					girlName = c.GetGirlName();
					obj = Utility.FindChildObjectByName(c.gameObject, "SelectButton", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
					break;
				}
			}
		}
		S_GirlInfo gInfo = GameData.Instance.GetSGirlInfo(girlID);
		// The name in the tutorial text is the cell's girl name followed by the text looked up
		// with the girl's Appellation plus "A".
		string name = GameData.Instance.GetGameText( gInfo.Appellation + "A", null);
		TextTutorialManager.GetInstance().ReleaseTutorial();
		TextTutorialManager.GetInstance().SetButton(obj);
		TextTutorialManager.GetInstance().SetText(GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Title_2"), string.Format(GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Context_2"), girlName + name), string.Format(GameData.Instance.GetContentText("Tutorial_InformationFirstGirl_Action_2"), girlName + name), new Vector3(320f, 0f, 0f));
		// A scaling finger focus is placed at the button's local position, and the text panel sits
		// 320 units to the right.
		TextTutorialManager.GetInstance().SetFocus(TextTutorialManager.FocusType.Finger, TextTutorialManager.FocusActionType.Scaling, new Vector3(0f, 0f, 0f), obj.transform.localPosition);
		
		TextTutorialManager.GetInstance().PlayTutorial(1f);
	}
	#endregion

	/// <summary>
	/// Call this before SetPassenger, because the offset is read only while a model is being
	/// placed.
	/// </summary>
	public void SetGirlPanelOffsetY( float offset ) {
		girlPanelOffsetY = offset;
	}
}
