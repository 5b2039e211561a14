/*
 * Maps UI actions to sound effects through SoundManager. Confirmations and popup opens share
 * button1, and cancels, backs and closes share button2. Item selection uses button4, toggles and
 * tabs button5, narration button3 and disabled controls button6, with separate cash up and cash
 * down sounds and a two-part start cue. All members are static, so no instance is needed.
 */
using UnityEngine;

/// <summary>
/// 간단하게 UI에서 쓰는 사운드 플레이를 차별화 한다.
/// </summary>
public class UXAudio : MonoBehaviour
{
	public static void OnGo( ) { SoundManager.Instance.PlaySfx("se_ui_button1"); }
	public static void OnOk( ) { SoundManager.Instance.PlaySfx("se_ui_button1"); }
	public static void OnTouchSelect( ) { SoundManager.Instance.PlaySfx("se_ui_button1"); }
	
	public static void OnCancel( ) { SoundManager.Instance.PlaySfx("se_ui_button2"); }
	public static void OnPrev( ) { SoundManager.Instance.PlaySfx("se_ui_button2"); }
	public static void OnClose( ) { SoundManager.Instance.PlaySfx("se_ui_button2"); }
	public static void OnBack( ) { SoundManager.Instance.PlaySfx("se_ui_button2"); }
	
	/// <summary>
	/// Left empty, so scrolling makes no sound.
	/// </summary>
	public static void OnScroll( ) { }
	public static void OnItemSelect( ) { SoundManager.Instance.PlaySfx("se_ui_button4"); }
	
	public static void OnCheckBox( ) { SoundManager.Instance.PlaySfx("se_ui_button5"); }
	public static void OnRadio( ) { SoundManager.Instance.PlaySfx("se_ui_button5"); }
	public static void OnActivate( ) { SoundManager.Instance.PlaySfx("se_ui_button5"); }
	public static void OnTab( ) { SoundManager.Instance.PlaySfx("se_ui_button5"); }
	
	public static void OnNextNarration( ) { SoundManager.Instance.PlaySfx("se_ui_button3"); }
	
	public static void OnCheckBoxDisable( ) { SoundManager.Instance.PlaySfx("se_ui_button6"); }
	public static void OnRadioDisable( ) { SoundManager.Instance.PlaySfx("se_ui_button6"); }
	public static void OnDisable( ) { SoundManager.Instance.PlaySfx("se_ui_button6"); }

	public static void OnPopupOpen( ) { SoundManager.Instance.PlaySfx("se_ui_button1"); }
	public static void OnPopupClose( ) { SoundManager.Instance.PlaySfx("se_ui_button2"); }

	public static void OnCashDown( ) { SoundManager.Instance.PlaySfx("se_ui_cash_down"); }
	public static void OnCashUp( ) { SoundManager.Instance.PlaySfx("se_ui_cash_up"); }
	
	/// <summary>
	/// Requests the door effect and the whoosh in the same call, the whoosh through PlayTier with a
	/// 1.3f argument.
	/// </summary>
	public static void OnStartSound()
	{
		SoundManager.Instance.PlaySfx("se_cardoorclose2");
		SoundManager.Instance.PlayTier("se_ui_whoosh2" ,null, 1.3f);
	}
}
