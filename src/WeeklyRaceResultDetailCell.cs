/*
 * A row in the detailed ranking list. It shows a rank's name and time, or a placeholder when the
 * rank is null. It keeps the rank so the visit button can send that player's Visit value to
 * MainsceneUIManager's showroom navigation.
 */
using UnityEngine;

public class WeeklyRaceResultDetailCell : MonoBehaviour {
	
	[SerializeField]
	private GameObject rankingObject;
	
	[SerializeField]
	private GameObject noRankingObject;
	
	[SerializeField]
	private UILabel nameLabel;
	
	[SerializeField]
	private UILabel recordLabel;
	
	private WRank wRank;
	
	public void SetData(WRank _wRank)
	{
		wRank = _wRank;
		if(wRank != null)
		{
			rankingObject.SetActive(true);
			noRankingObject.SetActive(false);
			nameLabel.text = wRank.UserName;
			recordLabel.text = wRank.TimeRecord.ToString("F3");
		}
		else
		{
			rankingObject.SetActive(false);
			noRankingObject.SetActive(true);
		}
	}

	private void OnClickVisit()
	{
		// Uses the rank stored by the latest SetData call.
		MainsceneUIManager.GetInstance().GoToFriendShowRoom(wRank.Visit);
	}
}
