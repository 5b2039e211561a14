using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's garage: one GarageCell per owned car, then the empty slots and the slot-expand cell,
/// sortable, the selected car standing in the 3D garage and the passenger in the girl window. The
/// upgrade and combine stages put a target and a source car side by side, the multi-sell and
/// disassemble stages tick cars on their cells, and a car-select mode serves the race setting window.
/// </summary>
public class SSMyGarage : SubScene
{
	public enum SORTTYPE
	{
		GAINTIME,
		GRADE,
		PERFORMANCE,
		LEVEL,
	}

	public enum STAGE
	{
		GARAGE,
		CAR_SELECT,
		UPGRADE,
		COMBINE,
		MULTI_SELL,
		DISASSEMBLE,
	}

	/// <summary>A car of this grade or higher is asked about once more before it is sold.</summary>
	private const int RARE_CAR_GRADE = 3;

	[SerializeField] private Transform cellRoot;
	[SerializeField] private int cellsPerRow = 4;
	[SerializeField] private float cellWidth = 250f;
	[SerializeField] private float cellHeight = 170f;
	[SerializeField] private GameObject garageObject;
	[SerializeField] private GameObject upgradeObject;
	[SerializeField] private CarUpgradeInfo upgradeTargetInfo;
	[SerializeField] private CarUpgradeInfo upgradeSourceInfo;
	[SerializeField] private GirlWindow girlWindow;

	private List<GarageCell> cellList = new List<GarageCell>();
	private STAGE stage = STAGE.GARAGE;
	private SORTTYPE sortType = SORTTYPE.GAINTIME;
	private GarageCell selectedCell;

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.WHITESPACE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");
		// The answers that change the cars come back through these; Exit lets them go.
		GameEvent.Instance.onUserdataChange += OnUserdataChange;
		GameEvent.onDisassembleCarAns += OnDisassembleCarAns;
		MakeCells();
		SetStage(STAGE.GARAGE);
		SelectCell(cellList.Find(c => c.GetCarInfo() != null && c.GetCarInfo().Carid == GameData.Instance.user.UserInfo.Currentcar));
		SetGirl();
		yield return null;
	}

	public override void Exit()
	{
		GameEvent.Instance.onUserdataChange -= OnUserdataChange;
		GameEvent.onDisassembleCarAns -= OnDisassembleCarAns;
		DestroyCells();

		// The 3D garage goes back to the car in use.
		CarInGarage carInGarage = MainScene3DObjects.Instance.carInGarage;
		if (carInGarage != null)
		{
			carInGarage.SetGetCarListFunction(null);
			carInGarage.OnUserdataChange();
		}
	}

	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	private void OnClickBack()
	{
		// The other stages and car select mode step back to the plain garage first.
		if (stage != STAGE.GARAGE)
		{
			SetStage(STAGE.GARAGE);
			return;
		}

		UXAudio.OnBack();
		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// The cells show the cars again from the user data, the same car staying selected.
	/// </summary>
	private void OnUserdataChange()
	{
		int selectedCarID = selectedCell != null && selectedCell.GetCarInfo() != null ? selectedCell.GetCarInfo().Carid : -1;
		MakeCells();
		SelectCell(cellList.Find(c => c.GetCarInfo() != null && c.GetCarInfo().Carid == selectedCarID));
		SetStage(stage);
		SetGirl();
	}

	private void OnDisassembleCarAns(MsgDisassembleCarAns msg)
	{
		SetStage(STAGE.GARAGE);
		OnUserdataChange();
	}

	public void SetStage(STAGE _stage)
	{
		stage = _stage;
		bool pairStage = (stage == STAGE.UPGRADE || stage == STAGE.COMBINE);

		if (garageObject != null)
			garageObject.SetActive(!pairStage);
		if (upgradeObject != null)
			upgradeObject.SetActive(pairStage);
		upgradeTargetInfo.gameObject.SetActive(pairStage);
		upgradeSourceInfo.gameObject.SetActive(pairStage);

		// Cars are ticked for selling or taking apart on their cells.
		foreach (GarageCell cell in cellList)
		{
			if (cell.GetCellType() != GarageCell.CELLTYPE.NORMAL)
				continue;
			cell.ShowChecker(stage == STAGE.MULTI_SELL || stage == STAGE.DISASSEMBLE);
			cell.ShowDisassembleInfo(stage == STAGE.DISASSEMBLE);
		}

		if (pairStage)
		{
			upgradeTargetInfo.SetType(stage == STAGE.UPGRADE ? CarUpgradeInfo.TYPE.UPGRADE_TARGET : CarUpgradeInfo.TYPE.COMBINE_TARGET);
			upgradeTargetInfo.SetCarInfo(selectedCell != null ? selectedCell.GetCarInfo() : null,
				selectedCell != null ? selectedCell.GetCarTexture() : null);
			upgradeSourceInfo.SetType(stage == STAGE.UPGRADE ? CarUpgradeInfo.TYPE.UPGRADE_SOURCE : CarUpgradeInfo.TYPE.COMBINE_SOURCE);
			upgradeSourceInfo.SetCarInfo(null, null);
		}
	}

	/// <summary>
	/// Cell clicks now pick a car for the race setting window; GarageCell reads the saved setting
	/// and hands the choice back itself.
	/// </summary>
	public void SetCarSelectMode()
	{
		SetStage(STAGE.CAR_SELECT);
	}

	public void SetSortType(SORTTYPE _sortType)
	{
		sortType = _sortType;
		foreach (GarageCell cell in cellList)
			cell.SetSortType(sortType);

		// Highest value first; gain time keeps the newest car in front.
		cellList.Sort((a, b) => GetSortValue(b).CompareTo(GetSortValue(a)));
		// Rows of cellsPerRow, left to right, top to bottom.
		for (int i = 0; i < cellList.Count; i++)
			cellList[i].transform.localPosition = new Vector3((i % cellsPerRow) * cellWidth, -(i / cellsPerRow) * cellHeight, 0f);
	}

	private int GetSortValue(GarageCell cell)
	{
		switch (sortType)
		{
		case SORTTYPE.GRADE: return cell.GetSortValueGrade();
		case SORTTYPE.PERFORMANCE: return cell.GetSortValuePerformance();
		case SORTTYPE.LEVEL: return cell.GetSortValueLevel();
		default: return cell.GetSortValueGaintime();
		}
	}

	/// <summary>
	/// A cell for each car, named by its car ID, an empty cell for each free slot of the garage
	/// and the cell that expands it.
	/// </summary>
	private void MakeCells()
	{
		DestroyCells();

		if (cellRoot == null || GameData.Instance.user == null)
			return;

		foreach (CarInfo carInfo in GameData.Instance.user.Cars.CarInfoList)
			AddCell(GarageCell.CELLTYPE.NORMAL, carInfo.Carid.ToString()).SetData(carInfo);
		for (int i = GameData.Instance.GetNumGarageEmptySlot(); i > 0; i--)
			AddCell(GarageCell.CELLTYPE.EMPTY, "Empty");
		AddCell(GarageCell.CELLTYPE.SLOT_EXPAND, "SlotExpand");

		SetSortType(sortType);
	}

	private GarageCell AddCell(GarageCell.CELLTYPE cellType, string cellName)
	{
		GameObject cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/GarageCell")) as GameObject;
		cellObject.name = cellName;
		cellObject.transform.parent = cellRoot;
		cellObject.transform.localScale = Vector3.one;
		GarageCell cell = cellObject.GetComponent<GarageCell>();
		cell.garage = this;
		cell.functionName = "OnClickCell";
		cell.SetCellType(cellType);
		cellList.Add(cell);
		return cell;
	}

	private void DestroyCells()
	{
		foreach (GarageCell cell in cellList)
		{
			if (cell != null)
				Destroy(cell.gameObject);
		}
		cellList.Clear();
		selectedCell = null;
	}

	/// <summary>
	/// The selected car stands in the 3D garage.
	/// </summary>
	private void SelectCell(GarageCell cell)
	{
		selectedCell = cell;
		foreach (GarageCell c in cellList)
			c.SelectCell(c == cell, GarageCell.SELECTTYPE.LARGE);

		CarInGarage carInGarage = MainScene3DObjects.Instance.carInGarage;
		if (carInGarage != null && cell != null)
		{
			CarInfo carInfo = cell.GetCarInfo();
			carInGarage.SetGetCarListFunction(() => new List<CarInfo>() { carInfo });
			carInGarage.OnUserdataChange();
		}
	}

	private void SetGirl()
	{
		int passenger = GameData.Instance.user.UserInfo.PassengerGirl;
		StartCoroutine(girlWindow.LoadGirl(GameData.Instance.GetMyGirlInfo(passenger), GameData.Instance.GetSGirlInfo(passenger)));
	}

	/// <summary>
	/// Sent by GarageCell. In the upgrade and combine stages the selected car is the target and the
	/// car clicked next the source; in the tick stages the cell has ticked itself.
	/// </summary>
	private void OnClickCell(GarageCell cell)
	{
		switch (stage)
		{
		case STAGE.MULTI_SELL:
		case STAGE.DISASSEMBLE:
			return;
		case STAGE.UPGRADE:
		case STAGE.COMBINE:
			if (selectedCell != null && cell != selectedCell && cell.GetCarInfo() != null)
			{
				upgradeSourceInfo.SetCarInfo(cell.GetCarInfo(), cell.GetCarTexture());
				if (stage == STAGE.UPGRADE)
					Send(MsgUpgradeInfoReq.CreateBuilder().SetTargetCarid(selectedCell.GetCarInfo().Carid).SetSourceCarid(cell.GetCarInfo().Carid).Build());
			}
			return;
		}

		if (cell.GetCellType() == GarageCell.CELLTYPE.SLOT_EXPAND)
			ExpandSlot();
		else
			SelectCell(cell);
	}

	private void Send(Google.ProtocolBuffers.IMessageLite msg)
	{
		Session.Instance._.Send(msg);
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}

	/// <summary>
	/// Slot type 2 is the garage; the confirm popup checks the cash.
	/// </summary>
	private void ExpandSlot()
	{
		int cash = (int)GameData.Instance.GetVConst("garageSlotExpandCash");
		string text = string.Format(GameData.Instance.GetGameText("popup_slot_expand_text"), GameData.Instance.GetVConst("stepGarageSlot").ToString());
		PopupManager.GetInstance().AddMoneyUseConfirmPopup(text, EnumCost.CASH, cash, (bool bRet) => {
			if (bRet)
				Send(MsgExpandSlotReq.CreateBuilder().SetSlotType(2).Build());
		});
	}

	private void OnClickUpgrade()
	{
		if (selectedCell != null)
			SetStage(STAGE.UPGRADE);
	}

	/// <summary>
	/// The combination popup tells what combining does, until the player ticks it away.
	/// </summary>
	private void OnClickCombine()
	{
		if (selectedCell == null)
			return;

		SetStage(STAGE.COMBINE);
		if (PlayerPrefs.GetString("NotReviewing") != "NotReviewing")
			PopupManager.GetInstance().AddCombinationPopup(true);
	}

	/// <summary>
	/// Upgrades or combines the target with the source for coin by the target's grade; the confirm
	/// popup checks the coin.
	/// </summary>
	private void OnClickStart()
	{
		CarInfo targetCar = upgradeTargetInfo.GetCarInfo();
		CarInfo sourceCar = upgradeSourceInfo.GetCarInfo();
		if (targetCar == null || sourceCar == null)
			return;

		bool upgrade = (stage == STAGE.UPGRADE);
		int coin = (int)GameData.Instance.GetVConst(upgrade ? "carUpgradeCoin" : "carCombineCoin") * CommonFunction.GetCarGrade(targetCar);
		PopupManager.GetInstance().AddMoneyUseConfirmPopup(GameData.Instance.GetGameText(upgrade ? "upgrade_source_car" : "combine_source_car"), EnumCost.COIN, coin, (bool bRet) => {
			if (!bRet)
				return;
			if (upgrade)
				Send(MsgUpgradeCarReq.CreateBuilder().SetTargetCarid(targetCar.Carid).SetSourceCarid(sourceCar.Carid).Build());
			else
				Send(MsgCombineCarReq.CreateBuilder().SetTargetCarid(targetCar.Carid).SetSourceCarid(sourceCar.Carid).Build());
		});
	}

	private void OnClickLock()
	{
		if (selectedCell != null && selectedCell.GetCarInfo() != null)
			Send(MsgLockCarReq.CreateBuilder().SetCarInfo(CarInfo.CreateBuilder().SetCarid(selectedCell.GetCarInfo().Carid).SetIsLocked(!selectedCell.GetCarInfo().IsLocked).Build()).Build());
	}

	private void OnClickShowroom()
	{
		UXAudio.OnGo();
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.SHOWROOM, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, SSShowroomParam.MakeParam(true, GameData.Instance.GetPlayerVisitInfo()));
	}

	private void OnClickCustomize()
	{
		if (selectedCell == null || selectedCell.GetCarInfo() == null)
			return;

		GameData.Instance.customizeCarID = selectedCell.GetCarInfo().Carid;
		MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.CAR_CUSTOMIZE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	/// <summary>
	/// The first press of a tick stage's button enters the stage (null); the second leaves it with
	/// the cars ticked on their cells.
	/// </summary>
	private List<CarInfo> TickedCars(STAGE tickStage)
	{
		if (stage != tickStage)
		{
			SetStage(tickStage);
			return null;
		}

		List<CarInfo> cars = new List<CarInfo>();
		foreach (GarageCell cell in cellList)
		{
			if (cell.GetCellType() == GarageCell.CELLTYPE.NORMAL && cell.IsMultiSellCheckedSlot())
				cars.Add(cell.GetCarInfo());
		}
		SetStage(STAGE.GARAGE);
		return cars;
	}

	/// <summary>
	/// Sells the ticked cars for the sell price of their items; a rare car among them is asked
	/// about first.
	/// </summary>
	private void OnClickMultiSell()
	{
		List<CarInfo> cars = TickedCars(STAGE.MULTI_SELL);
		if (cars == null || cars.Count == 0)
			return;

		int price = 0;
		int rareGrade = 0;
		MsgSellCarReq.Builder req = MsgSellCarReq.CreateBuilder();
		foreach (CarInfo carInfo in cars)
		{
			S_Item sItem = GameData.Instance.GetItemType(carInfo.Cartype);
			price += (sItem != null) ? sItem.SellPrice : 0;
			rareGrade = Mathf.Max(rareGrade, CommonFunction.GetCarGrade(carInfo));
			// One car is sold alone, several together.
			if (cars.Count == 1)
				req.SetCarInfo(carInfo);
			else
				req.AddMultiCarInfo(carInfo);
		}

		System.Action sell = () => PopupManager.GetInstance().AddMultiSellPopup(price, GameData.Instance.GetGameText("multisell_popup_title"),
			GameData.Instance.GetGameText("multisell_popup_desc"), (bool ok) => Send(req.Build()));
		if (rareGrade >= RARE_CAR_GRADE)
			PopupManager.GetInstance().AddSellRareCarWarningPopup(GameData.Instance.GetGameText("would_you_wanna_sell"), SellRareCarWarningPopup.ICONTYPE.ALERT, rareGrade,
				GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), (bool ok) => { if (ok) sell(); });
		else
			sell();
	}

	/// <summary>
	/// Takes the ticked cars apart for their cores.
	/// </summary>
	private void OnClickDisassemble()
	{
		List<CarInfo> cars = TickedCars(STAGE.DISASSEMBLE);
		if (cars == null || cars.Count == 0)
			return;

		MsgDisassembleCarReq.Builder req = MsgDisassembleCarReq.CreateBuilder();
		foreach (CarInfo carInfo in cars)
			req.AddCarID(carInfo.Carid);

		PopupManager.GetInstance().AddCommonPopup(null, CommonPopup.ICONTYPE.ALERT, GameData.Instance.GetGameText("disassemble_car_buy_core"),
			GameData.Instance.GetGameText("popup_common_ok"), GameData.Instance.GetGameText("popup_common_cancel"), (bool ok) => {
				if (ok)
					Send(req.Build());
			});
	}

	public void OnMsgUpgradeInfoAns(MsgUpgradeInfoAns msg)
	{
		upgradeSourceInfo.SetUpgradeInfo(msg);
	}

	/// <summary>
	/// The source car is used up and the target takes its new level; the result window shows the
	/// level and performance change, then the garage comes back with the target selected.
	/// </summary>
	public void OnMsgUpgradeCarAns(MsgUpgradeCarAns msg)
	{
		CarInfo targetCar = upgradeTargetInfo.GetCarInfo();
		CarInfo sourceCar = upgradeSourceInfo.GetCarInfo();
		if (!msg.HasResultCarInfo || targetCar == null || sourceCar == null)
			return;

		CarInfo resultCar = msg.ResultCarInfo;
		RemoveCar(sourceCar);
		GameData.Instance.SetCarInfo(resultCar, true);
		upgradeSourceInfo.SetCarInfo(null, null);

		CarUpgradeResult.ShowUpgradeResult(msg, resultCar.UpgradeLevel > targetCar.UpgradeLevel,
			targetCar.UpgradeLevel, resultCar.UpgradeLevel,
			CommonFunction.CalculatePerformance(targetCar.Attributes), CommonFunction.CalculatePerformance(resultCar.Attributes),
			targetCar.CarExp, resultCar.CarExp, targetCar, sourceCar, (b) => SetStage(STAGE.GARAGE));
	}

	/// <summary>
	/// Plays the combination of the two cars into the result, which stays selected; the source car
	/// is used up.
	/// </summary>
	public void OnMsgCombineCarAns(MsgCombineCarAns msg)
	{
		CarInfo targetCar = upgradeTargetInfo.GetCarInfo();
		CarInfo sourceCar = upgradeSourceInfo.GetCarInfo();
		if (!msg.HasResultCarInfo || targetCar == null || sourceCar == null)
			return;

		RemoveCar(sourceCar);
		GameData.Instance.SetCarInfo(msg.ResultCarInfo, true);
		EffectManager.Instance.CombinationEffectStart(targetCar, sourceCar, msg.ResultCarInfo, null).SetResultPopupData(msg);

		MakeCells();
		SetStage(STAGE.GARAGE);

		foreach (GarageCell cell in cellList)
		{
			if (cell.GetCarInfo() != null && cell.GetCarInfo().Carid == msg.ResultCarInfo.Carid)
			{
				SelectCell(cell);
				break;
			}
		}
	}

	private void RemoveCar(CarInfo carInfo)
	{
		Cars.Builder cars = GameData.Instance.user.Cars.ToBuilder();
		cars.CarInfoList.Remove(GameData.Instance.GetCarInfo(carInfo.Carid));
		GameData.Instance.user = GameData.Instance.user.ToBuilder().SetCars(cars.Build()).Build();
		GameData.Instance.RehashItemInfo();
	}
}
