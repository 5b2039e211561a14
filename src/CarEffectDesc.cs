/*
 * Popup that explains a car's effects: a car-wide effect line, up to three set-effect rows and a
 * passenger-girl line. Awake builds the three rows once from a prefab and blanks them. SetData
 * fills the labels and rows from the car's effect list. Closing blanks the rows again and hides
 * the popup. SetData relies on Awake having cached the labels and built the rows, so it must run
 * after the object has woken.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarEffectDesc : Popup
{
    private UIController uiController = new UIController(true);

    private Transform setEffectObject;
    private Transform carEffectObject;
    private Transform girlEffectObject;

    private List<GameObject> setEffectList = new List<GameObject>();

    private UILabel girlNameLabel;
    private UILabel girlDescLabel;

    private int carID = -1;

    /// <summary>
    /// Prefab used for each set-effect row.
    /// </summary>
    private string resourcePath
    {
        get
        {
            return "Prefabs/UI/Main/SetCell";
        }
    }

	void Awake()
    {
        uiController.LoadUI(gameObject, new string[]{
            "GirlObject",
            "SetEffectObject",
            "CarEffectObject",
            "ContentObject",
            "CarEffectLabel",
            "PartsLabel",
            "GirlLabel",
            "NameLabel",
            "DescLabel"
        });

        Transform contentObject = uiController.GetUI("ContentObject");

        UILabel partsLabel = uiController.GetUI<UILabel>("PartsLabel");
        partsLabel.text = "-" + GameData.Instance.GetGameText("parts");

        UILabel girlLabel = uiController.GetUI<UILabel>("GirlLabel");
        girlLabel.text = "-" + GameData.Instance.GetGameText("girl");

        girlNameLabel = uiController.GetUI<UILabel>("NameLabel");
        girlDescLabel = uiController.GetUI<UILabel>("DescLabel");


        // Rows are stacked 30 units apart going down, at y 0, -30 and -60.
        float h = -30;
        for (int i = 0; i < 3; i++)
        {
            GameObject o = Instantiate(ResourceManager.Instance.Load(resourcePath)) as GameObject;
            o.transform.parent = contentObject;
            o.transform.localScale = Vector3.one; 
            o.transform.localPosition = new Vector3(0, i * h, 0);
            SetEffectCell sec = o.GetComponent<SetEffectCell>();
            sec.LoadData(-1, "-", false);
            setEffectList.Add(o);
        }

    }

    void Start () {
    
    }

    public void SetData(int carID) {
        setEffectObject = uiController.GetUI("SetEffectObject");
        carEffectObject = uiController.GetUI("CarEffectObject");
        girlEffectObject = uiController.GetUI("GirlObject");

        UILabel carEffectLabel = uiController.GetUI<UILabel>("CarEffectLabel");
        carEffectLabel.text = "-";

        girlNameLabel.text = string.Empty;
        girlDescLabel.text = string.Empty;


        CarInfo carInfo = GameData.Instance.GetCarInfo(carID);

        int setEffectCount = 0;

        List<CarEffect> carEffectList = new List<CarEffect>();

        foreach (CarEffect ce in carInfo.CarEffectList) 
        {
            carEffectList.Add(ce);
        }

        // Effects are sorted by EId, then EType, then ESet, so the set rows fill in a fixed order
        // whatever order the car's list holds.
        carEffectList.Sort ((CarEffect a, CarEffect b) => {
                int nRet = a.EId.CompareTo(b.EId);
                if(nRet == 0) nRet = a.EType.CompareTo(b.EType);
                if(nRet == 0) nRet = a.ESet.CompareTo(b.ESet);
                return nRet;
            });

        foreach (CarEffect ce in carEffectList)  {
            S_SetEffect sse = GameData.Instance.GetSetEffect( ce.EId );
            S_SetEffectType ssea = GameData.Instance.GetSetEffectType( ce.EId );
            
            switch (ce.EType)
            {
                case 10:
                    {
                        string effectDescKey = "car_effect_" + sse.CarEffect;
                        // The percent comes from EAttr when it is present, and otherwise from
                        // CarEffectValue2 truncated to an int. A later type-10 effect overwrites
                        // the text of an earlier one.
                        int percent = ce.HasEAttr ? CommonFunction.CalculatePerformance(ce.EAttr) : (int) sse.CarEffectValue2;
                        carEffectLabel.text = string.Format(GameData.Instance.GetGameText(effectDescKey), percent.ToString());
                        break;
                    }
                case 4:
                    {
                        // Only the first three type-4 effects in sorted order get a row, and any
                        // further ones are dropped. Rows past the count filled here are not
                        // blanked, so they show whatever the last Awake, ResetData or SetData left
                        // in them.
                        if (setEffectCount < 3)
                        {
                            GameObject o = setEffectList[setEffectCount++];

                            if (o == null) break;

                            SetEffectCell sec = o.GetComponent<SetEffectCell>();

                            int value = CommonFunction.CalculatePerformance(ce.EAttr);
                            string setEffectDesc = string.Format(GameData.Instance.GetGameText("set_effect_carattr"), value.ToString());
                            sec.LoadData(ce.ESet, setEffectDesc, true);
                            o.SetActive(true);
                        }
                        break;
                    }
                case 12:
                    {
                        // The girl shown is the user's current passenger girl, not one stored on
                        // the effect. Her value is tinted pink in the text.
                        S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(GameData.Instance.user.UserInfo.PassengerGirl);
                        girlNameLabel.text = GameData.Instance.GetContentText(girlInfo.Name) + ":";

                        int value = CommonFunction.CalculatePerformance(ce.EAttr);
                        string percent = CommonFunction.MakeNGUIColorString(value.ToString(), new Color(1.0f, 0.4f, 1.0f, 1.0f));

                        string girlEffectDesc = string.Format(GameData.Instance.GetGameText("set_effect_carattr"), percent);
                        girlDescLabel.text = girlEffectDesc;
                        break;
                    }
            }
        }

    }

    void OnClickClose()
    {
        ResetData();
    }
    

    private void SetSetEffectLabel()
    {
        GameObject setEffect = Instantiate(ResourceManager.Instance.Load(resourcePath)) as GameObject;
    }
    
    /// <summary>
    /// Blanks every pooled row and then hides the popup. The rows are kept for reuse rather than
    /// destroyed.
    /// </summary>
    private void ResetData() {

        foreach (GameObject o in setEffectList) {
            SetEffectCell sc = o.GetComponent<SetEffectCell>();
            sc.LoadData(-1, "-", false);
        }
        gameObject.SetActive(false);
    }

}
