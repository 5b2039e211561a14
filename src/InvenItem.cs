/*
 * Represents an inventory item as an NGUI drag-drop widget showing its texture, stack count, new
 * marker, part grade and a multi-select check. Input events and drag phases are forwarded to the
 * InvenItemCallback given in SetData. During a cloning drag, the clone copies the source's data in
 * OnDragDropStart, and the source is dimmed to half alpha until release. On release, the delegate
 * receives the source item and the InvenSlot components of both containers, and then the clone is
 * destroyed.
 */
using UnityEngine;

public class InvenItem : UIDragDropItem
{
	[SerializeField]
	private UITexture	itemTexture			= null;
	[SerializeField]
	private UISprite	newSprite			= null;
	[SerializeField]
	private UILabel		numLabel			= null;
	[SerializeField]
	private UILabel		performanceLabel	= null;
	[SerializeField]
	private UISprite	itemBGSprite		= null;
	[SerializeField]
	private GameObject	partsSelectObject	= null;
	[SerializeField]
	private UILabel		partsSelectLabel	= null;
	[SerializeField]
	private GameObject	checkerObject		= null;
	[SerializeField]
	private UISprite	checkSprite			= null;

	private InvenItemCallback	itemDelegate	= null;
	private ItemInfo			itemInfo		= null;
	/// <summary>
	/// Holds the last size passed to SetSize; it is one by one until SetSize runs.
	/// </summary>
	private Vector2 imageSize					= Vector2.one;
	
	public void SetData( InvenItemCallback _itemDelegate, ItemInfo _itemInfo, bool showBG = false ) {
		itemDelegate					= _itemDelegate;
		itemInfo						= _itemInfo;
		
		itemTexture.mainTexture			= GameData.Instance.GetItemTexture( itemInfo );
		// Parts show a performance value computed from their attributes, plus their grade and set
		// marker; other items clear the performance label.
		if ( GameData.Instance.GetIsPartsItem( itemInfo ) ) {	
			performanceLabel.text		= CommonFunction.CalculatePerformance( itemInfo.Attributes ).ToString();
			S_Part sPart				= GameData.Instance.GetPartsWithItemInfo( itemInfo );
			SetPartsInfo( sPart );
		} else {
			performanceLabel.text		= string.Empty;
		}
		if (checkerObject != null) {
			checkerObject.SetActive(false);
		}
		// A stack of 5 shows "X5"; an item without a stack count shows nothing.
		numLabel.text					= ( itemInfo.HasStackNum ) ? ( "X" + itemInfo.StackNum.ToString() ) : ( string.Empty );
		newSprite.enabled				= GameData.Instance.GetItemIsNewItem( itemInfo );
		partsSelectObject.SetActive(	false );
		itemBGSprite.enabled			= showBG;
		
	}
	
	public void SetSize( int width , int height , int decalItemResizeOffset = 4 ) {
		
		imageSize.x = width;
		imageSize.y = height;
		GetComponent<BoxCollider>().size	= new Vector3( width, height, 1.0f );
		
		itemTexture.width					= width;
		itemTexture.height					= height;
		
		// Decals shrink by the offset and keep the texture's aspect ratio: a width of 100 with
		// offset 4 gives 96, and a 256 by 128 texture then gives a height of 48.
		if ( GameData.Instance.GetIsDecalItem( itemInfo ) ) {
			itemTexture.width				= itemTexture.width - decalItemResizeOffset;
			itemTexture.height				= (int)( itemTexture.width * ( ( float )itemTexture.mainTexture.height / ( float )itemTexture.mainTexture.width ) );
		}
		
		itemBGSprite.width					= width;
		itemBGSprite.height					= height;
	}
	
	public Vector2 GetSize() {
		return imageSize;
	}
	
	public void SetItemCloned( bool isCloned ) {
		GetComponent<UIWidget>().alpha		= ( isCloned ) ? ( 0.5f ) : ( 1.0f );
	}
	
	public void SetItemTextureColor( Color color ) {
		itemTexture.color					= color;
	}
	
	public Color GetItemTextureColor() {
		return itemTexture.color;
	}
	
	public ItemInfo GetItemInfo() {
		return itemInfo;
	}
	
	public void ShowNewSprite( bool isShow ) {
		newSprite.enabled					= isShow;
	}
	
	public void ShowPartsSelectObject( bool isShow ) {
		partsSelectObject.SetActive( isShow );
	}
	
	public bool GetPartsSelectObjectIsShow() {
		return partsSelectObject.activeSelf;
	}
	
	public void SetPartsSelectLabel( int index ) {
		partsSelectLabel.text				= string.Format( GameData.Instance.GetGameText( "parts_combine_select" ), index.ToString() );
	}
	
	public Texture GetItemTexture() {
		return itemTexture.mainTexture;
	}
	
	public void SetPerformanceLabel( string performance ) {
		performanceLabel.text				= performance;
	}
	
	public void ChangeUIShader( UIShaderChange.SHADER_TYPE type ) {
		UIShaderChange shaderChanger = GetComponent<UIShaderChange>();
		if ( shaderChanger == null ) {
			shaderChanger = gameObject.AddComponent<UIShaderChange>();	
		}
		
		shaderChanger.ChangeShader(type);
	}
	
	/// <summary>
	/// Shows the child partsInfoObject with the part's grade and turns the set sprite on only when
	/// the part has a set id; a null part leaves the child unchanged.
	/// </summary>
	private void SetPartsInfo( S_Part sPart ) {
		if ( sPart == null ) {
			return;
		}
		
		GameObject partsInfoObject			= Utility.FindChildObjectByName( gameObject, "partsInfoObject", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN );
		partsInfoObject.SetActive( true );
		
		UILabel gradeLabel					= partsInfoObject.transform.FindChild("gradeLabel").GetComponent<UILabel>();
		gradeLabel.text						= sPart.Grade.ToString();
	
		UISprite setSprite					= partsInfoObject.transform.FindChild("setSprite").GetComponent<UISprite>();
		if ( sPart != null && sPart.HasSetid && setSprite != null ) {
			setSprite.enabled				= true;
		} else {
			setSprite.enabled				= false;
		}
	}
	
	void OnPress( bool isPressed ) {
		base.OnPress( isPressed );
		if ( itemDelegate != null ) {
			itemDelegate.OnPressItem( this, isPressed );
		}
	}
	
	/// <summary>
	/// The order matters: the checker toggles first, then the new marker is cleared and the item
	/// removed from the new-item list, and only then does the delegate see the click.
	/// </summary>
	public void OnClick() {
		if ( checkerObject != null && checkerObject.activeSelf ) {
			ClickChecker();
		}
		if ( newSprite.enabled ) {
			newSprite.enabled = false;
			GameData.Instance.RemoveItemFromNewItemArray( itemInfo );
		}
		if ( itemDelegate != null ) {
			itemDelegate.OnClickItem( this );
		}	
	}
	
	void OnDoubleClick() {
		if ( itemDelegate != null ) {
			itemDelegate.OnDoubleClickItem( this );
		}
	}

	protected override void OnDragDropStart() {
		base.OnDragDropStart();
		
		// originalItem is the source this clone was made from; copying its delegate and ItemInfo
		// makes the clone render and report as the same item.
		if ( originalItem != null ) {
			InvenItem originalInvenItem		= originalItem.GetComponent<InvenItem>();
			if ( originalInvenItem != null ) {
				
				originalInvenItem.SetItemCloned( true );
				
				SetData( originalInvenItem.itemDelegate, originalInvenItem.GetItemInfo(), false );
			}
			// Clearing the new marker here also clears it on the source, so both agree after the
			// drag.
			if ( newSprite.enabled ) {
				newSprite.enabled			= false;
				originalInvenItem.ShowNewSprite( false ); 
				GameData.Instance.RemoveItemFromNewItemArray( itemInfo );
			}
		}

		if ( itemDelegate != null ) {
			itemDelegate.OnDragStartItem( this );
		}
	}
	
	protected override void OnDragDropMove(Vector3 delta)
	{
		base.OnDragDropMove(delta);
		
		if ( itemDelegate != null ) {
			itemDelegate.OnDragMoveItem( this, delta );
		}
	}
	
	protected override void OnDragDropRelease(UIDragDropContainer fromContainer, UIDragDropContainer toContainer)
	{
		// Only the cloned-drag path is handled here. The source returns to full alpha, the
		// delegate learns the source item and the slots dragged from and to, and the clone is
		// removed.
		if (cloneOnDrag) {
			if ( originalItem != null ) {
				InvenItem originalInvenItem						= originalItem.GetComponent<InvenItem>();
				if ( originalInvenItem != null ) {
					originalInvenItem.SetItemCloned( false );
				}
			}
			if ( itemDelegate != null ) {
				itemDelegate.OnDragReleaseItem( ( originalItem != null ) ? ( originalItem.GetComponent<InvenItem>() ) : ( null ),
				                              ( fromContainer != null ) ? ( fromContainer.GetComponent<InvenSlot>() ) : ( null ),
				                              ( toContainer != null ) ? ( toContainer.GetComponent<InvenSlot>() ) : ( null ) );
			}
			NGUITools.Destroy( gameObject );
		}
	}
	
	#region Multi Select
	
	/// <summary>
	/// Showing or hiding the checker always resets it to unchecked.
	/// </summary>
	public void ShowChecker( bool bShow ) {
		checkerObject.SetActive( bShow );
		checkSprite.enabled = false;
	}
	
	/// <summary>
	/// The check sprite's enabled state is itself the checked flag.
	/// </summary>
	public bool IsMultiSellCheckedSlot() {
		return checkSprite.enabled;
	}

	public void SetCheck( bool show ) {
		checkSprite.enabled = show;
	}

	void ClickChecker() {
		SetCheck ( !checkSprite.enabled );
	}
	
	#endregion
	
}
