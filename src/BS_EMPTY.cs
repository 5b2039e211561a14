/*
 * Sets the announce filter to the Tune place and hides the fuel/credit/gold panel on entry, then
 * sets the filter back to ALL on exit.
 */
using System.Collections;
using static Announce.Types;
using UnityEngine;

public class BS_EMPTY : SubScene
{
	public override IEnumerator Enter(SubSceneParameter param = null)
    {
        GameData.Instance.SetAnnounceFilter(EnumPlace.Tune);
        UIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
		yield return null;
    }

    public override void Exit()
    {
        GameData.Instance.SetAnnounceFilter(EnumPlace.ALL);
    }
}
