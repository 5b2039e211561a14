/*
 * Displays a friend's name, level, car, main girl and visit items from the public finfo field,
 * which must be set before Enter runs. Enter fills the labels and builds the girl if there is one.
 * It then points the shared CarInGarage object at a list that holds only the friend's car. Exit
 * undoes that car override, destroys the girl built in Enter and restores the MAIN announcement
 * filter.
 */
using UnityEngine;
using System.Collections;

public class SSFriendGarage : SubScene
{
	public FriendInfo finfo;
	
	public UILabel labelD;
	public UILabel labeLevel;
	
	public UILabel labeCarname;
	public UILabel labeUpgradeLv;
	public UILabel labeAbilityNum;
	public UILabel labeAbilityDetail;
	public UISprite[] partsTextureBGArray;
	public UITexture[] partsTextureArray;

	private static SSFriendGarage  instance = null;
	public static SSFriendGarage Instance
	{
		get { return SSFriendGarage.instance; }
	}
	
	private void Awake()
	{
		instance = this;	
	}
	
	private void OnDestroy()
	{
		instance = null;
	}

	public override IEnumerator InitSubScene()
	{
		yield return null;
	}
	
	private void UpdateCarInfo(CarInfo cInfo)
	{
		S_Car carType = GameData.Instance.GetCarType( cInfo.Cartype );
		
		labeCarname.text = carType.ModelHigh;
		
		labeUpgradeLv.text = "C Lv." + cInfo.UpgradeLevel;
		labeAbilityNum.text = "Pt." + CommonFunction.CalculatePerformance( cInfo.Attributes );
		
		labeAbilityDetail.text = "Detailed...";
	}
	
	
	
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
        MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);

		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton( this.gameObject, "OnClickPrev");
		
		labelD.text = finfo.Charname;
		labeLevel.text = "Lv." + finfo.Charlevel;
		
		UpdateCarInfo(finfo.CarInfo);
		
		if(finfo.HasMainGirl)
		{
			// Enter waits until the girl is built. The callback keeps her object in girlObject so
			// that Exit can destroy it.
			yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(
				finfo.MainGirl,  
				GameData.Instance.GetMyGirlInfo(finfo.MainGirl), 
				null,
				transform,
				false,
				false,
				delegate(UIGirl _uiGirl) {					
					girlObject = _uiGirl.gameObject;
					_uiGirl.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    _uiGirl.transform.localPosition = new Vector3(320f, -225f, 0.0f);
    }));
		}

		// All four slots are hidden first, so slots shown for an earlier friend do not stay
		// visible; both arrays need at least four entries.
		for(int i = 0; i < 4; ++i)
		{
			partsTextureBGArray[i].enabled = false;	
			partsTextureArray[i].gameObject.SetActive(false);			
		}
		if (finfo.HasVisit)
		{
			VisitInfo visit = finfo.Visit;
			for (int i = 0; i < visit.ItemInfoCount; ++i)
			{
				ItemInfo pInfo = visit.GetItemInfo(i);
				// Null and ITEM_NONE items leave their slot hidden, and the slot index follows the
				// item index, so items [A, NONE, B] show slots 0 and 2. The visit may hold at most
				// four items.
				if (null == pInfo || (int)ItemInfo.Types.ItemType.ITEM_NONE == pInfo.Itemtype) { continue; }

                partsTextureBGArray[i].enabled = true;
				partsTextureArray[i].gameObject.SetActive(true);
				partsTextureArray[i].mainTexture = GameData.Instance.GetItemTexture(pInfo);
			}
		}
		
        // The lookup is cached, and GameObject.Find returns only active objects, so the field
        // stays null if the garage object is inactive at this point.
        if (null == CarInGarage)
        {
            CarInGarage = GameObject.Find("CarInGarage");
        }
		if(CarInGarage)
		{
			CarInGarage.SetActive(true);
			CarInGarage carInGarageComponent = CarInGarage.GetComponent<CarInGarage>();
			System.Func<System.Collections.Generic.List<CarInfo>> GetCarListFunction = () => {
				return new System.Collections.Generic.List<CarInfo>() { finfo.CarInfo};
			};
			carInGarageComponent.SetGetCarListFunction(GetCarListFunction);
			carInGarageComponent.multipleMode = true;
			// The list function and multipleMode are set first, so that this call applies them.
			carInGarageComponent.OnUserdataChange();
		}
		yield return null;
	}
	
	public override IEnumerator OnFinishSceneTransition()
	{
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.FRIEND);
		yield return null;
	}
	
	public override void Exit()
	{		
        // Exit reverses Enter's override: it clears the list function and multipleMode, then
        // refreshes the garage with them cleared.
        CarInGarage = GameObject.Find("CarInGarage");
        if (CarInGarage)
        {
            CarInGarage.SetActive(true);
            CarInGarage carInGarageComponent = CarInGarage.GetComponent<CarInGarage>();
            carInGarageComponent.SetGetCarListFunction(null);
            carInGarageComponent.multipleMode = false;
            carInGarageComponent.OnUserdataChange();
        }
		
		if(girlObject)
		{	
			GameObject.Destroy(girlObject);
		}
		GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.MAIN);
	}
	
	
	private void OnClickPrev()
	{
        // Back goes straight to the MYFRIEND sub-scene instead of the previous-scene return used
        // in SSFriendCandidate.
        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYFRIEND, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK, null);
	}
	
	private void OnClickNextCar()
	{
	}
	
	private GameObject CarInGarage;	
	private GameObject girlObject;
}
