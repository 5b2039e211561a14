/*
 * Acts as an NGUI drop container for one inventory cell whose look and behaviour depend on its
 * TYPE. SetSlotType clears every indicator before enabling the ones for the chosen type, so
 * calling it again switches types cleanly. SetItem parents an InvenItem into the slot and locks or
 * unlocks its dragging. Click messages are passed on to an InvenSlotCallback.
 */
using UnityEngine;

public class InvenSlot : UIDragDropContainer
{
	public enum TYPE {
		NONE,
		NORMAL,
		ADD_SLOT,
		LOCK_SLOT,
		CAR_SLOT,
		CLOSED_SLOT,
		PARTS_INVEN_SLOT,
		OVER_SLOT,
		COUNT,
	}
	
	[SerializeField]
	private UISprite	backgroundSprite			= null;
	[SerializeField]
	private UISprite	lockSprite					= null;
	[SerializeField]
	private UISprite	selectSprite				= null;
	[SerializeField]
	private GameObject	addSlotObject				= null;
	[SerializeField]
	private UISprite	settableSprite				= null;
	[SerializeField]
	private UISprite	unsettableSprite			= null;
	[SerializeField]
	private GameObject	partsSelectSmallObject		= null;
	[SerializeField]
	private GameObject  partsSelectLargeObject		= null;
	[SerializeField]
	private GameObject  partsSelectLargeEquipButton	= null;
	[SerializeField]
	private UILabel		partsSelectLargeCannotEquipLabel	= null;
	[SerializeField]
	private UISprite	closedSprite				= null;

	private InvenSlotCallback	slotDelegate		= null;
	private InvenItem			currentItem			= null;
	private TYPE				type;
	
	public InvenItem GetCurrentItem() {
		return currentItem;	
	}
	
	public void SetSize ( int width, int height ) {
		GetComponent<BoxCollider>().size	= new Vector3( width, height, 1.0f );
		backgroundSprite.width				= width;
		backgroundSprite.height				= height;
		// The selection frame is 56 units larger than the slot, so a 100 by 100 slot gets a 156 by
		// 156 frame.
		selectSprite.width					= width + 56;
		selectSprite.height					= height + 56;
	}
	
	public void SetPartsEquipEnable( bool isEquipEnabled ) {
		partsSelectLargeEquipButton.SetActive( isEquipEnabled );
		partsSelectLargeCannotEquipLabel.enabled = !isEquipEnabled;
	}
	
	public void SetSlotType( TYPE _type ) {
		type 								= _type;
		
		backgroundSprite.enabled			= false;
		lockSprite.enabled					= false;
		addSlotObject.SetActive( false );
		// Button components start disabled; only ADD_SLOT and LOCK_SLOT turn them back on, so only
		// those slots react as buttons.
		GetComponent<UIButtonMessage>().enabled = false;
		GetComponent<UIButtonScale>().enabled = false;
		
		// The background shows only for NORMAL, CAR_SLOT, PARTS_INVEN_SLOT and OVER_SLOT; NONE,
		// CLOSED_SLOT and COUNT enable nothing here.
		switch ( type ) {
		case TYPE.NORMAL:
			backgroundSprite.enabled	= true;
			break;
		case TYPE.ADD_SLOT:
			addSlotObject.SetActive( true );
			GetComponent<UIButtonMessage>().enabled = true;
			GetComponent<UIButtonScale>().enabled = true;
			break;
		case TYPE.LOCK_SLOT:
			lockSprite.enabled			= true;
			GetComponent<UIButtonMessage>().enabled = true;
			GetComponent<UIButtonScale>().enabled = true;
			break;
		case TYPE.CAR_SLOT:
			backgroundSprite.enabled	= true;
			break;
			
		case TYPE.PARTS_INVEN_SLOT:
			backgroundSprite.enabled	= true;
			break;
		case TYPE.OVER_SLOT:
			backgroundSprite.enabled	= true;
			break;
		}
		// Runs for every type, so the closed sprite is cleared when the slot leaves CLOSED_SLOT;
		// SetClosed skips a slot without a closed sprite.
		SetClosed(type == TYPE.CLOSED_SLOT);
		partsSelectLargeObject.SetActive(	false );
		partsSelectSmallObject.SetActive(	false );
		selectSprite.enabled 				= false;
	}

	public void SetData( InvenSlotCallback _slotDelegate, TYPE _type ) {	
		slotDelegate						= _slotDelegate;
		SetSlotType( _type );
	}
	
	public TYPE GetType() {
		return type;
	}
	
	/// <summary>
	/// Records the item even when it is null, but only a non-null item is reparented, reset to the
	/// slot's origin and refreshed through NGUI.
	/// </summary>
	public void SetItem( InvenItem item )
	{
		currentItem							= item;

		if ( item != null ) {
			item.transform.parent			= transform;
			item.transform.localPosition	= Vector3.zero;
			item.transform.localScale		= Vector3.one;
			NGUITools.MarkParentAsChanged( item.gameObject );
			
			// Items in an OVER_SLOT cannot be dragged and are drawn in gray scale; other slot
			// types restore dragging and the normal shader.
			if ( type == TYPE.OVER_SLOT ) {
				item.GetComponent<UIDragDropItem>().enabled	= false;
				item.ChangeUIShader( UIShaderChange.SHADER_TYPE.GRAY_SCALE );
			} else {
				item.GetComponent<UIDragDropItem>().enabled	= true;
				item.ChangeUIShader( UIShaderChange.SHADER_TYPE.NORMAL );
			}
		}
	}
	
	/// <summary>
	/// Parts-inventory and car slots use a large or small selection panel. In multi-select mode
	/// they hide the panel and use the plain frame instead, as all other slot types always do.
	/// </summary>
	public void SetSelect( bool isSelected, bool bMultiSelect = false ) {
		if ( type == TYPE.PARTS_INVEN_SLOT ) {
			if ( bMultiSelect ) {
				partsSelectLargeObject.SetActive(false);
				selectSprite.enabled	= isSelected;
			} else {
				partsSelectLargeObject.SetActive(isSelected);
			}
		} else if ( type == TYPE.CAR_SLOT ) {
			if ( bMultiSelect ) {
				partsSelectSmallObject.SetActive(false);
				selectSprite.enabled	= isSelected;
			} else {
				partsSelectSmallObject.SetActive(isSelected);
			}
		}
		else																{
			
			selectSprite.enabled		= isSelected;
		}
	}
	
	/// <summary>
	/// For the two parts slot types, this reads the panel rather than the frame.
	/// </summary>
	public bool GetSelected() {
		if ( type == TYPE.PARTS_INVEN_SLOT ) {
			return partsSelectLargeObject.activeSelf;
		} else if ( type == TYPE.CAR_SLOT ) {
			return partsSelectSmallObject.activeSelf;
		}
		return selectSprite.enabled;
	}
	
	public void SetSettable( bool isSettable ) {
		settableSprite.enabled				= isSettable;
	}
	
	public bool GetSettable() {
		return settableSprite.enabled;
	}
	
	public void SetUnsettable( bool isUnsettable ) {
		unsettableSprite.enabled			= isUnsettable;	
	}
	
	public void SetClosed( bool isClosed ) {
		if ( closedSprite != null ) {
			closedSprite.enabled		= isClosed;
		}
	}

	void OnClickSlot()
	{
		// Plays the touch sound before forwarding, even when no delegate is set.
		UXAudio.OnTouchSelect();
		if ( slotDelegate != null ) {
			slotDelegate.OnClickSlot( this );
		}	
	}
	
	void OnClickEquip() {
		if ( slotDelegate != null ) {
			slotDelegate.OnClickEquip( this );
		}	
	}
	
	void OnClickUnequip() {
		if ( slotDelegate != null ) {
			slotDelegate.OnClickUnequip( this );
		}	
	}
}
