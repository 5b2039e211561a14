/*
 * Asks the player to download another language's voice pack, showing the language name and the
 * pack size. SetData must run before any button is used. Success passes true to the stored
 * callback; exit or a failed download closes the popup and passes false.
 */
using System;
using UnityEngine;

public class ChangeVoicePopup : Popup
{
	private Action<bool> myCallback;

	public UILabel sizeLabel;

	private CountryCode textCC;

	private CountryCode voiceCC;

	public UILabel messageLabel;

	public UILabel downloadLabel;

	public UISprite downloadSprite;

	public GameObject exitButton;

	/// <summary>
	/// Open is overridden with an empty body and does not call the base Open.
	/// </summary>
	public override void Open()
	{
	}

	public void SetData(Action<bool> _callback, CountryCode _textCC, CountryCode _voiceCC)
	{
		myCallback = _callback;
		textCC = _textCC;
		voiceCC = _voiceCC;
		messageLabel.text = string.Format(GameData.Instance.GetGameText("ChangeVoicePopup_msg"), GameData.Instance.GetGameText("Language_" + voiceCC.ToString()));
		double patchVoiceSizeByCountryCode = PatchManager.Instance.GetPatchVoiceSizeByCountryCode(voiceCC);
		sizeLabel.text = "(" + Utility.GetFileSize(patchVoiceSizeByCountryCode) + ")";
	}

	private void OnClickDownload()
	{
		DisableButtons();
		StartCoroutine(IOnClickDownload());
	}

	private System.Collections.IEnumerator IOnClickDownload()
	{
		// Both locale codes are set before the voice download begins, as it fetches the voices of
		// the voice locale; a failed download puts the old codes back and closes as a refusal.
		CountryCode oldTextCC = Locale.GetCountryCode(), oldVoiceCC = Locale.GetVoiceCountryCode();
		Locale.SetBothCountryCode(textCC, voiceCC, true);
		bool downloaded = true;
		yield return StartCoroutine(PatchManager.Instance.PatchVoiceAll(delegate(bool success, string message, float progress)
		{
			downloaded = success;
			// Progress arrives as a fraction, so 0.425 shows as 42.5% and replaces the size text.
			// downloaded keeps the success value from the last report.
			sizeLabel.text = string.Format("{0:0.0}%", progress * 100f);
		}, false));
		if (!downloaded)
		{
			Locale.SetBothCountryCode(oldTextCC, oldVoiceCC);
			OnClickExit();
			yield break;
		}
		myCallback(true);
	}

	private void DisableButtons()
	{
		// Greys the download label and sprite, turns off the collider on the label's parent and
		// hides exit, so neither can be pressed while the download runs.
		downloadLabel.color = new Color(0.50980395f, 0.50980395f, 0.50980395f);
		downloadSprite.spriteName = "btn1_gray";
		downloadLabel.transform.parent.gameObject.GetComponent<Collider>().enabled = false;
		exitButton.SetActive(false);
	}

	private void OnClickExit()
	{
		Close();
		myCallback(false);
	}
}
