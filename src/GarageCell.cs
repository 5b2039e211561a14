/*
 * Drives one car slot in the garage grid. A slot is an empty slot, a slot-expansion tile or a car
 * tile, and its type decides which widgets show. SetCellType must run before SetData, SelectCell
 * or SetSortType, because those only act on NORMAL cells. Clicks are passed to the owning
 * SSMyGarage by a SendMessage on functionName, or handled inside the cell when PlayerPrefs says
 * the garage was opened from a settings screen. The static comparators sort cells in descending
 * order by one value, then by performance, then by car id. The in-use car is lifted above every
 * other cell.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GarageCell : MonoBehaviour {

	public enum CELLTYPE {
		EMPTY = 0,
		SLOT_EXPAND,
		NORMAL,
		COUNT
	} // CELLTYPE

	public enum SELECTTYPE {
		SMALL = 0,
		LARGE
	} // SELECTTYPE
	
	[HideInInspector]
	public SSMyGarage			garage;
	public UISprite				background;
	public UITexture			carTexture;
	public UILabel				slotExpandLabel;
	public UILabel 				performanceLabel;
	public UILabel 				levelLabel;
	
	// logic data
	private int					grade;
	private CarInfo				carInfo;
	private SSMyGarage.SORTTYPE	sortType;
	private CELLTYPE			cellType;
	private S_Color				carColor;
	
	//cache
	private int 				currentColorIndex = -1;
	private int 				currentDecalIndex = -1;
	private int 				currentCarType = -1;
	private string		 		currentPlateName = string.Empty;
	private string				carTextureString = string.Empty;
	
	[HideInInspector]
	public string				functionName = string.Empty;
	
	[SerializeField]
	private GameObject			carStateObject;
	
	[SerializeField]
	private UILabel				inUseLabel;
	
	[SerializeField]
	private UILabel				exhibitLabel;
	
	[SerializeField]
	private StarBar				carGradeBar;
	
	[SerializeField]
	private GameObject			selectSmallObject;
	
	[SerializeField]
	private GameObject			selectLargeObject;
	
	[SerializeField]
	private GameObject			exhibitBtnOnObject;
	
	[SerializeField]
	private GameObject			exhibitBtnOffObject;
	
	[SerializeField]
	private GameObject			rideBtnOnObject;
	
	[SerializeField]
	private GameObject			rideBtnOffObject;
	
	[SerializeField]
	private UISprite			newSprite;
	
	[SerializeField]
	private UISprite			inUseBorderSprite;
	
	[SerializeField]
	private UISprite			uniqueBorderSprite;
	
	[SerializeField]
	private UISprite			lockSprite;
	
	[SerializeField]
	private GameObject			uiObject;
	
	[SerializeField]
	private GameObject			selectBubbleObject;
	
	[SerializeField]
	private UILabel				selectOrderLabel;
	
	[SerializeField]
	private UISprite			flagSprite;

	[SerializeField]
	private GameObject			checkerObject;
	
	[SerializeField]
	private UISprite			checkSprite;

	[SerializeField]
	private GameObject			disassembleObject;
	
	[SerializeField]
	private UILabel				numCoreLabel;
	
	/// <summary>
	/// Found lazily in Update from the direct parent. ParentChanged clears it so the next Update
	/// looks again.
	/// </summary>
	private UIScrollView 		draggablePanel = null;
	
	public int GetGrade() {
		return grade;
	} // GetGrade
	
	public void Restore() {
		if (uiObject != null && !uiObject.activeSelf) {
			uiObject.SetActive(true);
		}
	} // Restore
		
	/// <summary>
	/// Hides the cell's widgets when it scrolls far outside the view, and shows them again when it
	/// comes back. The cell's local y plus the scroll view's local y gives its offset from the
	/// view. For example, y = -500 and parent y = 200 gives -300, which is inside ±400, so the
	/// widgets stay active. y = -700 gives -500, so they are deactivated.
	/// </summary>
	protected void Update() {
		if (draggablePanel == null) {
			Transform parent = this.transform.parent;
			if (parent != null) {
				draggablePanel = parent.gameObject.GetComponent<UIScrollView>();
			}
		}
		
		if (draggablePanel != null) {
			float y = this.transform.localPosition.y;
			float parentY = draggablePanel.transform.localPosition.y;
			float distance = y + parentY;
			if (distance < -400 || distance > 400) {
				if (uiObject.activeSelf) {
					uiObject.SetActive(false);
				}
			}
			else if (!uiObject.activeSelf) {
				uiObject.SetActive(true);
			}
		}
	}	
	
	public void ParentChanged() {
		draggablePanel = null;
	}
	
	public CarInfo GetCarInfo() {
		return carInfo;
	} // GetCarInfo
	
	/// <summary>
	/// Every type other than NORMAL hides all car details and any disassembly info. The EMPTY and
	/// SLOT_EXPAND branches then choose the background and whether the expand label shows. The
	/// NORMAL branch does not touch the background, the in-use widgets or the lock, so SetData must
	/// follow to fill them.
	/// </summary>
	public void 		SetCellType(CELLTYPE _cellType) {
		cellType = _cellType;
		if (cellType == CELLTYPE.NORMAL) {
			slotExpandLabel.enabled = false; 
			carTexture.enabled = true;
			flagSprite.enabled = true;
			carGradeBar.gameObject.SetActive(true);
			performanceLabel.gameObject.SetActive(true);
		} else {
			carTexture.enabled = false;
			inUseLabel.enabled = false;
			inUseBorderSprite.enabled = false;
			exhibitLabel.enabled = false;
			slotExpandLabel.enabled = false;
			lockSprite.enabled = false;
			flagSprite.enabled = false;
			carGradeBar.gameObject.SetActive(false);
			performanceLabel.gameObject.SetActive(false);
			ShowDisassembleInfo(false);
			
			if (cellType == CELLTYPE.EMPTY) {
				background.spriteName = "car_bg1";
			} else if (cellType == CELLTYPE.SLOT_EXPAND) {
				background.spriteName = "car_bg_off";
				slotExpandLabel.enabled = true;
				
			}
		}
	} // SetCellType
	
	public CELLTYPE 	GetCellType() {
		return cellType;
	} // GetCellType
	
	/// <summary>
	/// Records a new sort type only on NORMAL cells, and only when the value changes. The switch
	/// has no effect on any case.
	/// </summary>
	public void 		SetSortType(SSMyGarage.SORTTYPE _sortType) {
		if (sortType == _sortType || cellType != CELLTYPE.NORMAL) {
			return;
		}
		
		sortType = _sortType;
		
		switch(sortType) {
		case SSMyGarage.SORTTYPE.GRADE:
		case SSMyGarage.SORTTYPE.GAINTIME:
			break;
		} // switch sortType
	} // SetSortType
						
	/// <summary>
	/// Fills a NORMAL cell from a CarInfo. Non-normal cells are ignored, so call
	/// SetCellType(NORMAL) first. The same attribute call as GetSortValuePerformance gives the
	/// performance number, so the label and the sort agree.
	/// </summary>
	public void 		SetData(CarInfo _carInfo) {
		if (cellType != CELLTYPE.NORMAL) {
			return;
		}
		
		carInfo						= _carInfo;
		
		S_Car sCar					= GameData.Instance.GetCarType(carInfo.Cartype);
		grade						= sCar.Grade;
		carGradeBar.SetNumStar(grade);
		
		CarAttributes 		total			= GameData.Instance.GetCarTotalAttribute(carInfo.Carid, -1, true, true, false, false, true, false);
		performanceLabel.text 				= CommonFunction.CalculatePerformance(total).ToString();
		
		int maxLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel", 0, 0);
		// The max suffix appears once the level reaches the configured cap. For example,
		// UpgradeLevel 10 with maxUpgradeLevel 10 gives "Lv.10 (" + max text + ")". Level 9 gives
		// "Lv.9".
		string strMax = (carInfo.UpgradeLevel >= maxLevel) ? " (" + GameData.Instance.GetGameText("max") + ")" : string.Empty;
		levelLabel.text 					= "Lv." + carInfo.UpgradeLevel.ToString() + strMax;
		
		// Both the in-use label and its border follow whether this car is the user's current car.
		// The sort getters read inUseLabel.enabled, so this line also decides sort placement.
		bool isCurrentCar 					= (GameData.Instance.user.UserInfo.Currentcar == carInfo.Carid);
		inUseLabel.enabled					= isCurrentCar;
		inUseBorderSprite.enabled			= isCurrentCar;
		
		uniqueBorderSprite.enabled			= sCar.UniqueCar;
		
		SetRideButton(isCurrentCar);

		bool isExhibited 					= carInfo.IsExhibited;
		exhibitLabel.enabled				= isExhibited;
		
		SetExhibitButton(isExhibited);
		
		lockSprite.enabled					= carInfo.IsLocked;
		
		flagSprite.spriteName 				= "flag_" + GetFlagName(sCar);

		numCoreLabel.text					= "x" + sCar.CoreCount.ToString();

		// New 스프라이트 끄기
		int[] newCar						= CommonFunction.StringToIntArray(PlayerPrefs.GetString("NEW_CAR_ARRAY"));
		
		newSprite.enabled					= false;
		
		foreach (int item in newCar) {
			if (item == carInfo.Carid) {
				newSprite.enabled			= true;
				break;
			}
		}
	} // SetData
	
	/// <summary>
	/// Returns true when there is no car, or when the car type, color, decal or plate name differs
	/// from what SetCarTexture last recorded.
	/// </summary>
	public bool			NeedToUpdateCarTexture() {
		bool ret 							= true;
		
		if (carInfo != null && carInfo.Cartype == currentCarType && carInfo.ColorIndex == currentColorIndex && 
			carInfo.DecalIndex == currentDecalIndex && carInfo.PlateName.Equals(currentPlateName)) {
			ret 							= false;
		}
		
		return ret;	
	} // NeedToUpdateCarTexture
	
	/// <summary>
	/// Counts the parts fitted to this car. It reads the entry for this car id in GameData's
	/// partOfCar map, and gives 0 when the car has no entry.
	/// </summary>
	public int			GetNumParts() {
		int result			= 0;
		Dictionary<int, ItemInfo> itemInfos;
		
		if (GameData.Instance.partOfCar.TryGetValue(carInfo.Carid, out itemInfos)) {
			result = itemInfos.Count;
		}
		
		return result;
	} // GetNumParts
	
	/// <summary>
	/// Only one of the small and large highlights can be active. The car state widgets are hidden
	/// while selected. Selecting a car that shows the new badge clears the badge and deletes its id
	/// from NEW_CAR_ARRAY, so it stays cleared later.
	/// </summary>
	public void			SelectCell(bool isSelected, SELECTTYPE type) {
		if (cellType != CELLTYPE.NORMAL) {
			return;
		}
		
		/* 큰 선택 그림 */
		selectSmallObject.SetActive(isSelected && type == SELECTTYPE.SMALL);
		selectLargeObject.SetActive(isSelected && type == SELECTTYPE.LARGE);
		
		/* 차 상태 표시 끄기 */
		carStateObject.SetActive(!isSelected);
		
		/* New 스프라이트 끄기 */
		if (isSelected == true && newSprite.enabled == true) {
			newSprite.enabled = false;
			PlayerPrefs.SetString("NEW_CAR_ARRAY", CommonFunction.DeleteIntFromIntString(carInfo.Carid, PlayerPrefs.GetString("NEW_CAR_ARRAY")));
		}
	} // SelectCell
	
	/// <summary>
	/// -1 hides the order bubble. Any other value is placed into the localized
	/// "parts_combine_select" format text.
	/// </summary>
	public void			SetSelectOrder(int i) {
		if (i == -1) {
			selectBubbleObject.SetActive(false);
		} else {
			selectBubbleObject.SetActive(true);
			selectOrderLabel.text = string.Format(GameData.Instance.GetGameText("parts_combine_select"), i.ToString());
		}
	} // SetSelectOrder
	
	public UITexture 	GetCarTexture() {
		return carTexture;
	} // GetCarTexture

	/// <summary>
	/// Call this after drawing a texture, so the cache matches what NeedToUpdateCarTexture will
	/// compare against.
	/// </summary>
	public void			SetCarTexture( Texture texture, int carType, int colorIndex, 
												int decalIndex, string plateName) {
		currentCarType 		= carType;
		currentColorIndex	= colorIndex;
		currentDecalIndex	= decalIndex;
		currentPlateName	= plateName;
		
		carTexture.mainTexture = texture;
	} // SetCarTexture
	
	/// <summary>
	/// Toggles the multi-sell check if the checker is showing, then reports this cell to the garage
	/// as a click does. It skips the settings-screen path that OnClickCell has.
	/// </summary>
	public void FirstSet()
	{
		if(checkerObject.activeSelf)
		{
			ClickChecker();
		}
		if(cellType != CELLTYPE.EMPTY && garage != null)
		{
			garage.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
    	}
	}
	
	public void OnClickCell() {
		if(checkerObject.activeSelf)
		{
			ClickChecker();
		}
		// A value other than -1 means the garage was opened to pick a car for a settings screen.
		// In that case the click stores the choice in PlayerPrefs instead of messaging the garage.
		int viewFromSettingScene = PlayerPrefs.GetInt("from_setting_subscene", -1);
		if (viewFromSettingScene != -1)
		{
			if (cellType != CELLTYPE.NORMAL || carInfo == null)
			{
				return;
			}
			int giftGirlId = PlayerPrefs.GetInt("change_setting_girl_id", -1);

			S_GirlInfo girlInfo = GameData.Instance.GetBasicSGirlInfo(giftGirlId);

			if (girlInfo != null)
			{
				S_Car sCar = GameData.Instance.GetCarType(carInfo.Cartype);
				// If the car's grade is below the selected girl's rarity, an alert is shown and
				// the stored girl id is cleared. The car id is still saved below.
				if(sCar != null && sCar.Grade < girlInfo.Rarity)
				{
					PopupManager.GetInstance().AddOneButtonCommonMPopup(OneButtonCommonPopup.TITLE_TYPE.ICON, "ico_alert", GameData.Instance.GetGameText("popup_passenger_getoff_car"), GameData.Instance.GetGameText("popup_common_ok"), null, Vector3.zero);
					PlayerPrefs.SetInt("change_setting_girl_id", -1);
					
				}
			}
				
			PlayerPrefs.SetInt("change_setting_car_id", carInfo.Carid);
			
			// Screen 4 returns to the setting window on the fuel/credit/gold panel. Any other
			// screen closes the garage through its back-button handler.
			if (viewFromSettingScene == 4)
			{
				MainsceneUIManager.GetInstance().fuelCreditGoldPanel.RestoreSettingWindow();
			}
			else if (garage != null)
			{
				garage.OnClickAndroidBackButton();
			}
		}
		else
		{
			if(cellType != CELLTYPE.EMPTY && garage != null)
			{
				garage.SendMessage(functionName, this, SendMessageOptions.DontRequireReceiver);
        	}
		}
	} // OnClickCell

	/// <summary>
	/// Asks the server to flip the exhibited flag. The cell itself does not change here; its
	/// display changes only when SetData runs again. The loading dialog gets 10 as its limit, and
	/// its callback reports a network timeout.
	/// </summary>
	void OnClickExhibit() {
		UXAudio.OnTab();
		
		CarInfo.Builder carInfoBuilder	= CarInfo.CreateBuilder().SetCarid(carInfo.Carid).SetIsExhibited(!carInfo.IsExhibited);
		MsgExhibitCarReq req 			= MsgExhibitCarReq.CreateBuilder().SetCarInfo(carInfoBuilder.Build()).Build();
		
		Session.Instance._.Send(req);
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}
	
	/// <summary>
	/// Does nothing if this car is already the current car. Otherwise it may show the fuel tip,
	/// which appears while the FuelTipPopupNotShowCheck preference is 0 (the default when unset),
	/// and then asks the server to make this car current.
	/// </summary>
	void OnClickRide() {
		if (GameData.Instance.user.UserInfo.Currentcar != carInfo.Carid) {
	    	UXAudio.OnTab();
			
			if(PlayerPrefs.GetInt("FuelTipPopupNotShowCheck") == 0)
			{
				PopupManager.GetInstance().AddFuelTipPopup();
			}
			
			CarInfo.Builder carInfoBuilder	= CarInfo.CreateBuilder().SetCarid(carInfo.Carid);
			MsgSetCurrentCarReq req			= MsgSetCurrentCarReq.CreateBuilder().SetCarInfo(carInfoBuilder.Build()).Build();
			
			Session.Instance._.Send(req);
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => {
				GameData.Instance.NetworkTimeout(false);
			});
		}
	}
	
	private bool		GetExhibitButtonToggleOn() {
		return exhibitBtnOnObject.activeSelf && !exhibitBtnOffObject.activeSelf;
	}
	
	private bool		GetRideButtonToggleOn() {
		return rideBtnOnObject.activeSelf && !rideBtnOffObject.activeSelf;
	}
	
	private void		SetExhibitButton(bool toggleOn) {
		exhibitBtnOnObject.SetActive(toggleOn);
		exhibitBtnOffObject.SetActive(!toggleOn);
	}
	
	private void		SetRideButton(bool toggleOn) {
		rideBtnOnObject.SetActive(toggleOn);
		rideBtnOffObject.SetActive(!toggleOn);
	}
	
	/// <summary>
	/// Turns clicks on or off through the collider on the background sprite.
	/// </summary>
	public void 		EnableCollider(bool bEnable) {
		background.collider.enabled = bEnable;
	}
	
	// Sorting related
	public int 			GetSortValueGaintime() {
		if (inUseLabel.enabled) {
			return 2147483547;
		}
		
		switch (cellType) {
		case CELLTYPE.NORMAL: 
			if (carInfo != null) {
				return carInfo.Carid;
			}
			return 0;
		case CELLTYPE.EMPTY:
			return -1;
		case CELLTYPE.SLOT_EXPAND:
			return -2;
		} // switch cellType	
		
		return 0;
	}
	
	public int 			GetSortValueGrade() {
		if (inUseLabel.enabled) {
			return 2147483547;
		}
		
		switch (cellType) {
		case CELLTYPE.NORMAL:
			return grade;
		case CELLTYPE.EMPTY:
			return -1;
		case CELLTYPE.SLOT_EXPAND:
			return -2;
		} // switch cellType	
		
		return 0;
	}
	
	/// <summary>
	/// Works out performance again on each call, with the same attribute arguments as SetData.
	/// </summary>
	public int 			GetSortValuePerformance() {
		if (inUseLabel.enabled) {
			return 2147483547;
		}
		
		switch (cellType) {
		case CELLTYPE.NORMAL:
			if (carInfo != null) {
				CarAttributes total = GameData.Instance.GetCarTotalAttribute(carInfo.Carid, -1, true, true, false, false, true, false);
				return CommonFunction.CalculatePerformance(total);
			}
			return 0;
		case CELLTYPE.EMPTY:
			return -1;
		case CELLTYPE.SLOT_EXPAND:
			return -2;
		} // switch cellType	
		
		return 0;
	}
	
	public int 			GetSortValueLevel() {
		if (inUseLabel.enabled) {
			return 2147483547;
		}
		
		switch (cellType) {
		case CELLTYPE.NORMAL:
			if (carInfo != null) {
				return carInfo.UpgradeLevel;
			}
			return 0;
		case CELLTYPE.EMPTY:
			return -1;
		case CELLTYPE.SLOT_EXPAND:
			return -2;
		} // switch cellType	
		
		return 0;
	}
	
	public int			GetSortValueParts() {
		if (inUseLabel.enabled) {
			return 2147483547;
		}
		
		switch (cellType) {
		case CELLTYPE.NORMAL:
			if (carInfo != null) {
				return GetNumParts();
			}
			return 0;
		case CELLTYPE.EMPTY:
			return -1;
		case CELLTYPE.SLOT_EXPAND:
			return -2;
		} // switch cellType	
		
		return 0;
	}
	
	public int 			GetSortValueCarID() {
		if (inUseLabel.enabled) {
			return 2147483547;
		}
		
		switch (cellType) {
		case CELLTYPE.NORMAL:
			if (carInfo != null) {
				return carInfo.Carid;
			}
			return 0;
		case CELLTYPE.EMPTY:
			return -1;
		case CELLTYPE.SLOT_EXPAND:
			return -2;
		} // switch cellType	
		
		return 0;
	}
	
	/// <summary>
	/// Casts the numeric CarFlag to the FlagType enum and uses its name, so SetData builds sprite
	/// names such as "flag_" plus that name.
	/// </summary>
	private string GetFlagName(S_Car sCar)
	{
		return ((S_Car.Types.FlagType)sCar.CarFlag).ToString();
	}
	
	// 정렬에 사용하는 함수
	public static int SortGaintime(GarageCell a, GarageCell b) {
		// b minus a sorts in descending order. For example, a = 3 and b = 5 gives 2, so b comes
		// before a. Ties fall back to performance, then car id.
		int order = b.GetSortValueGaintime() - a.GetSortValueGaintime();
		
		if (order == 0) {
			order = SortPerformance(a, b);
		}
		
		return order;
	} // SortGaintime
	
	public static int SortGrade(GarageCell a, GarageCell b) {
		int order = b.GetSortValueGrade() - a.GetSortValueGrade();
		
		if (order == 0) {
			order = SortPerformance(a, b);
		}
		
		return order;
	} // SortGrade
	
	/// <summary>
	/// The final tie-break in the chain. Car id decides when performance is equal. Other cells with
	/// equal values compare as 0.
	/// </summary>
	public static int SortPerformance(GarageCell a, GarageCell b) {				
		int order = b.GetSortValuePerformance() - a.GetSortValuePerformance();
		
		if (order == 0) {
			order = b.GetSortValueCarID() - a.GetSortValueCarID();
		}
		
		return order;
	} // SortPerformance
	
	public static int SortLevel(GarageCell a, GarageCell b) {
		int order = b.GetSortValueLevel() - a.GetSortValueLevel();
		
		if (order == 0) {
			order = SortPerformance(a, b);
		}
		
		return order;
	} // SortLevel	
	
	public static int SortParts(GarageCell a, GarageCell b) {
		int order = b.GetSortValueParts() - a.GetSortValueParts();
		
		if (order == 0) {
			order = SortPerformance(a, b);
		}
		
		return order;	
	} // SortParts
		
	/*for multisell*/
	public void ShowChecker(bool bShow)
	{
		// The current car and locked cars can never show a checker, whatever the caller asks.
		// Showing or hiding the checker always clears the check.
		if(carInfo != null)
		{
			if(carInfo.Carid == GameData.Instance.user.UserInfo.Currentcar || carInfo.IsLocked == true)
				bShow = false;
		}
		
		checkerObject.SetActive(bShow);
		checkSprite.enabled = false;
		
		// With the checker showing, the exhibit label moves to x = 82 to make room, and the new
		// badge is hidden. Otherwise the label sits at x = 132.
		int moveX = bShow == true ? 82 : 132;
		exhibitLabel.transform.localPosition = new Vector3(moveX, exhibitLabel.transform.localPosition.y, 0);
		newSprite.gameObject.SetActive(bShow != true);
		
		return;
	}
	
	public void ShowDisassembleInfo(bool show)
	{
		disassembleObject.SetActive(show);
	}
	
	/// <summary>
	/// The check sprite's enabled state is the only record of whether this slot is marked for
	/// multi-sell.
	/// </summary>
	public bool IsMultiSellCheckedSlot()
	{
		return checkSprite.enabled;
	}
	
	public void SetCheck(bool show)
	{
		checkSprite.enabled = show;
	}
	
	void ClickChecker()
	{
		SetCheck(!checkSprite.enabled);
	}
} // end of GarageCell
