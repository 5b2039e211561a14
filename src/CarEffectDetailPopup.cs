/*
 * Lists a car's effects as a car-wide effect label plus one set-effect row per type-4 effect,
 * built fresh from a prefab on each SetData call. Values come from the static effect record chosen
 * by ESet, not from the per-car attributes. Effects are shown in the order the car's list holds
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarEffectDetailPopup : MonoBehaviour {

    private UIController uiController = new UIController(true);

    private Transform setEffectObject;
    private Transform carEffectObject;
    private Transform girlEffectObject;

    private List<GameObject> setEffectList = new List<GameObject>();

    private int carID = -1;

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
            "CarEffectLabel"
        });
    }

    void Start () {
    
    }

    

    public void SetData(int carID) {
        setEffectObject = uiController.GetUI("SetEffectObject");
        carEffectObject = uiController.GetUI("CarEffectObject");
        girlEffectObject = uiController.GetUI("GirlObject");

        Transform contentObject = uiController.GetUI("ContentObject");

        CarInfo carInfo = GameData.Instance.GetCarInfo(carID);

        int setEffectCount = 0;

        // Old rows are destroyed and the list is cleared before rebuilding. There is no cap on the
        // number of rows.
        foreach (GameObject old in setEffectList)
            Destroy(old);
        setEffectList.Clear();

        int h = -30;

        foreach (CarEffect ce in carInfo.CarEffectList) {
            S_SetEffect sse = GameData.Instance.GetSetEffect(ce.EId);
            switch (ce.EType)
            {
                case 10:
                {
                    UILabel label = uiController.GetUI<UILabel>("CarEffectLabel");

                    string effectDescKey = "car_effect_" + sse.CarEffect;
                    // This line always uses CarEffectValue2. A later type-10 effect overwrites the
                    // text of an earlier one.
                    label.text = string.Format(GameData.Instance.GetGameText(effectDescKey), sse.CarEffectValue2.ToString());
                    break;
                }
                case 4:
                {
                    // New rows are added on every call; rows from the previous call are removed first.
                    GameObject o = Instantiate(ResourceManager.Instance.Load(resourcePath)) as GameObject;
                    o.transform.parent = contentObject;
                    o.transform.localScale = Vector3.one;
                    // Each row sits 30 units below the previous one: the first at 0, the third at
                    // -60.
                    o.transform.localPosition = new Vector3(0, setEffectCount++ * h, 0);

                    int value = 0;
                    // ESet 2 and ESet 3 pick their own values. Any other ESet, such as 4 or 5,
                    // uses SetEffectValue4.
                    if(ce.ESet == 2)
                        value = sse.SetEffectValue2 ;
                    else if(ce.ESet == 3)
                        value = sse.SetEffectValue3 ;
                    else
                        value = sse.SetEffectValue4 ;

                    SetEffectCell sec = o.GetComponent<SetEffectCell>();
                    string setEffectDesc = string.Format(GameData.Instance.GetGameText("set_effect_carattr"), value.ToString());
                    sec.LoadData(ce.ESet, setEffectDesc, true);
                    setEffectList.Add(o);
                    break;
                }
                case 12:
                {

                    // Girl effects are ignored by this popup.
                    break;
                }
            }
        }

    }

    private void SetSetEffectLabel()
    {
    }

    private void SetCarEffectLabel()
    {
    }

    private void SetGirlEffectLabel()
    {
    }
}
