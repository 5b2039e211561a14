/*
 * Shows the details of one car opened from the collection screen: grade stars, name, four
 * performance values, total, mastery capacity, country flag and part slots. Start caches the
 * garage car object and fills the fixed labels. SetData fills the rest and must run before
 * OnClickCancel, which uses the stored collection. Cancelling brings back the showroom background,
 * currency panel and collection window before closing.
 */
using UnityEngine;

public class CollectionDetailPopup : Popup
{
	[SerializeField]
	private StarBar carStarBar;

	[SerializeField]
	private UILabel infoTitleTagLabel;

	[SerializeField]
	private UILabel performanceTagLabel;

	[SerializeField]
	private UILabel[] performanceDetailTagLabel;

	[SerializeField]
	private UILabel masteryTitleTagLabel;

	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel performanceLabel;

	[SerializeField]
	private UILabel[] performanceDetailLabel;

	[SerializeField]
	private UILabel masteryDetailLabel;

	[SerializeField]
	private UISprite flagSprite;

	[SerializeField]
	private UISprite[] slotSprite;

	private S_Car sCar;

	private SSCollection ssCollection;

	private CarInGarage carInGarage;

	private void Start()
	{
		carInGarage = MainScene3DObjects.Instance.carInGarage;
		infoTitleTagLabel.text = GameData.Instance.GetGameText("collection_detail_popup_info_title");
		performanceTagLabel.text = GameData.Instance.GetGameText("collection_detail_popup_performance");
		performanceDetailTagLabel[0].text = GameData.Instance.GetGameText("collection_detail_popup_performance_detail_1");
		performanceDetailTagLabel[1].text = GameData.Instance.GetGameText("collection_detail_popup_performance_detail_2");
		performanceDetailTagLabel[2].text = GameData.Instance.GetGameText("collection_detail_popup_performance_detail_3");
		performanceDetailTagLabel[3].text = GameData.Instance.GetGameText("collection_detail_popup_performance_detail_4");
		masteryTitleTagLabel.text = GameData.Instance.GetGameText("collection_detail_popup_mastery_title");
	}

	public void SetDepth()
	{
		int depth = GetGameObject().GetComponent<UIPanel>().depth;
		// Unlike the other popups' SetDepth, this one also shifts inactive child panels, so panels
		// enabled later keep the offset.
		UIPanel[] childPanels = transform.GetComponentsInChildren<UIPanel>(includeInactive: true);
		foreach (UIPanel childPanel in childPanels)
		{
			childPanel.depth += depth;
		}
		GetComponent<UIPanel>().depth = depth;
	}

	public void SetData(SSCollection _ssCollection, S_Car _sCar)
	{
		ssCollection = _ssCollection;
		sCar = _sCar;
		carStarBar.SetNumStar(sCar.Grade);
		titleLabel.text = GameData.Instance.GetCarName(sCar.Name);
		// Unique cars get a gold-to-white gradient with a thicker brown outline. Other cars get
		// plain white text with a thin black outline, and only that branch resets the colour.
		if (sCar.UniqueCar)
		{
			titleLabel.applyGradient = true;
			titleLabel.gradientBottom = Color.white;
			titleLabel.gradientTop = new Color(1f, 0.8235294f, 0f, 1f);
			titleLabel.effectStyle = UILabel.Effect.Outline;
			titleLabel.effectColor = new Color(0.5882353f, 0.3372549f, 0f, 1f);
			titleLabel.effectDistance = new Vector2(2f, 2f);
		}
		else
		{
			titleLabel.color = Color.white;
			titleLabel.applyGradient = false;
			titleLabel.effectStyle = UILabel.Effect.Outline;
			titleLabel.effectColor = Color.black;
			titleLabel.effectDistance = new Vector2(1f, 1f);
		}
		// Each stat is its base attribute plus nine times UpgradeFactor, truncated by the int
		// cast. An attribute of 50 with a factor of 1.5 gives 50 + 13.5, which becomes 63.
		int acceleration = (int)(sCar.Attributes.AttribAcc + sCar.UpgradeFactor * 9.0);
		int drift = (int)(sCar.Attributes.AttribDrift + sCar.UpgradeFactor * 9.0);
		int maxSpeed = (int)(sCar.Attributes.AttribMaxSpd + sCar.UpgradeFactor * 9.0);
		int stability = (int)(sCar.Attributes.AttribStability + sCar.UpgradeFactor * 9.0);
		// The total adds the mastery capacity to the four stats. The detail labels below take max
		// speed, acceleration, stability and drift in that order, matching the four detail tag
		// labels.
		performanceLabel.text = (acceleration + drift + maxSpeed + stability + GameData.Instance.GetMasteryCapacity(sCar)).ToString();
		performanceDetailLabel[0].text = maxSpeed.ToString();
		performanceDetailLabel[1].text = acceleration.ToString();
		performanceDetailLabel[2].text = stability.ToString();
		performanceDetailLabel[3].text = drift.ToString();
		masteryDetailLabel.text = GameData.Instance.GetMasteryCapacity(sCar).ToString();
		flagSprite.spriteName = "flag_" + GetFlagName();
		// Only the first Slot sprites are changed, so Slot must not exceed the length of
		// slotSprite. The rest keep their prefab sprite.
		for (int i = 0; i < sCar.Slot; i++)
		{
			slotSprite[i].spriteName = "parts_bg";
		}
	}

	private void OnDestroy()
	{
	}

	public void OnClickCancel()
	{
		MainsceneUIManager.GetInstance().Set3DBackgroundType(MainsceneUIManager.BGTYPE.SHOWROOM);
		MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
		ssCollection.gameObject.SetActive(true);
		ssCollection.ReloadCarWindow();
		Close();
		// The garage's car list function is cleared after Close, and OnUserdataChange then runs
		// with it unset.
		carInGarage.SetGetCarListFunction(null);
		carInGarage.OnUserdataChange();
	}

	private string GetFlagName()
	{
		// CarFlag is cast to the FlagType enum, and the member name forms the sprite name
		// flag_<name>. A value with no enum member gives its number as text.
		return ((S_Car.Types.FlagType)sCar.CarFlag).ToString();
	}
}
