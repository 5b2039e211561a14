/*
 * Runs a car customization screen with three tabs: color, decal and plate. It keeps
 * currentDisplayCar, a copy of the stored car record, as a preview. Scroll centering and typed
 * input change only that copy, and ShowCar pushes it to the garage's 3D view. The confirm buttons
 * compare the preview with the record held in GameData and, after a popup, send a request to the
 * server. Enter subscribes to user-data changes so that server updates re-run SetData, which
 * rebuilds the copy and re-applies the current tab. Exit unsubscribes and hands the garage view
 * back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class SSCarCustomize : SubScene
{
	[SerializeField] UISprite colorTabButtonSprite;
	[SerializeField] UISprite decalTabButtonSprite;
	[SerializeField] UISprite plateTabButtonSprite;

	[SerializeField] GameObject carInfoWindow;
	[SerializeField] UILabel carNameLabel;
	[SerializeField] StarBar carGradeBar;
	[SerializeField] UILabel carLevelLabel;

	[SerializeField] GameObject colorTabObject;
	[SerializeField] UILabel numColorItemLabel;
	[SerializeField] UILabel colorCostLabel;
	[SerializeField] UITexture colorIconTexture;
	[SerializeField] UITexture colorIconInButtonTexture;
	
	/// <summary>
	/// Centering container for the color cells; its onCenter event is wired to
	/// OnChangeColorScrollPage in InitSubScene.
	/// </summary>
	[SerializeField] UICenterOnChild colorCenterOnClild;
	/// <summary>
	/// Holds the cells SetColorTab creates; DestroyColorCell empties it before each rebuild, so
	/// repeated refreshes don't stack duplicate cells.
	/// </summary>
	List<CarCustomizeColorCell> colorCellList = new List<CarCustomizeColorCell>();

	/// <summary>
	/// Label position used when no cost is shown; the right-hand position below makes room for the
	/// visible cost object.
	/// </summary>
	[SerializeField] Vector3 decalChangeLabelCenterPos;
	[SerializeField] Vector3 decalChangeLabelRightPos;

	[SerializeField] GameObject decalTabObject;
	[SerializeField] GameObject decalChangeButton;
	[SerializeField] GameObject decalChangeCostObject;
	[SerializeField] UISprite decalChangeCoinSprite;
	[SerializeField] UISprite decalChangeCashSprite;
	[SerializeField] UILabel decalChangeCostLabel;

	[SerializeField] UILabel decalChangeLabel;
	[SerializeField] UICenterOnChild decalCenterOnClild;
	List<CarCustomizeDecalCell> decalCellList = new List<CarCustomizeDecalCell>();
	[SerializeField] UILabel noDecalLabel;
	[SerializeField] UISprite decelSelectSprite;
	[SerializeField] GameObject customDecalButton;

	[SerializeField] GameObject plateTabObject;
	[SerializeField] UIInput plateInput;
	[SerializeField] GameObject plateChangeButton;
	[SerializeField] UILabel plateChangeCoinLabel;
	[SerializeField] GameObject plateConfirmObject;

	/// <summary>
	/// Active tab; SetState compares the new tab against it to decide whether pending preview edits
	/// are discarded.
	/// </summary>
	STATE state;
	/// <summary>
	/// Preview copy of the stored car; setters build new instances from it, so the record in
	/// GameData is left as is until the server answers.
	/// </summary>
	CarInfo currentDisplayCar;
	/// <summary>
	/// Stays -1 until SetData reads the selected car; OnClickColorChange only acts when it is above
	/// -1.
	/// </summary>
	int currentCarID = -1;
	/// <summary>
	/// Decal cell last centered, set by OnSelectDecal and read by OnClickDecalChange.
	/// </summary>
	CarCustomizeDecalCell currentDecalCell;

	/// <summary>
	/// Computed in SetPlateTab and shown as the price in OnClickPlateChange's confirm popup.
	/// </summary>
	int plateCost;

	enum STATE
	{
		COLOR = 0,
		DECAL = 1,
		PLATE = 2,
	}

	///////////////////////////////////////////////////////

	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	public override IEnumerator InitSubScene()
	{
		// Registered once per scene setup; centering a cell, by scroll or by tap, selects it and
		// updates the preview.
		colorCenterOnClild.onCenter += OnChangeColorScrollPage;
		decalCenterOnClild.onCenter += OnChangeDecalScrollPage;

		yield return null;
	}

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// Paired with the removal in Exit, so server updates stop refreshing this screen once it
		// is left.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;

		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.WHITESPACE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

		// Every entry starts on the color tab. The state is set before SetData, so its SetState
		// call sees no tab change and skips a second copy of the record.
		state = STATE.COLOR;

		SetData();

		// The custom decal entry button shows only when this constant is above zero.
		bool enableCustomDecal = GameData.Instance.GetVConstNumber("CustomDecalEnable") > 0;
		customDecalButton.SetActive(enableCustomDecal);

		// Looked up by name; if the audio object or its BGMMain is missing, the modal music switch
		// is skipped.
		GameObject singletoneAudioGO = GameObject.Find("InstanceOf_SingletonAudio");
		if (null != singletoneAudioGO)
		{
			BGMMain bgmMain = singletoneAudioGO.GetComponentInChildren<BGMMain>();
			if (null != bgmMain)
			{
				bgmMain.EnterModal();
			}
		}

		yield return null;
	}

	public override IEnumerator OnFinishSceneTransition()
	{
		// The announce filter becomes CARCUSTOMIZE after the transition ends, and Exit sets it
		// back to MAIN.
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.CARCUSTOMIZE);

		yield return null;
	}

	public override void Exit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;

		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.MAIN);

		if (MainsceneUIManager.GetInstance() != null)
		{
			// Removes the single-car list provider that ShowCar installs and refreshes the garage
			// view with it removed.
			CarInGarage carInGarage = MainScene3DObjects.Instance.carInGarage;
			if (carInGarage != null)
			{
				carInGarage.SetGetCarListFunction(null);
				carInGarage.multipleMode = false;
				carInGarage.OnUserdataChange();
			}
		}
	}

	void OnUserdataChange()
	{
		SetData();
	}

	public void SetData()
	{
		// Also runs on every user-data change, so a confirmed change shows up here, and any
		// unsaved preview edit is dropped by the fresh copy.
		currentCarID = GameData.Instance.customizeCarID;
		// The builder copy lets preview setters produce new instances without touching the stored
		// record.
		currentDisplayCar = CarInfo.CreateBuilder(GameData.Instance.GetCarInfo(currentCarID)).Build(); // clone

		if (currentDisplayCar != null)
		{
			S_Car carType = GameData.Instance.GetCarType(currentDisplayCar.Cartype);
			int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel");

			GameData.Instance.GetCarNameWithPostfix(currentDisplayCar, carNameLabel);
			carGradeBar.SetNumStar(carType.Grade);
			// Example: with maxUpgradeLevel 10, level 10 gives "Lv.10 (max)" with the localized
			// word, and level 7 gives "Lv.7".
			string max = currentDisplayCar.UpgradeLevel < maxUpgradeLevel ? string.Empty : " (" + GameData.Instance.GetGameText("max") + ")";
			carLevelLabel.text = "Lv." + currentDisplayCar.UpgradeLevel + max;

			ShowCar();
		}

		// Re-applies the current tab so its cells and labels are rebuilt from the refreshed data.
		this.SetState(state);
	}

	void DestroyColorCell()
	{
		foreach (CarCustomizeColorCell cell in colorCellList)
		{
			Destroy(cell.gameObject);
		}
		colorCellList.Clear();
	}

	void DestroyDecalCell()
	{
		foreach (CarCustomizeDecalCell cell in decalCellList)
		{
			Destroy(cell.gameObject);
		}
		decalCellList.Clear();
	}

	/// <summary>
	/// Moving to a different tab throws away preview edits by copying the stored record again and
	/// redrawing. Re-selecting the same tab keeps the current preview.
	/// </summary>
	void SetState(STATE _state)
	{
		if (_state != state)
		{
			// clone
			currentDisplayCar = CarInfo.CreateBuilder(GameData.Instance.GetCarInfo((int)currentCarID)).Build();
			ShowCar();
		}

		state = _state;

		switch (state)
		{
		case STATE.COLOR:
			colorTabObject.SetActive(true);
			decalTabObject.SetActive(false);
			plateTabObject.SetActive(false);

			colorTabButtonSprite.spriteName = "tab_on";
			decalTabButtonSprite.spriteName = "tab_off";
			plateTabButtonSprite.spriteName = "tab_off";

			SetColorTab();
			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CUSTOMIZE_COLORING);
			break;
			
		case STATE.DECAL:
			colorTabObject.SetActive(false);
			decalTabObject.SetActive(true);
			plateTabObject.SetActive(false);

			colorTabButtonSprite.spriteName = "tab_off";
			decalTabButtonSprite.spriteName = "tab_on";
			plateTabButtonSprite.spriteName = "tab_off";

			SetDecalTab();
			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CUSTOMIZE_DECAL);
			break;
			
		case STATE.PLATE:
			colorTabObject.SetActive(false);
			decalTabObject.SetActive(false);
			plateTabObject.SetActive(true);

			colorTabButtonSprite.spriteName = "tab_off";
			decalTabButtonSprite.spriteName = "tab_off";
			plateTabButtonSprite.spriteName = "tab_on";

			SetPlateTab();
			MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_CUSTOMIZE_LICENSEPLATE);
			break;
		}
	}

	/// <summary>
	/// Shows the color item's stock, then creates a cell for each color table entry that the car's
	/// color mask allows, and centers on the car's current color.
	/// </summary>
	void SetColorTab()
	{
		CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);
		if (carInfo != null)
		{
			S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);
			// The item consumed by a color change depends on the car's grade; see
			// GetColorItemTypeWithGrade.
			int colorItemtype = GetColorItemTypeWithGrade(carType.Grade);
			S_Item colorItemType = GameData.Instance.GetItemType(colorItemtype);
			ItemInfo itemInfo = GameData.Instance.GetItemInfoByType(colorItemtype);
			colorIconTexture.mainTexture = GameData.Instance.GetItemTexture(colorItemType);
			colorIconInButtonTexture.mainTexture = GameData.Instance.GetItemTexture(colorItemType);
			// The cost label is fixed at one item per color change.
			colorCostLabel.text = "1";
			// A missing item record shows a stock of 0.
			numColorItemLabel.text = (itemInfo != null ? itemInfo.StackNum.ToString() : "0");

			DestroyColorCell();

			// Color indices are 1-based: the loop runs i from 0 to numColor-1 and queries entry
			// i+1.
			int numColor = GameData.Instance.GetColor2Count(carType.ColorTable);
			const int cellWidth = 145;
			CarCustomizeColorCell centerOnCell = null;
			
			for (int i = 0; i < numColor; ++i)
			{
				// A cell is made only when the two masks share a bit. Example: car mask 0b0101
				// with entry 0b0100 gives 4, so the cell is shown; entry 0b0010 gives 0, so it is
				// skipped.
				if ((carType.ColorType & GameData.Instance.GetColorTable2(carType.ColorTable, i + 1).ColorType) != 0)
				{
					GameObject cellObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CarCustomizeColorCell")) as GameObject;
					cellObject.transform.parent = colorCenterOnClild.transform;
					cellObject.transform.localScale = Vector3.one;
					// X follows the table index i, not the number of cells created. With only
					// entries 1 and 3 shown, they sit at x 0 and 290.
					cellObject.transform.localPosition = new Vector3((i) * cellWidth, -14, 0);
					
					CarCustomizeColorCell carCustomizeColorCell = cellObject.GetComponent<CarCustomizeColorCell>();
					carCustomizeColorCell.SetData(carType.ColorTable, i + 1, this.gameObject, "OnClickColorCell");
					colorCellList.Add(carCustomizeColorCell);

					// The stored ColorIndex is 1-based, which matches i+1.
					if ((i + 1) == carInfo.ColorIndex)
					{
						centerOnCell = carCustomizeColorCell;
					}
				}
			}

			colorCenterOnClild.Recenter();
			if (centerOnCell != null)
			{
				colorCenterOnClild.CenterOn(centerOnCell.transform);
			}
			else if (colorCellList.Count > 0 && colorCellList[0] != null)
			{
				colorCenterOnClild.CenterOn(colorCellList[0].transform, true);
			}
		}
	}

	/// <summary>
	/// Resets the plate UI to its first step, prices the change and clears the input so the stored
	/// plate shows as placeholder text.
	/// </summary>
	void SetPlateTab()
	{
		plateConfirmObject.SetActive(false);
		plateChangeButton.SetActive(true);

		CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);
		if (carInfo != null)
		{
			S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);

			// Cost grows with the square of the grade. Example: grade 3 gives 3 × 3 × 200 = 1800,
			// shown with N0 group separators for the current culture.
			plateCost = carType.Grade * carType.Grade * 200;
			plateChangeCoinLabel.text = plateCost.ToString("N0");

			// An empty value lets defaultText, the current plate, show through; typed text reaches
			// the preview through OnInputText.
			plateInput.value = "";
			plateInput.defaultText = carInfo.PlateName;
			CloseKeyBoard();
		}
	}

	/// <summary>
	/// Maps grades 1 to 6 to a color item type; any other grade yields -1.
	/// </summary>
	int GetColorItemTypeWithGrade(int grade)
	{
		int colorItemtype = -1; 

		switch (grade)
		{
		case 1 : colorItemtype = 60035; break;
		case 2 : colorItemtype = 60036; break;
		case 3 : colorItemtype = 60037; break;
		case 4 : colorItemtype = 60038; break;
		case 5 : colorItemtype = 60039; break;
		case 6 : colorItemtype = 60040; break;
		}

		return colorItemtype;
	}

	/// <summary>
	/// Builds a new preview from the cell's color table and index; the stored record stays as it is
	/// until the change is confirmed.
	/// </summary>
	void OnSelectColor(CarCustomizeColorCell carCustomizeColorCell)
	{
		if (carCustomizeColorCell != null)
		{
			currentDisplayCar = currentDisplayCar.ToBuilder().SetColorTable(carCustomizeColorCell.GetColorTable()).SetColorIndex(carCustomizeColorCell.GetColorIndex()).Build();
			ShowCar();
		}
	}

	/// <summary>
	/// Rebuilds the decal strip at 196-unit spacing. A default cell with no item comes first, then
	/// one cell per owned item whose category is from 621 to 625. Centering picks the cell matching
	/// the stored DecalIndex, or the default cell.
	/// </summary>
	void SetDecalTab()
	{
		DestroyDecalCell();
		int offset = 0;
		GameObject centerOnObject = null;

		CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);

		// Car's Default Decal
		GameObject cellObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CarCustomizeDecalCell")) as GameObject;
		cellObject.transform.parent = decalCenterOnClild.transform;
		cellObject.transform.localScale = Vector3.one;
		cellObject.transform.localPosition = new Vector3(offset, -13, 0);
		offset += 196;
		
		CarCustomizeDecalCell carCustomizeDecalCell = cellObject.GetComponent<CarCustomizeDecalCell>();
		string strModel = null;
		if (null != this.currentDisplayCar)
		{
			S_Car carType = GameData.Instance.GetCarType(this.currentDisplayCar.Cartype);
			if (null != carType)
			{
				strModel = carType.ModelHigh;
			}
		}
		// A null item marks the default cell; OnSelectDecal treats it as decal index -1 and
		// OnClickDecalChange sends no item for it.
		carCustomizeDecalCell.SetData(null, strModel, this.gameObject, "OnClickDecalCell");
		decalCellList.Add(carCustomizeDecalCell);
		// The default cell stays the centering target unless a later item's decal index matches
		// the stored one.
		centerOnObject = cellObject;

		foreach (KeyValuePair<int, ItemInfo> pair in GameData.Instance.itemArray)
		{
			ItemInfo itemInfo = pair.Value;

			if (itemInfo != null)
			{
				S_Item itemType = GameData.Instance.GetItemType(itemInfo.Itemtype);
				if (itemType != null && itemType.Category >= 621 && itemType.Category <= 625)
				{
					GameObject cellObject1 = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CarCustomizeDecalCell")) as GameObject;
					cellObject1.transform.parent = decalCenterOnClild.transform;
					cellObject1.transform.localScale = Vector3.one;
					cellObject1.transform.localPosition = new Vector3(offset, -13, 0);
					offset += 196;

					CarCustomizeDecalCell carCustomizeDecalCell1 = cellObject1.GetComponent<CarCustomizeDecalCell>();
					
					// The item type's Resources string is read as the decal index; int.Parse
					// throws if it isn't a number.
					if (carInfo.DecalIndex == int.Parse(itemType.Resources))
					{
						centerOnObject = cellObject1;
					}

					string strModel1 = null;
					if (null != this.currentDisplayCar)
					{
						S_Car carType1 = GameData.Instance.GetCarType(this.currentDisplayCar.Cartype);
						if (null != carType1)
						{
							strModel1 = carType1.ModelHigh;
						}
					}
					carCustomizeDecalCell1.SetData(itemInfo, strModel1, this.gameObject, "OnClickDecalCell");
					decalCellList.Add(carCustomizeDecalCell1);
				}
			}
		}

		decalCenterOnClild.Recenter();

		noDecalLabel.enabled = decalCellList.Count == 0;
		decelSelectSprite.enabled = decalCellList.Count > 0;
		decalChangeButton.SetActive(decalCellList.Count > 0);

		// Routes the chosen cell through OnClickDecalCell so the first centering takes the same
		// path as a tap.
		this.OnClickDecalCell(centerOnObject);
	}

	/// <summary>
	/// Records the centered cell. The default cell and unavailable cells preview no decal (-1) with
	/// no cost. Other cells preview the item's decal and show a cost only when none are owned.
	/// </summary>
	void OnSelectDecal(CarCustomizeDecalCell carCustomizeDecalCell)
	{
		currentDecalCell = carCustomizeDecalCell;

		if (currentDecalCell != null)
		{
			ItemInfo itemInfo = currentDecalCell.GetItemInfo();

			if (itemInfo == null || !(currentDecalCell.GetIsDecalAvailable()))
			{
				currentDisplayCar = currentDisplayCar.ToBuilder().SetDecalIndex(-1).Build();
				ShowCar();
				decalChangeCostObject.SetActive(false);
				decalChangeLabel.transform.localPosition = decalChangeLabelCenterPos;
			}
			else
			{
				S_Item itemType = GameData.Instance.GetItemType(itemInfo.Itemtype);
				if (itemType != null)
				{
					int decalIndex = int.Parse(itemType.Resources);
					currentDisplayCar = currentDisplayCar.ToBuilder().SetDecalIndex(decalIndex).Build();
					ShowCar();
					// With stock owned, no price is shown and the label stays centered. With zero
					// stock, the price appears, and coin wins over cash when both are set.
					// Example: UseCoin 5000 shows the coin sprite and "5,000".
					if (itemInfo.StackNum > 0)
					{
						decalChangeCostObject.SetActive(false);
						decalChangeLabel.transform.localPosition = decalChangeLabelCenterPos;
					}
					else
					{
						decalChangeCostObject.SetActive(true);
						decalChangeLabel.transform.localPosition = decalChangeLabelRightPos;
						if (itemType.HasUseCoin)
						{
							decalChangeCoinSprite.enabled = true;
							decalChangeCashSprite.enabled = false;
							decalChangeCostLabel.text = itemType.UseCoin.ToString("N0");
						}
						else if (itemType.HasUseCash)
						{
							decalChangeCoinSprite.enabled = false;
							decalChangeCashSprite.enabled = true;
							decalChangeCostLabel.text = itemType.UseCash.ToString("N0");
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Installs a provider that returns a one-element list holding the preview, in single-car mode,
	/// and refreshes the garage. The delegate reads the field when the garage calls it, so it
	/// returns whatever preview the field holds at that time.
	/// </summary>
	void ShowCar()
	{
		CarInGarage carInGarage = MainScene3DObjects.Instance.carInGarage;
		if (carInGarage != null && currentDisplayCar != null)
		{
			Func<List<CarInfo>> currentDisplayCarList = delegate()
			{
				List<CarInfo> list = new List<CarInfo>() { currentDisplayCar };
				return list;
			};
			
			carInGarage.SetGetCarListFunction(currentDisplayCarList);
			carInGarage.multipleMode = false;
			carInGarage.OnUserdataChange();
		}
	}

	void OnClickBack()
	{
		UXAudio.OnBack();
		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
	}

	/// <summary>
	/// The tab is chosen by the button's GameObject name; any other name is ignored.
	/// </summary>
	void OnClickTab(GameObject gameObject)
	{
		if (gameObject.name.Equals("ColorTabButton"))
		{
			SetState(STATE.COLOR);
		}
		else if (gameObject.name.Equals("DecalTabButton"))
		{
			SetState(STATE.DECAL);
		}
		else if (gameObject.name.Equals("PlateTabButton"))
		{
			SetState(STATE.PLATE);
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////

	public void OnUseItemAns(MsgUseItemAns msg)
	{
		// The loading dialog closes whatever the result; the notice appears only for result 1.
		LoadingDialog.Instance.EndLoad();

		if (msg.Result == 1)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_customize_changed"), 1.0f);
		}
	}

	public void OnCustomizeCarAns(MsgCustomizeCarAns msg)
	{
		LoadingDialog.Instance.EndLoad();

		if (msg.Result == 1)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_customize_changed"), 1.0f);
		}
	}

	//////////////////////////////////////////////////////////////////////////////////////

	public void OnChangeColorScrollPage(GameObject cellObject)
	{
		CarCustomizeColorCell carCustomizeColorCell = cellObject.GetComponent<CarCustomizeColorCell>();
		OnSelectColor(carCustomizeColorCell);
	}

	public void OnChangeDecalScrollPage(GameObject cellObject)
	{
		CarCustomizeDecalCell carCustomizeDecalCell = cellObject.GetComponent<CarCustomizeDecalCell>();
		OnSelectDecal(carCustomizeDecalCell);
	}

	/// <summary>
	/// If the preview color equals the stored one, a notice says so. If a color item is in stock, a
	/// confirm popup sends a use-item request. Otherwise a popup names the item that is needed.
	/// </summary>
	void OnClickColorChange()
	{
		if (currentCarID > -1 && currentDisplayCar != null)
		{
			CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);
			S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);
			int colorItemtype = GetColorItemTypeWithGrade(carType.Grade);
			ItemInfo itemInfo = GameData.Instance.GetItemInfoByType(colorItemtype);

			if (carInfo.ColorIndex == currentDisplayCar.ColorIndex)
			{
				PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_customize_already_confirmed"), 1.0f);
			}
			else if (itemInfo != null && itemInfo.StackNum > 0)
			{
				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT,
				                            GameData.Instance.GetGameText("popup_color_confirm_message"),
				                            GameData.Instance.GetGameText("popup_common_ok"),
				                            GameData.Instance.GetGameText("popup_common_cancel"),
				                            (bool bRet) => {
													if (bRet)
													{
														// The lambda reads currentDisplayCar when the player
														// confirms, not when the popup opens. The request
														// carries the item id, the car id and the previewed
														// color index, and a 10-second loading dialog calls
														// NetworkTimeout(false) if it expires.
														Session.Instance.@_.Send(MsgUseItemReq.CreateBuilder().SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid).Build()).AddCarInfo(CarInfo.CreateBuilder().SetCarid(currentCarID).SetColorIndex(currentDisplayCar.ColorIndex).Build()).Build());
														LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {	GameData.Instance.NetworkTimeout(false); });
													}
												});
			}
			else
			{
				// The needed item is again chosen from the car's grade. Its localized name is
				// tinted yellow, and one of two game-text suffixes is chosen by
				// CommonFunction.HasLastCharacter on that name.
				S_Item decalItemType = GameData.Instance.GetItemType(GetColorItemTypeWithGrade(CommonFunction.GetCarGrade(currentDisplayCar)));
				string decalName = CommonFunction.MakeNGUIColorString(GameData.Instance.GetContentText(decalItemType.Name), Color.yellow);
				string postfix = GameData.Instance.GetGameText(CommonFunction.HasLastCharacter(GameData.Instance.GetContentText(decalItemType.Name)) ? "internal_text_3" : "internal_text_4");
				string message = string.Format(GameData.Instance.GetGameText("popup_nocolor_message"), decalName, postfix);

				PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, message, GameData.Instance.GetGameText("popup_common_ok"), null, null);
			}
		}
	}

	void OnClickColorCell(GameObject cellObject)
	{
		// A tap does not change the preview directly; it only re-centers the scroll on the tapped
		// cell.
		colorCenterOnClild.CenterOn(cellObject.transform, true);
	}

	void OnClickCustomDecal()
	{
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.CUSTOM_DECAL);
	}

	/// <summary>
	/// Works on the centered decal cell. An unavailable cell defers to the cell's own handler. If
	/// the decal equals the stored one, a notice is shown. Otherwise the request depends on the
	/// item: no item (the default cell) removes the decal, an owned item is used, and an unowned
	/// item is bought through a money confirm popup.
	/// </summary>
	void OnClickDecalChange()
	{
		if (currentDecalCell != null)
		{
			if (!currentDecalCell.GetIsDecalAvailable())
			{
				currentDecalCell.OnClickNotAvailable();
				return;
			}

			CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);
			ItemInfo itemInfo = currentDecalCell.GetItemInfo();

			if (carInfo.DecalIndex == currentDisplayCar.DecalIndex)
			{
				PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_customize_already_confirmed"), 1.0f);
			}
			else
			{
				if (itemInfo == null)
				{
					PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT,
					                            GameData.Instance.GetGameText("unequip_decal"),
					                            GameData.Instance.GetGameText("popup_common_ok"),
					                            GameData.Instance.GetGameText("popup_common_cancel"),
					                            (bool bRet) => {
														if (bRet)
														{
															// The default cell sends no item, only the car id
															// and the previewed decal index, which is -1 here.
															Session.Instance.@_.Send(MsgUseItemReq.CreateBuilder().AddCarInfo(CarInfo.CreateBuilder().SetCarid(currentCarID).SetDecalIndex(currentDisplayCar.DecalIndex).Build()).Build());
															LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {	GameData.Instance.NetworkTimeout(false); });
														}
													});
				}
				else if (itemInfo.StackNum > 0)
				{
					PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT,
					                            GameData.Instance.GetGameText("popup_decal_confirm_message"),
					                            GameData.Instance.GetGameText("popup_common_ok"),
					                            GameData.Instance.GetGameText("popup_common_cancel"),
					                            (bool bRet) => {
														if (bRet)
														{
															Session.Instance.@_.Send(MsgUseItemReq.CreateBuilder().SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid).Build()).AddCarInfo(CarInfo.CreateBuilder().SetCarid(currentCarID).SetDecalIndex(currentDisplayCar.DecalIndex).Build()).Build());
															LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {	GameData.Instance.NetworkTimeout(false); });
														}
													});
				}
				else
				{
					S_Item itemType = GameData.Instance.GetItemType(itemInfo.Itemtype);
					// Coin is checked first; a cash-only item is priced in CREDIT.
					EnumCost cost = EnumCost.COIN;
					int price = 0;
					if (itemType.HasUseCoin)
					{
						price = itemType.UseCoin;
						cost = EnumCost.COIN;	
					}
					else if (itemType.HasUseCash)
					{
						price = itemType.UseCash;
						cost = EnumCost.CREDIT;	
					}
					PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_decal_confirm_message"), cost, price,
					                              (bool bRet) => {
														if (bRet)
														{
															Session.Instance.@_.Send(MsgUseItemReq.CreateBuilder().SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid).Build()).AddCarInfo(CarInfo.CreateBuilder().SetCarid(currentCarID).SetDecalIndex(currentDisplayCar.DecalIndex).Build()).Build());
															LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {	GameData.Instance.NetworkTimeout(false); });
														}
													});
				}
			}
		}
	}

	void OnClickDecalCell(GameObject cellObject)
	{
		decalCenterOnClild.CenterOn(cellObject.transform, true);
	}

	/// <summary>
	/// Only confirms the price. On OK it swaps in the confirm controls and focuses the input. The
	/// server request is sent later, by OnClickPlateChangeOk.
	/// </summary>
	void OnClickPlateChange()
	{
		PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText("popup_plate_confirm_message"), EnumCost.COIN, plateCost,
		                                                  (bool bRet) => {
		                                                       										if (bRet)
		                                                       										{
                                                                                                       plateChangeButton.SetActive(false);
                                                                                                       plateConfirmObject.SetActive(true);
                                                                                                       OpenKeyBoard();
		                                                       										}
		                                                       									});
	}

	void OnClickPlateChangeAgain()
	{
		OpenKeyBoard();
	}

	public void OnInputText()
	{
		// Each input update rebuilds the preview with the typed plate so the 3D plate follows the
		// text.
		currentDisplayCar = currentDisplayCar.ToBuilder().SetPlateName(plateInput.value).Build();
		ShowCar();
	}

	void OnClickPlateChangeOk()
	{
		// The keyboard closes first on every outcome. The checks run in order: unchanged plate,
		// length, forbidden words, and only then the request.
		CloseKeyBoard();
		CarInfo carInfo = GameData.Instance.GetCarInfo(currentCarID);

		if (carInfo.PlateName == currentDisplayCar.PlateName)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_customize_already_confirmed"), 1.0f);
		}
		else if (currentDisplayCar.PlateName.Length < NickPopup.minLenNick || NickPopup.maxLenNick < currentDisplayCar.PlateName.Length)
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("carplate_popup_type_length"), 1.0f);
		}
		else if (GameData.Instance.IsForbidden(currentDisplayCar.PlateName))
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("nickname_forbidden"), 1.0f);
		}
		else
		{
            // Restores the change button before sending, so the screen is back at its first step
            // while the request is pending.
            plateChangeButton.SetActive(true);
            plateConfirmObject.SetActive(false);
			Session.Instance.@_.Send(MsgCustomizeCarReq.CreateBuilder().AddCarInfo(CarInfo.CreateBuilder().SetCarid(currentCarID).SetPlateName(currentDisplayCar.PlateName).Build()).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () => {	GameData.Instance.NetworkTimeout(false); });
		}
	}

	void OpenKeyBoard()
	{
		// Selecting the input gives it focus, which brings up the device keyboard on touch
		// platforms.
		plateInput.isSelected = true;
	}

	void CloseKeyBoard()
	{
		// Also calls DisableNavUI before dropping the input's focus.
		GameData.Instance.DisableNavUI();
		plateInput.isSelected = false;
	}
}
