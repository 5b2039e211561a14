/*
 * Fills one friend-candidate row from a FriendInfo. On click, it sends an add-friend request for
 * that user while a network loading dialog waits.
 */
using UnityEngine;

public class CandidateCell : MonoBehaviour {

    public FriendInfo finfo;
    public UILabel    ID;
    public UILabel    nick;
    public UILabel    level;


    public UILabel    carType;
    public UILabel    carGrade;
    public UILabel    carStat;

    public UILabel    totalFM;


    /// <summary>
    /// Strings under 10 characters pass through unchanged. Longer ones become their first 8
    /// characters plus "..", so an 11-character name shows as 10 characters.
    /// </summary>
    string SText(string v)
    {
        if (v.Length < 10)
            return v;
        else
            return v.Substring(0, 8) + "..";
    }

    public void SetFriendInfo(FriendInfo f)
    {
        finfo = f;

        ID.text    = SText(finfo.Charname);
        nick.text  = SText(finfo.Charname);
        level.text = "Lv"+finfo.Charlevel;

        totalFM.text = finfo.TotalFamiliarity.ToString();

        carType.text  = finfo.CarInfo.Cartype.ToString();
        carGrade.text = finfo.CarInfo.UpgradeLevel.ToString();
        carStat.text  = CommonFunction.CalculatePerformance( finfo.CarInfo.Attributes ).ToString();
    }


    void OnClickAdd()
    {
        // Only the user id is copied into the request. The loading dialog gets a 10-second limit
        // and a callback that calls NetworkTimeout(false).
        Session.Instance._.Send(MsgAddFriendReq.CreateBuilder().SetFriend(FriendInfo.CreateBuilder().SetUserId(finfo.UserId).Build()).Build());
        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () =>
        {
            GameData.Instance.NetworkTimeout(false);
        }
        );

    }
}
