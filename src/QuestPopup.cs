using UnityEngine;

/// <summary>
/// Shows a girl's quest when it is given and when it is done; a done quest's reward is claimed
/// from here and the popup closes when the server answers.
/// </summary>
public class QuestPopup : Popup
{
	public enum TYPE
	{
		QUEST_GAIN,
		QUEST_COMPLETE,
	}

	[SerializeField] private GameObject gainObject;
	[SerializeField] private GameObject completeObject;
	[SerializeField] private UITexture girlFaceTexture;
	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel descLabel;
	[SerializeField] private UILabel expLabel;
	[SerializeField] private UILabel creditLabel;
	[SerializeField] private UILabel goldLabel;

	private TYPE type;
	private QuestInfo questInfo;

	public void SetPopup(TYPE _type, QuestInfo _questInfo)
	{
		type = _type;
		questInfo = _questInfo;

		gainObject.SetActive(type == TYPE.QUEST_GAIN);
		completeObject.SetActive(type == TYPE.QUEST_COMPLETE);

		girlFaceTexture.mainTexture = ResourceManager.Instance.Load("Image/GirlMiniPortrait/" + questInfo.Girlid.ToString()) as Texture;
		titleLabel.text = GameData.Instance.GetQuestTitle(questInfo.Questtype);
		descLabel.text = questInfo.HasMax ?
			string.Format(GameData.Instance.GetQuestDesc(questInfo.Questtype), questInfo.Max.ToString()) :
			GameData.Instance.GetQuestDesc(questInfo.Questtype);

		expLabel.text = questInfo.HasRewardXP ? questInfo.RewardXP.ToString() : "0";
		creditLabel.text = questInfo.HasRewardCr ? questInfo.RewardCr.ToString("N0") : "0";
		goldLabel.text = questInfo.HasRewardCash ? questInfo.RewardCash.ToString("N0") : "0";
	}

	/// <summary>
	/// The server has given the reward.
	/// </summary>
	public void MsgGetQuestRewardAns()
	{
		LoadingDialog.Instance.EndLoad();
		Close();
	}

	/// <summary>
	/// A done quest asks the server for its reward and stays open until MsgGetQuestRewardAns; a
	/// given quest only closes.
	/// </summary>
	private void OnClickOk()
	{
		if (type != TYPE.QUEST_COMPLETE)
		{
			Close(false);
			return;
		}

		Session.Instance._.Send(MsgGetQuestRewardReq.CreateBuilder().SetQuestInfo(questInfo).Build());
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => {
			GameData.Instance.NetworkTimeout(false);
		});
	}
}
