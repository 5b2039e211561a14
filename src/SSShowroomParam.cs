/*
 * Bundles a flag for the player's own showroom and a VisitInfo into a subscene parameter through
 * MakeParam.
 */
using UnityEngine;

public class SSShowroomParam : SubSceneParameter
{
    public bool playerShowRoom;
    public VisitInfo visitInfo;

    public static SSShowroomParam MakeParam(bool _playerShowRoom, VisitInfo _visitInfo)
    {
        SSShowroomParam param = new SSShowroomParam();
        param.playerShowRoom = _playerShowRoom;
        param.visitInfo = _visitInfo;

        return param;
    }
}
