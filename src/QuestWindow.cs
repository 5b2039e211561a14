/*
 * Fills a quest panel from a QuestInfo: the title, the description, current and maximum progress,
 * an optional portrait and one reward. Rewards are checked in the order cash, credit, familiarity,
 * XP, and only the first one present is shown. The reward labels carry UIAnchor components, which
 * are adjusted at the end.
 */
using UnityEngine;
using System.Collections.Generic;


public class QuestWindow : MonoBehaviour {

	[SerializeField] private UILabel titleLabel;
	[SerializeField] private UILabel textLabel;
	[SerializeField] private UILabel progressCurrentLabel;
	[SerializeField] private UILabel progressMaxLabel;
	[SerializeField] private GameObject girlPortraitObject;
	[SerializeField] private UITexture girlTexture;
	[SerializeField] private GameObject GetRewardObject;
	[SerializeField] private GameObject rewardObject;
	[SerializeField] private int gapWidth;
	[SerializeField] private UISprite expSprite;
	[SerializeField] private UISprite familiaritySprite;
	[SerializeField] private UISprite creditSprite;
	[SerializeField] private UISprite goldSprite;
	
	[SerializeField] private UILabel expLabel;
	[SerializeField] private UILabel familiarityLabel;
	[SerializeField] private UILabel creditLabel;
	[SerializeField] private UILabel goldLabel;

	public void SetData(QuestInfo questInfo, bool useGirlPortrait)
	{
		titleLabel.text = GameData.Instance.GetQuestTitle(questInfo.Questtype);

		// With HasMax, the description is a format string whose placeholder gets Max. The progress
		// label shows Max either way.
		if (questInfo.HasMax == true)
		{
			textLabel.text = string.Format(GameData.Instance.GetQuestDesc(questInfo.Questtype), questInfo.Max.ToString());
		}
		else
		{
			textLabel.text = GameData.Instance.GetQuestDesc(questInfo.Questtype);
		}
		progressCurrentLabel.text = questInfo.Cur.ToString();
		progressMaxLabel.text = "/" + questInfo.Max.ToString();

		girlPortraitObject.SetActive(useGirlPortrait);

		List<UISprite> spriteList = new List<UISprite>();
		List<UILabel> labelList = new List<UILabel>();

		// All four rewards are hidden first, so a reward shown by an earlier call does not linger.
		expSprite.enabled = expLabel.enabled = false;
		familiaritySprite.enabled = familiarityLabel.enabled = false;
		creditSprite.enabled = creditLabel.enabled = false;
		goldSprite.enabled = goldLabel.enabled = false;
		
		if (questInfo.HasRewardCash == true)
		{
			goldSprite.enabled = goldLabel.enabled = true;
			// N0 adds group separators for the current culture, so 12000 becomes 12,000.
			// Familiarity and XP are shown without them.
			goldLabel.text = questInfo.RewardCash.ToString("N0");
			
			spriteList.Add(goldSprite);
			labelList.Add(goldLabel);
		}
		else if (questInfo.HasRewardCr == true)
		{
			creditSprite.enabled = creditLabel.enabled = true;
			creditLabel.text = questInfo.RewardCr.ToString("N0");
			
			spriteList.Add(creditSprite);
			labelList.Add(creditLabel);
		}
		else if (questInfo.HasRewardFamiliarity == true)
		{
			familiaritySprite.enabled = familiarityLabel.enabled = true;
			familiarityLabel.text = questInfo.RewardFamiliarity.ToString();
			
			spriteList.Add(familiaritySprite);
			labelList.Add(familiarityLabel);
		}
		else if (questInfo.HasRewardXP == true)
		{
			expSprite.enabled = expLabel.enabled = true;
			expLabel.text = questInfo.RewardXP.ToString();
			
			spriteList.Add(expSprite);
			labelList.Add(expLabel);
		}
		
		if(labelList.Count > 0)
		{
			labelList[0].transform.localPosition = new Vector3 (labelList[0].transform.localPosition.x, labelList[0].transform.localPosition.y, labelList[0].transform.localPosition.z);
			labelList[0].GetComponent<UIAnchor>().uiCamera = null;
		}
		
		// Each later label is anchored to the previous entry's sprite, so the entries line up one
		// after another.
		for (int i = 1; i < labelList.Count; ++i)
		{
			UIAnchor renewalAnchor = labelList[i].GetComponent<UIAnchor>();
			renewalAnchor.container = spriteList[i-1].gameObject;
		}
	}
}
