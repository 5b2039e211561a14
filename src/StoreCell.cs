/*
 * Shows one store row in either a normal store layout or a sponsor layout, chosen by SetData,
 * which also stores the item, code and select callback that later clicks use. Clicking the cell
 * sends the item to that callback. Clicking the icon toggles an info view, which splits the item's
 * description into a title, column headers and name/value rows and places them on row objects that
 * Start stacks 44 units apart. Reflash redraws the sponsor layout so its remaining-days label
 * updates. StoreCellData is a separate field holder filled by its constructor or directly.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class StoreCellData 
{
	public string title = null;
	public Cost price;
	public string sprite = null;
	
	public string costSprite = null;
	
	public string item_code;
	
	public StoreCellData() {
	}
	
	public StoreCellData(string title, Cost price, string sprite, string item_code)
	{
		this.title = title;
		this.price = price;
		this.sprite = sprite;
		this.item_code = item_code;
	}
}

/// <summary>
/// 스토어 테이블 데이터를 읽어 Store Cell에 표시 하는 클래스.
/// </summary>
public class StoreCell : MonoBehaviour {
	
	/// <summary>
	/// Bottom anchor offset of the description list when it has one row, and the vertical spacing
	/// between rows; IToggleView grows the list by one spacing per extra row.
	/// </summary>
	private const int itemDescBottomAnchorRel = -86;
	private const int itemDescListHeight = 44;
	
	//상점
	[SerializeField]
	private UILabel	title;
	[SerializeField]
	private UILabel	price;
	[SerializeField]
	private UITexture	sprite;
	[SerializeField]
	private UISprite	costSprite;
	[SerializeField]
	private UISprite	eventSprite;
	
	[SerializeField]
	private UILabel	descALabel;
	[SerializeField]
	private UILabel	descBLabel;
	
	[SerializeField]
	private GameObject normalViewObject;
	[SerializeField]
	private GameObject infoViewObject;
	
	[SerializeField]
	private UIScrollView infoViewScrollView;
	[SerializeField]
	private UILabel itemDescLabel;
	[SerializeField]
	private UILabel itemDescColumn1Label;
	[SerializeField]
	private UILabel itemDescColumn2Label;
	[SerializeField]
	private UISprite itemDescListSprite;
	[SerializeField]
	private GameObject itemDetailButton;
	[SerializeField]
	private GameObject itemObjectListObject;
	
	//후원
	[SerializeField]
	private GameObject storeObject;
	[SerializeField]
	private GameObject sponsorObject;
	[SerializeField]
	private GameObject sponsorButton;
	[SerializeField]
	private GameObject sponsorView;
	[SerializeField]
	private UITexture iconTexture;
	[SerializeField]
	private UILabel itemListLabel;
	[SerializeField]
	private UILabel timeLabel;
	[SerializeField]
	private UILabel nameLabel;
	
	private string item_code;
	private S_StoreItem sitem;
	private CallbackSelectCell callback;
	
	public enum CellType {
		STORE,
		SPONSER
	}
	
	// 외부 변경 가능성 없음.
	private const string storeImagePath = "Image/StoreIcons/";
	
	/// <summary>
	/// Filled in Start in child order. IToggleView indexes it by row, so it must hold at least as
	/// many objects as the description has rows.
	/// </summary>
	private List<GameObject> itemObjectList = new List<GameObject>();
	
	[HideInInspector]
	public StorePopup storePopup;
	
	// Use this for initialization
	void Start () 
	{
		normalViewObject.SetActive(true);
		infoViewObject.SetActive(false);
		
		int index = 0;
		// Rows are placed at y = 0, -44, -88 and so on.
		foreach(Transform child in itemObjectListObject.transform) {
			itemObjectList.Add(child.gameObject);
			Vector3 pos = child.localPosition;
			pos.y = -(index * itemDescListHeight);
			child.localPosition = pos;
			index++;
		}
		
	}
	
	public delegate void CallbackSelectCell(S_StoreItem sitem, string item_code);
	
	
	// store.txt 테이블 참조해서 데이터 할당하는 함수.
	public void SetData(S_StoreItem _sitem, string item_code, CallbackSelectCell callback, CellType cellType = CellType.STORE)
	{
		this.sitem = _sitem;
		this.item_code = item_code;
		this.callback = callback;
		
		// 상점 타입에 따라 UI 데이터 변경
		switch(cellType) {
		case CellType.STORE:
			SetStoreData();
			break;
		case CellType.SPONSER:
			SetSponsorData();
			break;
		}
	}
	
	// 상점 데이터 기본 UI 표시부분
	void SetStoreData()
	{
		storeObject.SetActive(true);
		sponsorObject.SetActive(false);
		
		// These labels are only switched on here, never off.
		if(sitem.HasDescA) {
			descALabel.gameObject.SetActive(true);
			descALabel.text = GameData.Instance.GetContentText(sitem.DescA);
		}
		if(sitem.HasDescB) {
			descBLabel.gameObject.SetActive(true);
			descBLabel.text = GameData.Instance.GetContentText(sitem.DescB);
		}
		
		SetTitle(GameData.Instance.GetContentText(sitem.Name));
		SetPrice(sitem);
		if(sitem.HasShopUrlImage)
		{
			SetSpriteURL(sitem.ShopUrlImage);
		}
		else
		{
			SetSprite(sitem.ShopImage);
		}
		// A nonzero banner type picks the tag sprite by number, e.g. 2 gives "tag_2".
		if(sitem.BannerType != 0) {
			eventSprite.spriteName = "tag_" + sitem.BannerType;
			eventSprite.gameObject.SetActive(true);
		}
	}
	
	// 후원하기 UI 표시부분
	void SetSponsorData()
	{
		storeObject.SetActive(false);
		sponsorObject.SetActive(true);
		
		// The sponsor content's panel is drawn one depth above the panel that contains this cell.
		UIPanel childPanel = sponsorObject.GetComponentInChildren<UIPanel>();
		UIPanel parentPanel = transform.GetComponentInParent<UIPanel>();
		if(childPanel != null && parentPanel != null) {
			childPanel.depth = parentPanel.depth + 1;
		}
		
		
		// 활성화된 후원하기 아이템이 존재할 때만 정보 출력
		int packageID = GameData.Instance.GetPropertyInt("DayPaidItem", 0);
		if(packageID > 0) {
			sponsorButton.SetActive(false);
			sponsorView.SetActive(true);
			S_StoreItem ptsitem = GameData.Instance.GetStoreItem(packageID); // 후원하기 아이템
			S_Item sitem = GameData.Instance.GetItemType(ptsitem.ItemType2);
			S_StoreItem sitem2 = GameData.Instance.GetStoreItem(int.Parse(sitem.Resources));
			itemListLabel.text = GameData.Instance.GetContentText(sitem2.DescB);
			// 시즐 리스트업이 되기 전 예외처리.
			if(packageID == 72023){ 
				itemListLabel.gradientTop = Color.white;
				itemListLabel.gradientBottom = new Color(0.7019608f, 0.5254902f, 0.99607843f);
			}
			
			nameLabel.text = GameData.Instance.GetContentText(ptsitem.Name);
			
			double time = GameData.Instance.GetPropertyTime("DayPaidItem", 0d);
			// The cast applies to t before dividing, so 200000 seconds left gives 2 days. If time
			// is not positive, the label keeps its previous text.
			if(time > 0) {
				double t = time - Session.Instance.GetServerTime();
				int days = (int)t / 86400;
				timeLabel.text = days.ToString() + "D";
			}
		} else {
			sponsorButton.SetActive(true);
            sponsorView.SetActive(false);
		}
	}
	
	public void SetTitle(string title)
	{
		this.title.text = title;
	}
	
	public void SetPrice(S_StoreItem sitem)
	{
		// Cash is checked first, then coin, then social point. If none applies, the price label is
		// left unchanged.
		if(sitem.HasPriceCash)
		{
			price.text = sitem.PriceCash.ToString();
			costSprite.spriteName = "ico_gold";			
		}
		else if(sitem.HasPriceCoin)
		{
			price.text = sitem.PriceCoin.ToString();
			costSprite.spriteName = "ico_credit";			
		}
		else if(sitem.HasPriceSocialPoint)
		{
			price.text = sitem.PriceSocialPoint.ToString();
			costSprite.spriteName = "ico_point";			
		}
		costSprite.MakePixelPerfect();
	}
	
	public void SetSprite(string spriteName)
	{
		// These three icons come through Resources.Load; all others go through ResourceManager.
		if(spriteName.Equals("icon_carcustomizing") || spriteName.Equals("icon_carparts") || spriteName.Equals("icon_datetiket"))
		{
			sprite.mainTexture = Resources.Load(storeImagePath + spriteName) as Texture;
		}
		else
		{
			sprite.mainTexture = ResourceManager.Instance.Load(storeImagePath + spriteName, null) as Texture;
		}
	}
	
	public void SetSpriteURL(string spriteName)
	{
		StartCoroutine(LoadImage(spriteName));
	}

	IEnumerator LoadImage(string imageUrl)
	{
		// The loop body runs once. On a download error the current texture is left in place.
		while(true)
		{
			WWW www = new WWW(imageUrl);
			yield return www;
			if (www.error != null)
			{
				break;
			}
			// 텍스쳐 생성
			sprite.mainTexture = www.textureNonReadable as Texture;
			break;
		}
	}
	
	public void ClickCell()
	{
		// Clicks are ignored while a purchase result popup is open. Otherwise the network loading
		// dialog starts before the callback runs.
		Popup popup = PopupManager.GetInstance().GetPopup<StoreResultPopup>();
		if(popup != null) { // 구매 결과 팝업이 떠있을 경우 무시.
			return;
		}
		UXAudio.OnTouchSelect();
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK);
		callback(sitem, item_code);
	}
    
    // 팝업창 종류에서 아이콘 클릭하는 부분
    public void OnClickIcon() 
	{
		// 아이템 정보 보여줄 수 없는 것은 예외 처리.
		if(sitem.HasItemGroupId || sitem.HasGachaId) {
			ToggleView();
		}
	}
	
	// 사용하지 않음.
	void OnClickSponsor() 
	{
		PopupManager.GetInstance().AddPackageListPopup();
	}
	
	public bool IsInfoView()
	{
		return infoViewObject.activeSelf;
	}
    
    public void ToggleView()
    {
        StartCoroutine(IToggleView());
    }
    
    IEnumerator IToggleView() 
	{
		// When opening, the info view is active but at alpha 0 for one frame while its text, rows
		// and anchors are set; only then is it shown and the normal view hidden. Its depth is set
		// one above the nearest panel above the info view's parent.
		if(normalViewObject.activeSelf) {
			infoViewObject.SetActive(true);
			infoViewScrollView.GetComponent<UIPanel>().alpha = 0;
			UIPanel nearestParentPanel = infoViewObject.transform.parent.GetComponentInParent<UIPanel>();
			if(nearestParentPanel != null) {
				infoViewScrollView.panel.depth = nearestParentPanel.depth + 1;
			}
			
			List<string> itemNameList = new List<string>();
			List<string> itemValueList = new List<string>();
			
			string titleDesc = String.Empty;
			
			string col1Name = String.Empty;
			string col2Name = String.Empty;
			BuildGachaInfo(sitem, ref titleDesc, ref itemNameList, ref itemValueList, ref col1Name, ref col2Name);
			itemDescLabel.text = titleDesc;
			
			// 타이틀 설명
			itemDescColumn1Label.text = col1Name;
			itemDescColumn2Label.text = col2Name;
			
			// With two or more rows, all row objects are hidden and the first N are filled and
			// shown. With fewer, the list sprite is hidden and the detail button's anchor is
			// cleared.
			if(itemNameList.Count >= 2) {
				for(int i=0; i < itemObjectList.Count; ++i) {
					itemObjectList[i].SetActive(false);
				}
				
				for(int i=0; i < itemNameList.Count; ++i) {
					itemObjectList[i].transform.FindChild("NameLabel").GetComponent<UILabel>().text = itemNameList[i];
					itemObjectList[i].transform.FindChild("ValueLabel").GetComponent<UILabel>().text = itemValueList[i];
					itemObjectList[i].SetActive(true);
				}
			} else {
				itemDescListSprite.gameObject.SetActive(false);
				itemDetailButton.GetComponent<UIWidget>().SetAnchor((GameObject)null);
			}
			
			itemDetailButton.SetActive(sitem.HasDescURL);
			
			UIRect.AnchorPoint anchor = itemDescListSprite.bottomAnchor;
			// For n rows the offset is -86 - 44*(n-1): 3 rows give -174, 1 row gives -86, and 0
			// rows give -42.
			anchor.absolute = itemDescBottomAnchorRel - (itemDescListHeight * (itemNameList.Count - 1));
			itemDescListSprite.bottomAnchor = anchor;
			
			// storePopup must be assigned before the view is toggled.
			storePopup.ResetStoreCell(this);
			
			yield return null;
			infoViewScrollView.GetComponent<UIPanel>().alpha = 1;
			normalViewObject.SetActive(false);
			
		} else {
			normalViewObject.SetActive(true);
			infoViewObject.SetActive(false);
		}
	}
	
	public void OnClickDetailButton()
	{
		if(sitem.HasDescURL && string.IsNullOrEmpty(sitem.DescURL) == false) {
			Application.OpenURL(sitem.DescURL);
		}
	}
	
	void BuildItemInfo(S_StoreItem sitem, ref List<string> itemNameList, ref List<string> itemValueList)
	{
		int debugCount = 0;
		
		if(sitem.HasItemGroupId) {
			for (int j = 0; j < GameData.Instance.GetItemTable().StoreItemGroupCount; j++) {
				S_StoreItemGroup sitemgroup = GameData.Instance.GetItemTable().GetStoreItemGroup(j);
				if(sitemgroup.HasItemGroupId && sitem.ItemGroupId == sitemgroup.ItemGroupId) {
					if(sitemgroup.ItemType < 20000) { // 차량
						S_Car scar = GameData.Instance.GetCarType(sitemgroup.ItemType);
						itemNameList.Add(GameData.Instance.GetCarName(scar.Name));
					} else {
						S_Item sitem_ = GameData.Instance.GetItemType(sitemgroup.ItemType);
						itemNameList.Add(GameData.Instance.GetContentText(sitem_.Name));
					}
					itemValueList.Add("x" + sitemgroup.Amount.ToString());
					debugCount++;
					if(debugCount >= 6) {
						break;
					}
				}
			}
		}
	}
	
	void BuildGachaInfo(S_StoreItem sitem, ref string titleDesc, ref List<string> itemNameList, ref List<string> itemValueList, ref string col1Name, ref string col2Name)
	{
			
		// A line break right after a "//" is dropped before splitting on "//". The first part is
		// the title, and column names are taken only when there are at least four parts. For
		// example, "T//n//v" gives no columns and one row n = v.
		string[] desc = GameData.Instance.GetContentText(sitem.Desc).Replace("//\n", "//").Replace("//\r", "//").Split(new string[]{"//"}, StringSplitOptions.None);
		
		if(desc.Length < 1) {
			return;
		} else {
			int indexCount = 0;
			
			titleDesc = desc[indexCount++];
			if(indexCount + 2 < desc.Length) {
				col1Name = desc[indexCount++];
				col2Name = desc[indexCount++];
			}
			
			// Reads pairs while indexCount + 1 < Length, so a final pair right at the end is kept: 5
			// parts give one pair.
			for(; indexCount + 1 < desc.Length; indexCount += 2) {
				itemNameList.Add(desc[indexCount]);
				itemValueList.Add(desc[indexCount + 1]);
			}
		}
	}
	
	// 후원 상점 타이머 갱신을 위한 showpopup이 나올때 실행됨.
	public void Reflash()
	{
		// Redraws only when the sponsor layout is showing.
		if(sponsorObject.activeSelf == true) {
			SetSponsorData();
		}
	}
	
} // class StoreCell
