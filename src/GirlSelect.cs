/*
 * Runs a three-character selection screen. The SetData coroutine destroys any earlier figures,
 * builds three UIGirl figures one after another at x -400, 0 and 400, and gives each matching info
 * window its ID. OnClickGirl is registered as each figure's callback name and passes the clicked
 * slot to FocusGirl, which highlights that figure, shows only its info window and plays its
 * greeting. OnSelectGirl stores the chosen ID, and GetSelectedGirlID reads it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GirlSelect : MonoBehaviour
{
  [SerializeField]
  private GirlSelectInfoWindow[]	girlSelectInfoWindowArray;

  private int						selectedGirlID = 0;

  private	UIGirl[]				uiGirlArray = new UIGirl[3];
  /// <summary>
  /// Starting at -999 means the first FocusGirl(-1) differs from index and still runs the unfocus
  /// pass.
  /// </summary>
  private	int						index = -999;

	public	int		GetSelectedGirlID()	
	{ 
		return selectedGirlID; 
	}

  public IEnumerator SetData(int girl1ID, int girl2ID, int girl3ID)
  {
    // -1 means nothing is chosen until OnSelectGirl runs.
    selectedGirlID = -1;

    DestroyDynamicObject();

    int[]						girlIDArray = new int[] { girl1ID, girl2ID, girl3ID };
    int[]						girlXPos = new int[] { -400, 0, 400 };

    for ( int count = 0 ; count < 3 ; ++ count )
    {
      UIGirl	uiGirl = null;
			// Each figure is finished before the next one starts. uiGirl stays null if the
			// callback passes null.
			yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlIDArray[count], null, null, transform, false, true, 
				(UIGirl _uiGirl) =>
				{
					uiGirl = _uiGirl;
					if (uiGirl)
					{
			      uiGirl.SetTransformScriptInL(true);
			      uiGirl.transform.localPosition = new Vector3(girlXPos[count], uiGirl.transform.localPosition.y, uiGirl.transform.localPosition.z);
						if (count == 1)
						{
							// The middle figure is mirrored by negating its x scale.
							uiGirl.transform.localScale = new Vector3(-uiGirl.transform.localScale.x, uiGirl.transform.localScale.y, uiGirl.transform.localScale.z);
						}
			      uiGirl.SetDepth(ScriptManager.Instance.GetComponent<UIPanel>().depth + 100);
			      uiGirl.SetColliderDepth(10);
			      uiGirl.SetDragEnable(true);
			      uiGirl.SetScrollViewHeight(650);
			      uiGirl.target = gameObject;
			      uiGirl.functionName = "OnClickGirl";
		      }
				}
			));
      uiGirlArray[count] = uiGirl;
      girlSelectInfoWindowArray[count].SetData(this, girlIDArray[count]);
    }
    
    // -1 matches no slot, so all three figures are unfocused and every info window is hidden.
    FocusGirl(-1);
    yield return null;
  }

  void FocusGirl(int _index)
	{
		for ( int count = 0 ; count < 3 ; ++ count)
		{
			// If any slot is empty, the whole focus change is skipped.
			if (uiGirlArray[count] == null)
			{
				return;
			}
		}
		if (index != _index)
		{
			index = _index;

			int focusGirlID = -1;
			for ( int count = 0 ; count < 3 ; ++ count )
			{
				bool		focus = (count == index);
				uiGirlArray[count].Focus(focus, true);
				girlSelectInfoWindowArray[count].gameObject.SetActive(focus);
				uiGirlArray[count].ScrollBack(false);
				if (focus)
				{
					focusGirlID = uiGirlArray[count].girlID;
				}
			}

			// With index -1, focusGirlID stays -1 and no greeting plays.
			if (focusGirlID > 0)
			{
				List<S_Script>	scriptList = GameData.Instance.GetScript("Greetings_Basic", focusGirlID);
				if (scriptList.Count > 0)
				{
		      // Any voice still playing is cancelled so greetings don't overlap.
		      SoundManager.Instance.ForceCancelVoice();
			    SoundManager.Instance.PlayVoice(scriptList[0].Sound, null, null);
				}
			}
		}
	}

  void DestroyDynamicObject()
  {
    for ( int count = 0 ; count < uiGirlArray.Length ; ++ count )
    {
      if (uiGirlArray[count] != null)
      {
        Destroy(uiGirlArray[count].gameObject);
        uiGirlArray[count] = null;
      }
    }
  }

  void OnClickGirl(GameObject girlObject)
  {
		UIGirl	uiGirl = girlObject.GetComponent<UIGirl>();

		if (uiGirl != null)
		{
			for ( int count = 0 ; count < 3 ; ++ count )
			{
				// The match is by reference, so only figures from the latest SetData respond.
				if (uiGirlArray[count] == uiGirl)
				{
					FocusGirl(count);	
					break;
				}
			}
		}
	}

	public			void	OnSelectGirl(int girlID)
	{
		selectedGirlID = girlID;
	}
}
