/*
 * Shows one of several tip panels and sends each tip's button to a map focus or a scene change.
 * When the player ticks the "today" box, it stores the current day of the year in PlayerPrefs
 * under LastToday as the popup closes.
 */
using UnityEngine;

public class TipPopup : Popup
{
    public enum TipType
    {
        TIP1,
        TIP2,
        TIP3,
        TIP4,
        TIP5,
        TIP6,
        TIP7
    }

    [SerializeField] GameObject[] tipObjects;
    [SerializeField] GameObject checkObject;

    private bool isToday;

    /// <summary>
    /// Clears the lost-battle flag and shows only the object whose name, after its first three
    /// characters, parses to tipType + 1. Example: tipType 2 shows the object whose name ends in 3.
    /// </summary>
    public void SetData(int tipType)
    {
        GameData.Instance.isLoseBattle = false;
        foreach (GameObject go in tipObjects)
        {
            int tipNumber = 0;
            // Names must be at least three characters long. A failed parse leaves tipNumber at 0, which
            // matches only tipType -1.
            bool isParsed = int.TryParse(go.name.Substring(3),out tipNumber);
            go.SetActive(tipNumber - 1 == tipType);
        }
    }

    /// <summary>
    /// The clicked object's name is parsed the same way as in SetData. A name that does not parse
    /// is ignored, and numbers outside 1 to 7 do nothing.
    /// </summary>
    public void OnClickButton(GameObject tip)
    {
        int number = 1;
        bool isParsed = int.TryParse(tip.name.Substring(3), out number);
        if (isParsed == false)
        {
            return;
        }
        switch (number - 1)
        {
            case 0:
                {
                    GameData.Instance.FocusBattleMapZoneRace(1, 10);
                    SaveClose();
                }break;
            case 1:
                {
                    GameData.Instance.FocusBattleMapZoneRace(GameData.Instance.battleStart.RaceInfo.ZoneId, GameData.Instance.battleStart.RaceInfo.RaceIndex);
                    SaveClose();
                }break;
            case 2:
                {
                    MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                    SaveClose();
                }break;
            case 3:
                {
                    MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.DATE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                    SaveClose();
                }break;
            // Tip 5 has no action and leaves the popup open.
            case 4:
                {

                }break;
            case 5:
                {
                    MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                    SaveClose();
                }break;
            case 6:
                {
                    MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYPARTS, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
                    SaveClose();
                }break;
        }
    }

    public void OnClickCancel()
    {
        SaveClose();
    }

    /// <summary>
    /// The tip actions and the cancel button all close through here, so the checkbox choice is
    /// saved before Close.
    /// </summary>
    public void SaveClose()
    {
        if (isToday)
        {
            int today = System.DateTime.Now.DayOfYear;
            PlayerPrefs.SetInt("LastToday",today);
        }
        Close(true);
    }

    public void OnClickToday()
    {
        isToday = !isToday;
        checkObject.SetActive(isToday);
    }

    /// <summary>
    /// Unlike the tip buttons, these navigate without closing the popup.
    /// </summary>
    public void GoToRace()
    {
        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.BATTLE_MAP, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    public void GoToGarage()
    {
        MainsceneUIManager.GetInstance().GoToNextScene(SUB_SCENES.MYGARAGE, SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

}
