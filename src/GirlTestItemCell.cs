/*
 * Shows one item's name with a selection highlight and, on click, sends its own GameObject to a
 * configurable receiver through SendMessage.
 */
using UnityEngine;

public class GirlTestItemCell : MonoBehaviour {

	[SerializeField]
	private UISprite	selectSprite		= null;		
	[SerializeField]
	private UITexture	iconTexture			= null;
	[SerializeField]
	private UILabel		nameLabel			= null;
	
	private S_GirlItemInfo	sItemInfo		= null;
	private GameObject		target			= null;
	private string 		 	functionName	= null;

	public void SetData( S_GirlItemInfo _sItemInfo, GameObject _target, string _functionName ) {
		selectSprite.enabled		= false;
		sItemInfo					= _sItemInfo;
		target						= _target;
		functionName				= _functionName;
		
		if ( sItemInfo != null ) {
			nameLabel.text 			= sItemInfo.Name;
		}
	}
	
	public S_GirlItemInfo GetSGirlItemInfo() {
		return sItemInfo;
	}
	
	public void SelectCell( bool select ) {
		selectSprite.enabled			= select;
	}
	
	public void OnClickCell() {
		// Without a target or method name the component disables itself; otherwise the message
		// carries this GameObject and needs no receiver.
		bool valid						= target != null && !string.IsNullOrEmpty( functionName );
		enabled							= valid;
		if ( valid ) {
			target.SendMessage( functionName, gameObject, SendMessageOptions.DontRequireReceiver );
		}
	}
}
