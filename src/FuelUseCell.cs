/*
 * Shows one fuel item row with its stack count, the fuel it restores, and a use button. Using the
 * item sends a request, and the row is refreshed only when the user-data change event fires. When
 * the item is used up, the row disables its button, plays a "-1" animation and stops listening for
 * changes.
 */
using UnityEngine;
using System.Collections;

public class FuelUseCell : MonoBehaviour
{
	UILabel countLabel;		//사용개수
	UILabel amountLabel;	//개수별 회복 연료량

	UITexture iconTexture;
	UISprite backGround;

	GameObject useButton;

	ItemInfo itemInfo;

	int currentCount;

	public int amount;

	void Awake()
	{
		// Subscribes in Awake, before SetData, so the handler can run before the UI fields are
		// looked up.
		GameEvent.Instance.onUserdataChange += OnFuelAmountChange;
	}

	public void SetData(ItemInfo _itemInfo, int count, int _amount)
	{
		// Finds the child labels, icon and button by name; every other method that touches these
		// fields depends on this lookup.
		LoadUIData();

		countLabel.text = "X " + count.ToString();
		amountLabel.text = _amount.ToString();
		itemInfo = _itemInfo;
		currentCount = count;
		amount = _amount;
		iconTexture.mainTexture = GameData.Instance.GetItemTexture(itemInfo);
	}

	public void LoadUIData()
	{
		countLabel = transform.FindChild("countLabel").GetComponent<UILabel>();
		amountLabel = transform.FindChild("amountLabel").GetComponent<UILabel>();
		iconTexture = transform.FindChild("iconTexture").GetComponent<UITexture>();
		useButton = transform.FindChild("UseButton").gameObject;
		backGround = useButton.transform.FindChild("Background").GetComponent<UISprite>();
	}

	//사용처리가 연료량 변화 서버 응답 후 처리가 되기 때문에 onUserdataChange를 받아서 값 갱신
	void OnFuelAmountChange()
	{
		// Reads the item again by id; null means the stack is used up.
		itemInfo = GameData.Instance.GetItemInfo(itemInfo.Itemid);
	
		if(itemInfo == null)
		{
			currentCount = 0;
			useButton.GetComponent<BoxCollider>().enabled = false;
			backGround.enabled = false;
			countLabel.text = "X 0";

			//연료 아이템 개수가 0으로 된 애니메이션 스타트
			StartCoroutine(StartAnimation());

			GameEvent.Instance.onUserdataChange -= OnFuelAmountChange;

			return;
		}
		else
		{
			// Animates only when the stack count actually changed since the last event.
			if(currentCount != itemInfo.StackNum)
			{
				StartCoroutine(StartAnimation());
			}

			currentCount = itemInfo.StackNum;
			// Uses a custom number format that puts a literal "X " before the count, e.g. "X 3".
			countLabel.text = itemInfo.StackNum.ToString("X #");
		}
	}

	void OnClickUse()
	{
		// Sends the use request only while current fuel is below the user's maximum; otherwise it
		// shows a notice.
		if (GameData.Instance.GetCurrentFuel() < (int)GameData.Instance.user.UserInfo.Fuelvalue)
		{			
			Session.Instance._.Send(MsgUseItemReq.CreateBuilder().SetItem(ItemInfo.CreateBuilder().SetItemid(itemInfo.Itemid)).Build());
			LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10.0f, () =>
			                                 {
				GameData.Instance.NetworkTimeout(false);
			});		
		}
		else
		{
			PopupManager.GetInstance().AddSimpleNotice(GameData.Instance.GetGameText("popup_refill_fuel_already_max"), 1.5f);
		}
	}
	
	public void Release()
	{
		countLabel = null;
		amountLabel = null;
		iconTexture = null;
		useButton = null;
		itemInfo = null;
	}

	void OnDestroy()
	{
		GameEvent.Instance.onUserdataChange -= OnFuelAmountChange;
	}

	IEnumerator StartAnimation()
	{
		UILabel label = transform.FindChild("discountLabel").GetComponent<UILabel>();
		label.color = Color.red;
		label.text = "-1";

		UITweener[] twlist = label.gameObject.GetComponents<UITweener>();

		foreach (UITweener tw in twlist)
		{
			// Position tweens are played with false and every other tween with true.
			if (tw as TweenPosition)
			{
				tw.PlayCustom(false);
			}
			else
			{
				tw.PlayCustom(true);
			}
		}

		yield return null;
	}
}
