/*
 * Shows one panel from subTypeArray at a time, chosen by a SUB_TYPE value, and runs its SubType
 * OnExit and OnEnter hooks around each switch. Enter opens the first panel, toggle presses switch
 * panels, and Exit closes the current one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SSServerTest : SubScene
{
    [SerializeField]
    UIButtonToggleGroup toggleGroup;

    [SerializeField]
    GameObject[] subTypeArray;

    /// <summary>
    /// Values start at 1, and the value minus one is the index into subTypeArray: EVENT_RACE shows
    /// element 0 and ETC shows element 8.
    /// </summary>
    public enum SUB_TYPE
    {
        EVENT_RACE = 1,
        NONE1,
        NONE2,
        NONE3,
        NONE4,
        NONE5,
        NONE6,
        NONE7,
        ETC
    };

    SUB_TYPE subType;
    SubType currentSubObject;

    public override IEnumerator Enter(SubSceneParameter param=null)
    {
        MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.NONE);

        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.SetBarStylePrevButton(gameObject, "OnClickBack");

        SetSubType(SUB_TYPE.EVENT_RACE);

        yield return null;
    }

    public override void Exit()
    {
        if (currentSubObject != null)
        {
            currentSubObject.OnExit();
        }
    }

    void SetSubType(SUB_TYPE _subType)
    {
        subType = _subType;
        if (currentSubObject != null)
        {
            currentSubObject.OnExit();
        }

        for (int i = 0; i < subTypeArray.Length; ++i)
        {
            bool isShow = ((int)subType - 1 == i);
            subTypeArray[i].SetActive(isShow);
            if (isShow)
            {
                // A panel without a SubType leaves this null, so no hooks run for it when it is
                // left.
                currentSubObject = subTypeArray[i].GetComponent<SubType>();
                if (currentSubObject != null)
                {
                    subTypeArray[i].GetComponent<SubType>().OnEnter();
                }
            }
        }
    }

    private void OnClickBack()
    {
        UXAudio.OnBack();
        MainsceneUIManager.GetInstance().BackToPrevScene(SubSceneUIManager.SCENE_TRANSITION_TYPE.FADE_BLACK);
    }

    void OnPressSubTypeToggle(UIButtonToggle toggle)
    {
        UXAudio.OnCheckBox();
        // Toggle indices are cast straight to SUB_TYPE, so they must match the enum values
        // starting at 1.
        SUB_TYPE targetType = (SUB_TYPE)toggle.index;
        SetSubType(targetType);
        toggleGroup.SetToggleOn((int)targetType);
    }
}
