using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's garage: one GarageCell per owned car, sortable, with an upgrade stage that puts a
/// target and a source car side by side, and a car-select mode used by the race setting window.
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
	}

	[SerializeField] private Transform cellRoot;
	[SerializeField] private int cellsPerRow = 4;
	[SerializeField] private float cellWidth = 250f;
	[SerializeField] private float cellHeight = 170f;
	[SerializeField] private GameObject garageObject;
	[SerializeField] private GameObject upgradeObject;
	[SerializeField] private CarUpgradeInfo upgradeTargetInfo;
	[SerializeField] private CarUpgradeInfo upgradeSourceInfo;

	private List<GarageCell> cellList = new List<GarageCell>();
	private STAGE stage = STAGE.GARAGE;
	private SORTTYPE sortType = SORTTYPE.GAINTIME;
	private GarageCell selectedCell;

	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");
		MakeCells();
		SetStage(STAGE.GARAGE);
		yield return null;
	}

	public override void Exit()
	{
		DestroyCells();
	}

	public override void OnClickAndroidBackButton()
	{
		OnClickBack();
	}

	private void OnClickBack()
	{
		// The upgrade stage and car select mode step back to the plain garage first.
		if (stage != STAGE.GARAGE)
		{
			SetStage(STAGE.GARAGE);
			return;
		}

		UXAudio.OnBack();
		MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
	}

	public void SetStage(STAGE _stage)
	{
		stage = _stage;

		if (garageObject != null)
			garageObject.SetActive(stage != STAGE.UPGRADE);
		if (upgradeObject != null)
			upgradeObject.SetActive(stage == STAGE.UPGRADE);

		if (stage == STAGE.UPGRADE)
		{
			if (upgradeTargetInfo != null)
			{
				upgradeTargetInfo.SetType(CarUpgradeInfo.TYPE.UPGRADE_TARGET);
				upgradeTargetInfo.SetCarInfo(selectedCell != null ? selectedCell.GetCarInfo() : null,
					selectedCell != null ? selectedCell.GetCarTexture() : null);
			}
			if (upgradeSourceInfo != null)
			{
				upgradeSourceInfo.SetType(CarUpgradeInfo.TYPE.UPGRADE_SOURCE);
				upgradeSourceInfo.SetCarInfo(null, null);
			}
		}
		else
		{
			SelectCell(null);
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

	private void MakeCells()
	{
		DestroyCells();

		if (cellRoot == null || GameData.Instance.user == null)
			return;

		foreach (CarInfo carInfo in GameData.Instance.user.Cars.CarInfoList)
		{
			GameObject cellObject = Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/GarageCell")) as GameObject;
			if (cellObject == null)
				continue;

			cellObject.transform.parent = cellRoot;
			cellObject.transform.localScale = Vector3.one;
			GarageCell cell = cellObject.GetComponent<GarageCell>();
			cell.garage = this;
			cell.functionName = "OnClickCell";
			cell.SetCellType(GarageCell.CELLTYPE.NORMAL);
			cell.SetData(carInfo);
			cellList.Add(cell);
		}

		SetSortType(sortType);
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

	private void SelectCell(GarageCell cell)
	{
		selectedCell = cell;
		foreach (GarageCell c in cellList)
			c.SelectCell(c == cell, GarageCell.SELECTTYPE.LARGE);
	}

	/// <summary>
	/// Sent by GarageCell. In the upgrade stage the first pick is the target, the next the source.
	/// </summary>
	private void OnClickCell(GarageCell cell)
	{
		if (stage == STAGE.UPGRADE && selectedCell != null && cell != selectedCell)
		{
			if (upgradeSourceInfo != null)
				upgradeSourceInfo.SetCarInfo(cell.GetCarInfo(), cell.GetCarTexture());
			return;
		}

		SelectCell(cell);
	}

	private void OnClickUpgrade()
	{
		if (selectedCell != null)
			SetStage(STAGE.UPGRADE);
	}

	public void OnMsgUpgradeInfoAns(MsgUpgradeInfoAns msg)
	{
		if (upgradeTargetInfo != null)
			upgradeTargetInfo.SetUpgradeInfo(msg);
	}

	/// <summary>
	/// Shows the level and performance change of the target car, then rebuilds the garage, where
	/// the source car is gone.
	/// </summary>
	public void OnMsgUpgradeCarAns(MsgUpgradeCarAns msg)
	{
		CarInfo targetCar = upgradeTargetInfo != null ? upgradeTargetInfo.GetCarInfo() : null;
		CarInfo sourceCar = upgradeSourceInfo != null ? upgradeSourceInfo.GetCarInfo() : null;
		CarInfo resultCar = msg.ResultCarInfo;

		if (targetCar != null && resultCar != null)
		{
			CarUpgradeResult.ShowUpgradeResult(msg, resultCar.UpgradeLevel > targetCar.UpgradeLevel,
				targetCar.UpgradeLevel, resultCar.UpgradeLevel,
				CommonFunction.CalculatePerformance(targetCar.Attributes), CommonFunction.CalculatePerformance(resultCar.Attributes),
				targetCar.CarExp, resultCar.CarExp, targetCar, sourceCar, (b) => SetStage(STAGE.GARAGE));
		}

		MakeCells();
	}

	public void OnMsgCombineCarAns(MsgCombineCarAns msg)
	{
		MakeCells();
		SetStage(STAGE.GARAGE);

		foreach (GarageCell cell in cellList)
		{
			if (cell.GetCarInfo() != null && msg.ResultCarInfo != null && cell.GetCarInfo().Carid == msg.ResultCarInfo.Carid)
			{
				SelectCell(cell);
				break;
			}
		}
	}
}
