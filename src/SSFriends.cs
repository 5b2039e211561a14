/*
 * Has no setup of its own: when the transition into it finishes, it switches the announcement
 * filter to FRIEND, and Exit switches it back to MAIN.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("UI/SubScene/SSFriends")]
public class SSFriends : SubScene
{	


    public override IEnumerator InitSubScene()
    {
        yield return null;
    }

    public override IEnumerator Enter(SubSceneParameter param = null)
    {
        yield return null;
    }

    public override IEnumerator OnFinishSceneTransition()
    {
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.FRIEND);
        yield return null;
    }

    public override void Exit()
    {
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.MAIN);
    }

}
