/*
 * Builds and drives one entry in a memory list popup. SetData must run first: it stores the
 * MemoryCell, picks one of three looks from the entry's state (no state yet, reward state 2,
 * reward state 1), and reports gift and new counts to the owner through Callback. The script
 * buttons queue commands into ScriptManager and run them, then CheckProcessing waits for that run
 * to end and restores depth, touch handling and the isDuringDate flag. The claim and script
 * buttons both record the entry's badge data so it is no longer flagged as new, and two debug
 * entry points send the GIRLMEMORYOPEN command to the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MemoryPopupEventCell : MonoBehaviour
{
	[SerializeField]
	private UISprite bg;

	[SerializeField]
	private UILabel name;

	[SerializeField]
	private UILabel count;

	[SerializeField]
	private GameObject reward;

	[SerializeField]
	private GameObject script;


	[SerializeField]
	private GameObject buttonOn;

	[SerializeField]
	private GameObject buttonOff;

	[SerializeField]
	private BoxCollider button;

	[SerializeField]
	private UITexture buttonIcon;

	[SerializeField]
	private UILabel buttonLabel;

	[SerializeField]
	private GameObject[] scriptButton;

	[SerializeField]
	private BoxCollider[] scriptButtonCollider;

	[SerializeField]
	private GameObject[] scriptButtonSprite;

	[SerializeField]
	private GameObject[] scriptButtonOffSprite;

	[SerializeField]
	private UILabel[] scriptButtonLabel;

	[SerializeField]
	private GameObject levelScriptObject;

	[SerializeField]
	private GameObject nonLevelScriptObject;

	/// <summary>
	/// Set only by SetData and read by every other method, so SetData must be called before any
	/// button handler or show method; paths that read memState also need it to be non-null.
	/// </summary>
	private MemoryCell memoryCell;

	/// <summary>
	/// Number of leading script buttons that are unlocked, derived from FmFlag in ScriptShow.
	/// </summary>
	private int scriptCount;

	/// <summary>
	/// Owner's handler for count changes; only Callback invokes it, wrapping each change in a
	/// CallBackClass.
	/// </summary>
	private Action<CallBackClass> callback;

	[SerializeField]
	private GameObject openButton;

	[SerializeField]
	private GameObject newObject;

	public void SetData(MemoryCell _memoryCell, Action<CallBackClass> _callback)
	{
		callback = _callback;
		memoryCell = _memoryCell;
		// Color prefix for the button label, overwritten in both branches below before it is used.
		string empty = string.Empty;
		buttonIcon.mainTexture = GameData.Instance.GetItemTexture(ItemInfo.CreateBuilder().SetItemtype(memoryCell.memory.Rewarditem).Build());
		if (memoryCell.memState != null)
		{
			empty = "[FFFDCA]";
			// State 2 shows the reward as claimable and tells the owner to add one to the gift
			// count; any state other than 1 or 2 calls no show method.
			if (memoryCell.memState.RewardState == 2)
			{
				GiftShow();
				Callback(CallBackClass.ValueType.Gift, 1);
			}
			else if (memoryCell.memState.RewardState == 1)
			{
				// State 1 shows the script buttons; the owner's new count goes up only if the
				// badge store says this id and flag pair is still new.
				ScriptShow();
				if (GameData.Instance.newBadge.CheckNewBadge(new NewBadgeData(memoryCell.memory.Id, memoryCell.memState.FmFlag)))
				{
					newObject.SetActive(value: true);
					Callback(CallBackClass.ValueType.New, 1);
				}
			}
		}
		else
		{
			// A missing state means the memory is locked: the label outline is greyed, the icon
			// faded and NoneShow hides the script area and disables the button collider.
			empty = "[787878]";
			buttonLabel.effectColor = new Color(0.19607843f, 0.19607843f, 0.19607843f);
			buttonIcon.alpha = 0.39215687f;
			NoneShow();
		}
		// For the three listed reward types the label shows only the reward value, and the count
		// text and font size are left as they are.
		switch (memoryCell.memory.Rewarditem)
		{
		default:
		{
			// Count is grey when locked and white otherwise, e.g. "[ffffff]" followed by a reward
			// value of 500 gives "[ffffff]500".
			count.text = ((memoryCell.memState == null) ? "[787878]" : "[ffffff]") + memoryCell.memory.Rewardvalue;
			S_Item itemType = GameData.Instance.GetItemType(memoryCell.memory.Rewarditem);
			buttonLabel.text = empty + GameData.Instance.GetContentText(itemType.Name);
			buttonLabel.fontSize = 24;
			break;
		}
		case 61001:
		case 61002:
		case 61003:
			buttonLabel.text = empty + memoryCell.memory.Rewardvalue;
			break;
		}
	}

	public void GiftShow()
	{
		bg.spriteName = "memorylist1_on";
		buttonOff.SetActive(value: false);
		script.SetActive(value: false);
		name.text = GameData.Instance.GetContentText(memoryCell.memory.Scriptname);
	}

	public void ScriptShow()
	{
		reward.SetActive(value: false);
		// Bit 0x40 chooses between the level based script buttons and the single non-level object.
		if ((memoryCell.memState.FmFlag & 0x40) == 0)
		{
			levelScriptObject.SetActive(value: true);
			nonLevelScriptObject.SetActive(value: false);
			scriptCount = 0;
			// The highest threshold reached sets the count, e.g. FmFlag 5 passes 4 but not 8, so
			// scriptCount is 3 and buttons 0 to 2 unlock.
			if (memoryCell.memState.FmFlag >= 32)
			{
				scriptCount = 6;
			}
			else if (memoryCell.memState.FmFlag >= 16)
			{
				scriptCount = 5;
			}
			else if (memoryCell.memState.FmFlag >= 8)
			{
				scriptCount = 4;
			}
			else if (memoryCell.memState.FmFlag >= 4)
			{
				scriptCount = 3;
			}
			else if (memoryCell.memState.FmFlag >= 2)
			{
				scriptCount = 2;
			}
			else if (memoryCell.memState.FmFlag >= 1)
			{
				scriptCount = 1;
			}
			// Iterates over scriptButton, so the collider, sprite, off-sprite and label arrays
			// must be at least as long.
			for (int i = 0; i < scriptButton.Length; i++)
			{
				if (i <= scriptCount - 1)
				{
					scriptButtonCollider[i].enabled = true;
					scriptButtonSprite[i].SetActive(value: true);
					scriptButtonOffSprite[i].SetActive(value: false);
				}
				else
				{
					scriptButtonCollider[i].enabled = false;
					scriptButtonSprite[i].SetActive(value: false);
					scriptButtonOffSprite[i].SetActive(value: true);
					scriptButtonLabel[i].effectColor = new Color(0.39215687f, 0.39215687f, 0.39215687f);
				}
			}
			// Runs after the loop and hides any of the six buttons whose script level has no
			// lines, whether or not that button was unlocked.
			if (GameData.Instance.GetScript(memoryCell.memory.Girlscript, memoryCell.memory.GirlId, 1).Count <= 0)
			{
				scriptButton[0].SetActive(value: false);
			}
			if (GameData.Instance.GetScript(memoryCell.memory.Girlscript, memoryCell.memory.GirlId, 2).Count <= 0)
			{
				scriptButton[1].SetActive(value: false);
			}
			if (GameData.Instance.GetScript(memoryCell.memory.Girlscript, memoryCell.memory.GirlId, 3).Count <= 0)
			{
				scriptButton[2].SetActive(value: false);
			}
			if (GameData.Instance.GetScript(memoryCell.memory.Girlscript, memoryCell.memory.GirlId, 4).Count <= 0)
			{
				scriptButton[3].SetActive(value: false);
			}
			if (GameData.Instance.GetScript(memoryCell.memory.Girlscript, memoryCell.memory.GirlId, 5).Count <= 0)
			{
				scriptButton[4].SetActive(value: false);
			}
			if (GameData.Instance.GetScript(memoryCell.memory.Girlscript, memoryCell.memory.GirlId, 6).Count <= 0)
			{
				scriptButton[5].SetActive(value: false);
			}
		}
		else
		{
			levelScriptObject.SetActive(value: false);
			nonLevelScriptObject.SetActive(value: true);
		}
		name.text = GameData.Instance.GetContentText(memoryCell.memory.Scriptname);
	}

	/// <summary>
	/// Hides the script area and disables the claim button; Occasion names are masked unless debug
	/// mode is on.
	/// </summary>
	public void NoneShow()
	{
		script.SetActive(value: false);
		button.enabled = false;
		buttonOn.SetActive(value: false);
		if (memoryCell.memory.Eventcategory.Equals("Occasion"))
		{
			if (!GameData.Instance.bDebug)
			{
				string text = string.Empty;
				// Writes one question mark per character of the name, e.g. a five character name
				// becomes "?????".
				for (int i = 0; i < GameData.Instance.GetContentText(memoryCell.memory.Scriptname).Length; i++)
				{
					text += "?";
				}
				name.text = "[787878]" + text;
			}
			else
			{
				name.text = GameData.Instance.GetContentText(memoryCell.memory.Scriptname);
			}
		}
		else
		{
			name.text = "[787878]" + GameData.Instance.GetContentText(memoryCell.memory.Scriptname);
		}
	}

	public void OnClickGetButton()
	{
		UXAudio.OnTab();
		// Asks the server for this memory's reward, wrapping the girl id and memory id in a
		// single-entry set.
		Session.Instance._.Send(MsgGetGirlMemoryRewardReq.CreateBuilder().SetGirlMemorySet(GirlMemorySet.CreateBuilder().AddGirlMemory(GirlMemory.CreateBuilder().SetGirlid(memoryCell.memory.GirlId).AddMemory(MemoryState.CreateBuilder().SetId(memoryCell.memory.Id).Build()))).Build());
		// Shows a network loading dialog; if 10 seconds pass, GameData.NetworkTimeout is called.
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
		{
			GameData.Instance.NetworkTimeout();
		});
		// Reads memState, which is non-null here because NoneShow disables the button collider
		// when it is null.
		GameData.Instance.newBadge.InsertNewBadgeData(new NewBadgeData(memoryCell.memory.Id, memoryCell.memState.FmFlag));
		GameData.Instance.newBadge.SaveNewBadgeString();
	}

	/// <summary>
	/// Plays script level index for this memory; the touch rect and isDuringDate set here are
	/// undone by CheckProcessing.
	/// </summary>
	public void OnClickScriptButton(int index)
	{
		GameData.Instance.isDuringDate = true;
		PopupManager.GetInstance().memoryPopup.SetActiveTouchRect(true);
		GameData.Instance.newBadge.InsertNewBadgeData(new NewBadgeData(memoryCell.memory.Id, memoryCell.memState.FmFlag));
		GameData.Instance.newBadge.SaveNewBadgeString();
		newObject.SetActive(value: false);
		// Clears the new marker and tells the owner to subtract one from the new count and
		// repaint.
		Callback(CallBackClass.ValueType.New, -1, _repaint: true);
		ScriptManager.Instance.SetDepth(15000);
		// A DatePlace of 0 falls back to the "RaceBG_UT_01" background.
		string text = memoryCell.memState.DatePlace.ToString();
		if (text.Equals("0"))
		{
			text = "RaceBG_UT_01";
		}
		// Queues a background change, the girl entering and taking focus, her script at the chosen
		// level and a closing fade, then runs the queue.
		ScriptManager.Instance.LoadScript("CHANGE", null, text, null, null, null, 1);
		ScriptManager.Instance.LoadScript("IN_L", null, memoryCell.memory.GirlId.ToString(), "SYSTEM", "SYSTEM", null, 1);
		ScriptManager.Instance.LoadScript("FOCUS_L", null, memoryCell.memory.GirlId.ToString(), null, null, null, 1);
		ScriptManager.Instance.LoadScript(memoryCell.memory.GirlId, memoryCell.memory.Girlscript, index);
		ScriptManager.Instance.LoadScript("FADE_CLOSE");
		ScriptManager.Instance.RunScript();
		StartCoroutine(CheckProcessing(needToSetFocusedGirlNull: true));
	}

	/// <summary>
	/// Polls once per frame until ScriptManager finishes, then restores swallow touch, optionally
	/// clears the focused girl, resets the manager and its depth and turns the popup's touch rect
	/// back off.
	/// </summary>
	private IEnumerator CheckProcessing(bool needToSetFocusedGirlNull = false)
	{
		while (ScriptManager.Instance.IsProcessing)
		{
			yield return null;
		}
		if (ScriptManager.Instance != null)
		{
			ScriptManager.Instance.SetSwallowTouch();
		}
		if (needToSetFocusedGirlNull)
		{
			ScriptManager.Instance.SetFocusedGirl();
		}
		ScriptManager.Instance.Reset();
		ScriptManager.Instance.ResetDepth();
		PopupManager.GetInstance().memoryPopup.SetActiveTouchRect(false);
		GameData.Instance.isDuringDate = false;
	}

	public void OnClickScriptButton1()
	{
		UXAudio.OnCheckBox();
		OnClickScriptButton(1);
	}

	public void OnClickScriptButton2()
	{
		UXAudio.OnCheckBox();
		OnClickScriptButton(2);
	}

	public void OnClickScriptButton3()
	{
		UXAudio.OnCheckBox();
		OnClickScriptButton(3);
	}

	public void OnClickScriptButton4()
	{
		UXAudio.OnCheckBox();
		OnClickScriptButton(4);
	}

	public void OnClickScriptButton5()
	{
		UXAudio.OnCheckBox();
		OnClickScriptButton(5);
	}

	public void OnClickScriptButton6()
	{
		UXAudio.OnCheckBox();
		OnClickScriptButton(6);
	}

	private void OnClickScriptButtonAll()
	{
		UXAudio.OnCheckBox();
		// Uses index -1 rather than a level from 1 to 6.
		OnClickScriptButton(-1);
	}

	/// <summary>
	/// Maps the event category to a CallBackClass category; any category other than Greeting or
	/// Dating counts as Occasion.
	/// </summary>
	private void Callback(CallBackClass.ValueType valueType, int _value, bool _repaint = false)
	{
		CallBackClass.CategoryType type;
		if (memoryCell.memory.Eventcategory.Equals("Greeting"))
		{
			type = CallBackClass.CategoryType.Greeting;
		}
		else if (memoryCell.memory.Eventcategory.Equals("Dating"))
		{
			type = CallBackClass.CategoryType.Dating;
		}
		else
		{
			type = CallBackClass.CategoryType.Occasion;
		}
		callback(new CallBackClass(type, valueType, _value, _repaint));
	}

	public void SetDebugMode(bool bDebug)
	{
		// The open button is shown only in debug mode.
		openButton.SetActive(bDebug);
	}

	public void OnClickOpenButton()
	{
		// Sends the GIRLMEMORYOPEN cheat command with the girl id and memory id, behind the same
		// 10 second loading dialog as claiming.
		Session.Instance._.Send(MsgCheatReq.CreateBuilder().SetCmd("GIRLMEMORYOPEN").AddParam(memoryCell.memory.GirlId.ToString())
			.AddParam(memoryCell.memory.Id.ToString())
			.Build());
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, delegate
		{
			GameData.Instance.NetworkTimeout();
		});
	}

	public void GetMemoryByForce()
	{
		// Same command as OnClickOpenButton but without a loading dialog.
		Session.Instance._.Send(MsgCheatReq.CreateBuilder().SetCmd("GIRLMEMORYOPEN").AddParam(memoryCell.memory.GirlId.ToString())
			.AddParam(memoryCell.memory.Id.ToString())
			.Build());
	}
}
