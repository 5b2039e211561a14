/*
 * Fills a four-level familiarity panel for one girl. It reads her current familiarity level and
 * attribute type from GameData, unlocks and brightens the rows at or below that level, and writes
 * each row's bonus text. Which rows get text, and where the lower block sits, depend on whether
 * her limit is expanded. SetPopup must run before the popup is shown, and OnClickClose only closes
 * it.
 */
using UnityEngine;

public class FamiliarityPopup : Popup
{
	// 1레벨 오브젝트
	[SerializeField] private GameObject levelOneObject;

	// 1레벨이 아닌 오브젝트
	[SerializeField] private GameObject levelOtherObject;

	// 1레벨 아이콘 스프라이트
	[SerializeField] private UISprite level1IconSprite;

	// 2레벨 아이콘 스프라이트
	[SerializeField] private UISprite level2IconSprite;

	// 3레벨 아이콘 스프라이트
	[SerializeField] private UISprite level3IconSprite;

	// 4레벨 아이콘 스프라이트
	[SerializeField] private UISprite level4IconSprite;

	// 2레벨 잠금 스프라이트
	[SerializeField] private UISprite level2LockSprite;

	// 3레벨 잠금 스프라이트
	[SerializeField] private UISprite level3LockSprite;

	// 4레벨 잠금 스프라이트
	[SerializeField] private UISprite level4LockSprite;

	// 1레벨 설명 라벨
	[SerializeField] private UILabel level1DescLabel;

	// 2레벨 설명 라벨
	[SerializeField] private UILabel level2DescLabel;

	// 3레벨 설명 라벨
	[SerializeField] private UILabel level3DescLabel;

	// 4레벨 설명 1 라벨
	[SerializeField] private UILabel level4Desc1Label;

	// 4레벨 설명 2 라벨
	[SerializeField] private UILabel level4Desc2Label;

	// 4레벨 설명 3 라벨
	[SerializeField] private UILabel level4Desc3Label;

	// 팝업을 세팅해주는 메서드
	public void SetPopup(int girlID)
	{
		Color disableColor = new Color(0.2980392f, 0.2980392f, 0.2980392f);
		Color enableColor = new Color(1f, 0.4f, 1f);
		MyGirlInfo myGirlInfo = GameData.Instance.GetMyGirlInfo(girlID);
		S_GirlInfo sGirlInfo = GameData.Instance.GetSGirlInfo(girlID);
		// A row unlocks once the level reaches its number. For example, at level 3 the level 2 and
		// 3 lock sprites hide and their labels turn white, while the level 4 lock stays and all
		// three level 4 labels keep disableColor.
		int familiarityLevel = GameData.Instance.GetFamiliarityLevel(girlID);
		this.level2LockSprite.enabled = (familiarityLevel < 2);
		this.level3LockSprite.enabled = (familiarityLevel < 3);
		this.level4LockSprite.enabled = (familiarityLevel < 4);
		this.level2DescLabel.color = ((familiarityLevel >= 2) ? Color.white : disableColor);
		this.level3DescLabel.color = ((familiarityLevel >= 3) ? Color.white : disableColor);
		this.level4Desc1Label.color = ((familiarityLevel >= 4) ? Color.white : disableColor);
		this.level4Desc2Label.color = ((familiarityLevel >= 4) ? Color.white : disableColor);
		this.level4Desc3Label.color = ((familiarityLevel >= 4) ? Color.white : disableColor);
		// The format text stays empty for any AttrType other than 1 or 2, so string.Format returns
		// an empty string and every bonus label written below comes out blank.
		string text = string.Empty;
		if (sGirlInfo.AttrType == 1)
		{
			text = GameData.Instance.GetGameText("battlemap_passenger_attr_type1");
		}
		else if (sGirlInfo.AttrType == 2)
		{
			text = GameData.Instance.GetGameText("battlemap_passenger_attr_type2");
		}
		if (GameData.Instance.GetIsGirlLimitExpanded(girlID))
		{
			this.levelOneObject.SetActive(true);
			// With the level one row shown, the other rows move down 51 units to make room; the
			// else branch puts them back at the origin.
			this.levelOtherObject.transform.localPosition = new Vector3(0f, -51f, 0f);
			this.level1IconSprite.spriteName = "closeness_pay2";
			this.level2IconSprite.spriteName = "closeness_pay2";
			this.level3IconSprite.spriteName = "closeness_pay2";
			this.level4IconSprite.spriteName = "closeness_pay2";
			// Each bonus is the passenger bonus for that familiarity level, passed through
			// CalculatePerformance, wrapped in an NGUI color string in enableColor and substituted
			// into the attribute text.
			this.level1DescLabel.text = string.Format(text, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 1, 1, -1)).ToString(), enableColor));
			this.level2DescLabel.text = string.Format(text, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 2, 1, -1)).ToString(), enableColor));
			this.level3DescLabel.text = string.Format(text, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 3, 1, -1)).ToString(), enableColor));
			this.level4Desc1Label.text = string.Format(text, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 4, 1, -1)).ToString(), enableColor));
			if (GameData.Instance.GetIsGirlLimitExpandedMax(girlID))
			{
				this.level4Desc2Label.text = GameData.Instance.GetGameText("girl_sleepwear_available");
			}
			else
			{
				this.level4Desc2Label.text = string.Empty;
			}
			this.level4Desc3Label.text = string.Empty;
		}
		else
		{
			// Only the level 3 label and the third level 4 label are rewritten here; the level 1,
			// 2 and other level 4 labels keep the text they already had.
			this.levelOneObject.SetActive(false);
			this.levelOtherObject.transform.localPosition = Vector3.zero;
			this.level3DescLabel.text = string.Format(text, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 3, 1, -1)).ToString(), enableColor));
			this.level4Desc3Label.text = string.Format(text, CommonFunction.MakeNGUIColorString(CommonFunction.CalculatePerformance(GameData.Instance.GetPassengerBonus(girlID, 4, 1, -1)).ToString(), enableColor));
		}
	}

	// 닫기 버튼을 눌렀을 때
	private void OnClickClose()
	{
		Close(true);
	}
}
