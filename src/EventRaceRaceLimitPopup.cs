/*
 * Fills a popup that lists one zone's race limits and checks which ones the player's current car
 * and heroines meet. Rows are used in order from limitObjList: one flag row if the zone has AND or
 * OR car flags, then one row per allowed model, then one per required heroine, so the array must
 * hold at least that many rows. Every row starts grey and unchecked. After half a second the
 * passing rows are ticked and turned white one at a time, 0.2 s apart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EventRaceRaceLimitPopup : Popup
{
    [SerializeField]
    private GameObject[] limitObjList;

    public void SetData(int zoneID)
    {
        StartCoroutine(ISetData(zoneID));
    }
    
    private IEnumerator ISetData(int zoneID)
    {
        // Hides rows left over from an earlier call; only the rows filled below are shown again.
        for(int i = 0; i < limitObjList.Length; ++i)
        {
            limitObjList[i].SetActive(false);
        }

        S_BattleArea s_battleArea = SSEventRace.GetEventBattleArea(zoneID);

        CarInfo currentCarInfo = GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar);

        List<GameObject> validateLimitObjList = new List<GameObject>();

        int listAt = 0;

        // 모델 제한
        bool bLimitModel = false;
        // Records whether the current car's localized name matches any allowed model. The flag row
        // below uses this result.
        if(0 < s_battleArea.CarLimitModelCount)
        {
            for(int modelIndex = 0; modelIndex < s_battleArea.CarLimitModelCount; ++modelIndex)
            {
                string carLimitModel = s_battleArea.GetCarLimitModel(modelIndex);
                S_Car s_car = GameData.Instance.GetCarType(currentCarInfo.Cartype);

                if(GameData.Instance.GetCarName(s_car.Name).Equals(carLimitModel))
                {
                    bLimitModel = true;
                    break;
                }
            }
        }

        // 특성 제한
        bool hasLimitFlag = s_battleArea.HasCarLimitAndFlag || s_battleArea.HasCarLimitOrFlag;
        if(hasLimitFlag)
        {
            S_Car s_car = GameData.Instance.GetCarType(currentCarInfo.Cartype);
       
            bool bLimitFlag = true;
            if(s_battleArea.HasCarLimitAndFlag) // and연산
            {
                // Same rules as the cell tooltip: the AND flag needs every bit, and the OR flag
                // needs at least one.
                bLimitFlag = (s_battleArea.CarLimitAndFlag & s_car.CarFlag) == s_battleArea.CarLimitAndFlag;
            }
            if(s_battleArea.HasCarLimitOrFlag) // or연산
            {
                bLimitFlag = bLimitFlag && (s_battleArea.CarLimitOrFlag & s_car.CarFlag) != 0;
            }
            if(bLimitFlag)
            {
                // The flag row passes only when the flags match and, if models are listed, the car
                // is also one of those models.
                if(s_battleArea.CarLimitModelCount == 0 || (0 < s_battleArea.CarLimitModelCount && bLimitModel))
                    validateLimitObjList.Add(limitObjList[listAt]);
            }

            limitObjList[listAt].SetActive(true);
            limitObjList[listAt].transform.FindChild("Checker_Sprite").gameObject.SetActive(false);
            limitObjList[listAt].transform.FindChild("Text_Label").GetComponent<UILabel>().text = GameData.Instance.GetGameText(s_battleArea.LimitDesc);
            limitObjList[listAt].transform.FindChild("Text_Label").GetComponent<UILabel>().color = Color.gray;
            ++listAt;
        }

        // 모델 제한
        for(int modelIndex = 0; modelIndex < s_battleArea.CarLimitModelCount; ++modelIndex)
        {
            string carLimitModel = s_battleArea.GetCarLimitModel(modelIndex);
            S_Car s_car = GameData.Instance.GetCarType(currentCarInfo.Cartype);
            if(GameData.Instance.GetCarName(s_car.Name).Equals(carLimitModel))
            {
                validateLimitObjList.Add(limitObjList[listAt]);
            }

            limitObjList[listAt].SetActive(true);
            // Model rows are shifted 20 units right when a flag row sits above them.
            limitObjList[listAt].transform.localPosition += hasLimitFlag ? Vector3.right * 20f : Vector3.zero;
            limitObjList[listAt].transform.FindChild("Checker_Sprite").gameObject.SetActive(false);
            limitObjList[listAt].transform.FindChild("Text_Label").GetComponent<UILabel>().text = carLimitModel;
            limitObjList[listAt].transform.FindChild("Text_Label").GetComponent<UILabel>().color = Color.gray;
            ++listAt;
        }

        // 히로인 제한
        if(0 < s_battleArea.LimitGirlIdCount)
        {
            for(int index = 0; index < s_battleArea.LimitGirlIdCount; ++index)
            {
                int girlId = s_battleArea.GetLimitGirlId(index);

                int limitFamiliarityLevel = s_battleArea.GetLimitGirlFMLevel(index);
                S_GirlInfo girlInfo = GameData.Instance.GetSGirlInfo(girlId);
                int girlFamiliarityLevel = GameData.Instance.GetFamiliarityLevelForScript(girlId);
                string girlName = GameData.Instance.GetContentText(girlInfo.Name);

                // A heroine row passes when her familiarity level is at least the required level,
                // for example level 5 against a limit of 3.
                bool bOn = (limitFamiliarityLevel <= girlFamiliarityLevel);
                if(bOn)
                    validateLimitObjList.Add(limitObjList[listAt]);
                
                limitObjList[listAt].SetActive(true);
                limitObjList[listAt].transform.FindChild("Checker_Sprite").gameObject.SetActive(false);
                limitObjList[listAt].transform.FindChild("Text_Label").GetComponent<UILabel>().text = string.Format(GameData.Instance.GetGameText("EVENT_RACE_HeroineCond"), girlName, limitFamiliarityLevel.ToString());
                limitObjList[listAt].transform.FindChild("Text_Label").GetComponent<UILabel>().color = Color.gray;
                ++listAt;
            }
        }

        // With fewer than six rows shown, the first five labels are widened to 500. That step
        // indexes rows 0 to 4 whether they are shown or not, so limitObjList needs at least five
        // entries.
        int limitTextCount = 0;
        foreach(GameObject limitObject in limitObjList)
        {
            if(limitObject != null && limitObject.activeSelf)
                ++limitTextCount;
        }

        if(limitTextCount < 6)
        {
            for(int index = 0; index < 5; ++index)
            {
                limitObjList[index].transform.FindChild("Text_Label").GetComponent<UILabel>().width = 500;
            }
        }

        // Rows first appear grey; the ticks come after this delay.
        yield return new WaitForSeconds(0.5f);

        for(int i = 0; i < validateLimitObjList.Count; ++i)
        {
            GameObject passedRow = validateLimitObjList[i];

            passedRow.transform.FindChild("Checker_Sprite").gameObject.SetActive(true);
            passedRow.transform.FindChild("Text_Label").GetComponent<UILabel>().color = Color.white;

            yield return new WaitForSeconds(0.2f);
        }
    }

    public void OnClickClose()
    {
        Close();
    }
}
