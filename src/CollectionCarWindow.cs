/*
 * Builds and shows a six-tab car collection grid, one tab per car grade, with an owned count on
 * each tab and a showroom view for a chosen car. SetData clears any old cells and creates one cell
 * for each shown car in the car table, filing it under tab 6 minus its grade. It then sorts and
 * lays out each tab and writes that tab's owned/total label. SetState switches the visible tab and
 * restarts LoadCellImage, which loads that tab's cell images one after another on the SSCollection
 * passed to SetData, so SetData must run before a tab is chosen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionCarWindow : MonoBehaviour
{	
	[SerializeField]
	private GameObject[] onTab = null;
	[SerializeField]
	private UILabel[] onNumLabel = null;
	[SerializeField]
	private GameObject[] offTab = null;
	
	[SerializeField]
	private GameObject[] scrollObject = null;
	[SerializeField]
	private UIScrollView[] scrollView = null;
	[SerializeField]
	private GameObject[] starGrade = null;
	
	/// <summary>
	/// Index of the visible tab, 0 to 5. The value -1 means no tab is shown, which forces the next
	/// SetState to reapply every tab.
	/// </summary>
	private int tabIndex = -1;
	/// <summary>
	/// Six lists indexed by 6 minus the car grade, so grade 6 cars sit in list 0 and grade 1 cars
	/// in list 5. The array is null until SetData runs and again after Exit.
	/// </summary>
	private List<CollectionCarCell>[] cellList = null;
	
	SSCollection ssCollection = null;

	private CarInGarage carInGarage = null;
	/// <summary>
	/// The delegate in SetCarList returns this same list object, so clearing and refilling it
	/// changes what the garage reads.
	/// </summary>
	private List<CarInfo> carInfoList = new List<CarInfo>();

	
	private void	Start()
	{
		carInGarage = MainScene3DObjects.Instance.carInGarage;
	}
	
	public void		ActivateWindow(bool activate)
	{
		gameObject.SetActive(activate);
		if (!activate)
		{
			tabIndex = -1;
		}
	}
	
	public void		ReloadImage()
	{
		// StopCoroutine by name only stops coroutines that were started by name, hence the string
		// form. The per-cell loads run on ssCollection and are not stopped by this call.
		StopCoroutine("LoadCellImage");
		StartCoroutine("LoadCellImage");
	}
	
	public void		RePaint()
	{
		if (gameObject.activeSelf)
		{
			// SetState does nothing when tab 0 is already shown, so the explicit reset below still
			// returns the scroll to its start.
			SetState(0);
			scrollView[tabIndex].ResetPosition();
		}
	}
	public void		OnUserdataChange()
	{
		// nothing to do
	}
	
	public void		SetData(SSCollection _ssCollection)
	{
		ssCollection = _ssCollection;
		
		if (cellList != null)
		{
			for (int i = 0; i < cellList.Length; ++i)
			{
				DestroyCells(i);
			}
			cellList = null;
		}
		cellList = new List<CollectionCarCell>[6];
		for (int i = 0; i < cellList.Length; ++i)
		{
			cellList[i] = new List<CollectionCarCell>();
		}
		
		S_Cars table = GameData.Instance.GetCars();
		for (int i = 0; i < table.CarCount; ++i)
		{
			S_Car sCar = table.GetCar(i);
			// Cars with CarCollectionShow of 0 get no cell and are left out of the tab counts.
			if (sCar.CarCollectionShow == 0)
			{
				continue;
			}
			GameObject go = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Main/CollectionCarCell")) as GameObject;
			go.name = string.Format("CollectionCarCell [{0}] {1}", sCar.Grade, i);
			// Grade must be 1 to 6. For example, grade 4 goes to scroll view 2 and list 2, which
			// is the tab OnClickTab4 selects.
			go.transform.parent = scrollView[6 - sCar.Grade].transform;
			go.transform.localScale = Vector3.one;
			
			CollectionCarCell cell = go.GetComponent<CollectionCarCell>();
			cell.SetData(this, sCar);
			cellList[6 - sCar.Grade].Add(cell);
		}
		for (int i = 0; i < cellList.Length; ++i)
		{
			cellList[i].Sort((CollectionCarCell a, CollectionCarCell b) =>
			{
				// Sorts descending by Cartype.
				return b.GetCarInfo().Cartype.CompareTo(a.GetCarInfo().Cartype);
			});
			int cnt = 0;
			for (int j = 0; j < cellList[i].Count; ++j)
			{
				int x = (int)(j % 3);
				int y = (int)(j / 3);
				
				CollectionCarCell cell = cellList[i][j];
				GameObject go = cell.gameObject;
				// Three-column grid. Cell 4 gives x=1 and y=1, so its position is (2, -37); each
				// row sits 197 lower than the one before.
				go.transform.localPosition = new Vector3(x * 340.0f - 338.0f, y * -197.0f + 160.0f, 0.0f);
				if (cell.HsaCar())
				{
					++cnt;
				}
			}
			// The label reads owned/total, for example (2/5) when two of five cells report a car.
			onNumLabel[i].text = "(" + cnt + "/" + cellList[i].Count + ")";
			scrollView[i].ResetPosition();
		}
	}
	
	void		SetState(int _index)
	{
		if (tabIndex != _index)
		{
			tabIndex = _index;
			for (int i = 0; i < 6; ++i)
			{
				if (i == tabIndex)
				{
					onTab[i].SetActive(true);
					offTab[i].SetActive(false);
					scrollObject[i].SetActive(true);
					onNumLabel[i].gameObject.SetActive(true);
					Vector3	temp = starGrade[i].transform.localPosition;
					temp.y = 14.0f;
					starGrade[i].transform.localPosition = temp;
				}
				else
				{
					offTab[i].SetActive(true);
					onTab[i].SetActive(false);
					scrollObject[i].SetActive(false);
					onNumLabel[i].gameObject.SetActive(false);
					Vector3	temp = starGrade[i].transform.localPosition;
					temp.y = -8.0f;
					starGrade[i].transform.localPosition = temp;
				}
			}
			scrollView[tabIndex].ResetPosition();
			StopCoroutine("LoadCellImage");
			StartCoroutine("LoadCellImage");
		}
	}
	
	
	public IEnumerator	LoadCellImage()
	{
		// Ends at once when SetData has not run or Exit has cleared the lists.
		if (cellList == null || cellList[tabIndex] == null)
		{
			yield break;
		}
		List<CollectionCarCell> cells = cellList[tabIndex];
		for (int i = 0; i < cells.Count; ++i)
		{
			CollectionCarCell cell = cells[i];
			// Waits for each cell's load before starting the next, so images fill in one at a time
			// in sorted order.
			yield return ssCollection.StartCoroutine(cell.ILoadCellImage(ssCollection));
		}
	}
	
	public void		Exit()
	{
		if (cellList != null)
		{
			for (int i = 0; i < cellList.Length; ++i)
			{
				DestroyCells(i);
			}
			cellList = null;
		}
	}
	private void	DestroyCells(int _index)
	{
		if (cellList[_index] != null)
		{
			foreach (CollectionCarCell cell in cellList[_index])
			{
				GameObject.Destroy(cell.gameObject);
			}
			cellList[_index].Clear();
			// Nulled so a repeated DestroyCells on the same index skips it.
			cellList[_index] = null;
		}
	}
	
	public void	OnClickTab6()
	{
		SetState(0);
	}
	
	public void	OnClickTab5()
	{
		SetState(1);
	}

	public void	OnClickTab4()
	{
		SetState(2);
	}
	
	public void	OnClickTab3()
	{
		SetState(3);
	}
	
	public void	OnClickTab2()
	{
		SetState(4);
	}
	
	public void	OnClickTab1()
	{
		SetState(5);
	}

	
	// Show Room
	public void		SetShowRoom(S_Car sCar)
	{
		SetCarList( sCar );

		ssCollection.gameObject.SetActive(false);
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.WHITESPACE);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
		MainScene3DObjects.Instance.myCarCamera.SetCameraMoveEnable(true);
		MainScene3DObjects.Instance.myCarCamera.SetCameraPosType(MyCarCamera.POSTYPE.POS_SHOWROOM_FOCUS, 0.2f, 60.0f);
		PopupManager.GetInstance().AddCollectionDetailPopup(ssCollection, sCar);
	}
	void SetCarList(S_Car sCar)
		{
		CarInfo.Builder carBuilder = CarInfo.CreateBuilder();
		// The car table Id becomes the car type, and its SpecifyColor becomes the color index.
		carBuilder.SetCartype( sCar.Id );
		carBuilder.SetColorIndex( sCar.SpecifyColor );
		CarInfo carInfo = carBuilder.Build();

		carInfoList.Clear();
		carInfoList.Add(carInfo);

		// carInGarage is read in Start, so this block is skipped if it is called before Start has
		// run or if the scene has no garage object.
		if ( carInGarage != null )
		{
			carInGarage.gameObject.SetActive(true);
			System.Func<List<CarInfo>> f = delegate()
			{
				return carInfoList;
			};
			carInGarage.SetGetCarListFunction(f);
			// Single-car mode, since the list holds only the chosen car.
			carInGarage.multipleMode = false;
			carInGarage.OnUserdataChange();
		}
	}
}
