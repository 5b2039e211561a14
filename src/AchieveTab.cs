/*
 * Shows one girl's name and rarity bar at the top of her achievement tab and keeps running counts
 * of the New and Gift reports that its achievement cells send in. SetData clears both counts,
 * stores the parent callback and fills the labels. Each later report from a cell goes to CallBack,
 * which adds to the matching count and passes the new total up to the parent, tagged as coming
 * from this tab.
 */
using UnityEngine;

public class AchieveTab : MonoBehaviour
{
	//--------------------------------------------------------------------------
	[SerializeField]
	private UILabel girlNameLabel;
	[SerializeField]
	private UIScrollView achieveScrollView;

	[SerializeField]
	private GirlRarityBar girlRarityBar;

	// 捕縛
	[SerializeField]
	private UILabel getButtonMainLabel;
	[SerializeField]
	private GameObject getButtonMain;
	[SerializeField]
	private GameObject getButtonMainDimmed;
	[SerializeField]
	private BoxCollider getButtonMainCollider;

	//--------------------------------------------------------------------------
	int girlId;// 女のINDEX
	S_GirlInfo sGirlInfo;// 女の辞書データへのポインタ
	System.Action<CallBackClass> callback;

	//--------------------------------------------------------------------------
	int newCount = 0;
	int giftCount = 0;

	//--------------------------------------------------------------------------
	public void Start()
	{
		getButtonMainLabel.text = GameData.Instance.GetGameText("memory_get_button");
	}

	//--------------------------------------------------------------------------
	public void SetData(int _girlId, S_GirlInfo _sGirlInfo, System.Action<CallBackClass> _callback)
	{
		newCount = 0;
		giftCount = 0;

		callback = _callback;
		girlId = _girlId;
		sGirlInfo = _sGirlInfo;

		// キャラ名
		girlNameLabel.text = GameData.Instance.GetContentText(sGirlInfo.Name);

		girlRarityBar.SetData(GameData.Instance.GetMyGirlInfo(girlId));

	}

	//--------------------------------------------------------------------------
	public void Reflash()
	{
		newCount = 0;
		giftCount = 0;
	}

	//--------------------------------------------------------------------------
	// AchievementCellからのコールバック
	public void CallBack(CallBackClass value)
	{
		// Value types other than New and Gift are ignored. SetData must run before the first
		// report, because invoking a callback that was never set throws.
		switch(value.valueType){
		case CallBackClass.ValueType.New:
			newCount++;
			callback(new CallBackClass(CallBackClass.CategoryType.AchieveTab, value.valueType, newCount));
			break;

		case CallBackClass.ValueType.Gift:
			giftCount++;
			callback(new CallBackClass(CallBackClass.CategoryType.AchieveTab, value.valueType, giftCount));
			break;
		}
	}

	// ---------------------------------------------------
	// Update is called once per frame
	void Update () {

	}
}
