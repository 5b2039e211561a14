using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Empty screen.
/// </summary>
[AddComponentMenu("UI/SubScene/SSGirlDetail")]
public class SSEmpty : SubScene 
{
	/// <summary>
	/// Enter this scene.
	/// </summary>
	/// <param name="param">Enter parameter.</param>
	public override IEnumerator Enter(SubSceneParameter param = null)
	{
		// アナウンスのフィルタを元に戻す
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.SEARCH);
		
        // The fuel, credit and gold bar is hidden on this screen; the event race screen turns it
        // back on when entered.
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);

        yield return null;
    }
}
