/*
 * Builds the text of one unlock-condition row and shows either the cleared or the uncleared icon.
 * SetData picks a localized template by CritType and fills it with names and numbers looked up
 * through GameData. While the condition is open, those variable parts are highlighted in
 * boldColor; once it is cleared, the whole line is tinted gray. The label's printed height then
 * gives the row height that the list uses to stack rows.
 */
using UnityEngine;

public class GirlUnlockConditionCell : MonoBehaviour {
	[SerializeField]
	private UISprite	clearSprite		= null;
	[SerializeField]
	private UISprite	notClearSprite	= null;
	[SerializeField]
	private UILabel		textLabel		= null;
	
	public static GirlUnlockConditionCell MakeGirlUnlockConditionCell( Transform parent,
	                                                                  Vector3 pos,
	                                                                  S_GirlUnlockCrit	sGirlUnlockCrit,
	                                                                  int textWidth,
	                                                                  bool isClear,
																	  int fontSize = -1 ) {
		// Loads and places a row under parent, then fills it at once so GetCellHeight is valid on
		// return.
		GameObject obj								= (GameObject)	GameObject.Instantiate( ResourceManager.Instance.Load( "Prefabs/UI/Main/GirlUnlockConditionCell" ) );
		obj.transform.parent						= parent;
		obj.transform.localScale					= Vector3.one;
		obj.transform.localPosition					= pos;
		
		GirlUnlockConditionCell cell				= obj.GetComponent<GirlUnlockConditionCell>();
		cell.SetData( sGirlUnlockCrit, textWidth, isClear, fontSize );
		
		return cell;
	}

	// データ設定
	public void SetData( S_GirlUnlockCrit sGirlUnlockCrit,
	                    int textWidth,
	                    bool isClear,
						int fontSize = -1 ) {

		this.clearSprite.enabled		= isClear;
		this.notClearSprite.enabled		= !isClear;

		string text = string.Empty;

		// boldColor highlights the names and numbers of an open condition, and clearColor greys
		// out the full line of a met one.
		Color boldColor = new Color( 1.0f, 0.8f, 1.0f, 1.0f );
		Color clearColor = new Color( 0.3137255f, 0.3137255f, 0.3137255f, 1.0f );

		this.textLabel.width = textWidth;
		// Zero or a negative value, including the default -1, keeps the prefab's font size.
		if( fontSize > 0 ) {
			this.textLabel.fontSize = fontSize;
		}

		// Types above 100 use a shared content text with no parameters. A type of exactly 100
		// falls into the switch, which has no case for it, so the text stays empty.
		if( 100 < sGirlUnlockCrit.CritType ) {
			text = GameData.Instance.GetContentText( "GenaralUnlockCrit_" + sGirlUnlockCrit.CritType );
		} else {
			// Each case needs its parameters present and its lookups non-null; otherwise the text
			// stays empty and the row shows a blank label.
			switch( sGirlUnlockCrit.CritType ) {
				case 1:
				case 2:
					if( sGirlUnlockCrit.HasParameter1 ) {
						S_GirlInfo sGirl = GameData.Instance.GetSGirlInfo( sGirlUnlockCrit.Parameter1 );
	          			if ( sGirl != null ) {
							string girlName = GameData.Instance.GetContentText( sGirl.Name );
							if( isClear == false ) {
								girlName = CommonFunction.MakeNGUIColorString( girlName, boldColor );
							}
	            			// Cases 1 and 2 share this formatting step and differ only in the
	            			// template key built from CritType.
	            			text = string.Format( GameData.Instance.GetGameText( "girl_unlock_condition_" + sGirlUnlockCrit.CritType ), girlName );
	          			}
					}
	        		break;
				case 3:
					if( sGirlUnlockCrit.HasParameter1 && sGirlUnlockCrit.HasParameter2 ) {
						S_GirlInfo sGirl = GameData.Instance.GetSGirlInfo( sGirlUnlockCrit.Parameter1 );
						S_DatingPlace datingPlace = GameData.Instance.GetDatingPlace( sGirlUnlockCrit.Parameter2 );

						if( sGirl != null && datingPlace != null ) {
							string girlName = GameData.Instance.GetContentText( sGirl.Name );
							// orderText picks one of two game texts depending on
							// CommonFunction.HasLastCharacter for the girl's name, and fills the
							// second placeholder.
							string orderText = GameData.Instance.GetGameText( CommonFunction.HasLastCharacter( GameData.Instance.GetContentText( sGirl.Name ) ) ? "internal_text_5" : "internal_text_6" );
							string placeName = GameData.Instance.GetContentText( datingPlace.Name );

							if( isClear == false ) {
								girlName = CommonFunction.MakeNGUIColorString( girlName, boldColor );
							}

							if( isClear == false ) {
								placeName = CommonFunction.MakeNGUIColorString( placeName, boldColor );
							}

							text = string.Format( GameData.Instance.GetGameText( "girl_unlock_condition_" + sGirlUnlockCrit.CritType ),
					                                      girlName,
					                                      orderText,
					                                      placeName );
						}
					}
					break;

				case 4:
					if( sGirlUnlockCrit.HasParameter1 ) {
						// The episode number is Parameter1 minus 50000, so a Parameter1 of 50003
						// shows the episode text followed by 3.
						int storyNumParameter1 = sGirlUnlockCrit.Parameter1 - 50000;

						string storyNum = ( GameData.Instance.GetGameText( "episode" ) + storyNumParameter1.ToString() );
						if( isClear == false ) {
							storyNum = CommonFunction.MakeNGUIColorString( storyNum, boldColor );
						}

						text = string.Format( GameData.Instance.GetGameText( "girl_unlock_condition_" + sGirlUnlockCrit.CritType ), storyNum );
					}
					break;

				case 5:
					if( sGirlUnlockCrit.HasParameter1 ) {
						S_GirlInfo sGirl = GameData.Instance.GetSGirlInfo( sGirlUnlockCrit.Parameter1 );
						if ( sGirl != null ) {
							string girlName = GameData.Instance.GetContentText( sGirl.Name );
							string orderText = GameData.Instance.GetGameText( CommonFunction.HasLastCharacter( GameData.Instance.GetContentText( sGirl.Name ) ) ? "internal_text_5" : "internal_text_6" );

							if( isClear == false ) {
								girlName = CommonFunction.MakeNGUIColorString( girlName, boldColor );
							}

							text = string.Format( GameData.Instance.GetGameText( "girl_unlock_condition_" + sGirlUnlockCrit.CritType ),
							                      girlName,
							                      orderText );
						}
					}
					break;
				
				case 6:
				case 7:
					text = GameData.Instance.GetGameText( "girl_unlock_condition_" + sGirlUnlockCrit.CritType );
					break;
				
				case 8:
					if( sGirlUnlockCrit.HasParameter1 && sGirlUnlockCrit.HasParameter2 ) {
						int storyNumParameter1 = sGirlUnlockCrit.Parameter1 - 50000;
						
						string storyNum = ( GameData.Instance.GetGameText( "episode" ) + storyNumParameter1.ToString() );
						if( isClear == false ) {
							storyNum = CommonFunction.MakeNGUIColorString( storyNum, boldColor );
						}

						// Joins the episode number and Parameter2 minus 10: a Parameter1 of 50002
						// with a Parameter2 of 13 gives "2-3".
						string scriptNum = storyNumParameter1.ToString() + "-" + ( sGirlUnlockCrit.Parameter2 - 10 ).ToString();
						if( isClear == false ) {
							scriptNum = CommonFunction.MakeNGUIColorString( scriptNum, boldColor );
						}
						
						text = string.Format( GameData.Instance.GetGameText( "girl_unlock_condition_" + sGirlUnlockCrit.CritType ), storyNum, scriptNum );
					}
					break;
				
				case 9:
					if( sGirlUnlockCrit.HasParameter1 && sGirlUnlockCrit.HasParameter2 ) {
						string rankText = string.Empty;
						
						// grade adds a configured offset to Parameter1. Grades 1 to 6 map to the
						// six weekly race rank texts, and any other value leaves rankText empty
						// while Parameter2 still fills the second placeholder.
						int offset = (int)GameData.Instance.GetVConstNumber( "UnlockCrit9Offset" );
						int grade = sGirlUnlockCrit.Parameter1 + offset;
						if( grade == 1 ) {
							rankText = GameData.Instance.GetGameText( "weeklyrace_rookie" );
							
						} else if( grade == 2 ) {
							rankText = GameData.Instance.GetGameText( "weeklyrace_junior" );
							
						} else if( grade == 3 ) {
							rankText = GameData.Instance.GetGameText( "weeklyrace_beginner" );
							
						} else if( grade == 4 ) {
							rankText = GameData.Instance.GetGameText( "weeklyrace_expert" );
							
						} else if( grade == 5 ) {
							rankText = GameData.Instance.GetGameText( "weeklyrace_master" );
							
						} else if( grade == 6 ) {
							rankText = GameData.Instance.GetGameText( "weeklyrace_champion" );
						}
						
						if( isClear == false ) {
							rankText = CommonFunction.MakeNGUIColorString( rankText, boldColor );
						}
						
						text = string.Format( GameData.Instance.GetGameText( "girl_unlock_condition_9" ),
						                     rankText,
						                     sGirlUnlockCrit.Parameter2.ToString() );
					}
					break;
			}
		}

		// A cleared line is wrapped once in clearColor; highlights are added only when the
		// condition is not cleared, so a cleared line has a single color.
		if( isClear ) {
			text = CommonFunction.MakeNGUIColorString( text, clearColor );
		}
		this.textLabel.text = text;

		// Only the visible icon keeps its UIAnchor active, matching the sprite toggles at the top
		// of SetData.
		this.clearSprite.GetComponent<UIAnchor>().enabled = isClear;
		this.notClearSprite.GetComponent<UIAnchor>().enabled = !isClear;
	}

	/// <summary>
	/// Reads the label's rendered height, which reflects the width and text set in SetData.
	/// </summary>
	public int GetCellHeight() {
		return (int)this.textLabel.printedSize.y;
	}
}
