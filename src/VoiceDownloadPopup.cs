/*
 * Offers to download either one missing voice bundle or all voice bundles that were not
 * pre-downloaded. SetData derives the bundle path from the voice file name and shows both sizes.
 * Each download button greys out and disables both buttons, then runs a PatchManager coroutine
 * that writes progress into sizeLabel. When it finishes, the requested voice is played and the
 * popup closes.
 */
using UnityEngine;
using System.Collections;

public class VoiceDownloadPopup : Popup
{		
	public UILabel sizeLabel;
	public UILabel totalSizeLabel;

	private string bundleName;

	public UILabel downloadLabel;
	public UILabel allDownloadLabel;

	public UISprite downloadSprite;
	public UISprite allDownloadSprite;

	private string cVoiceFileName;
	
	public override void Open() {
	}
	
	public void SetData(string currentVoiceFileName)
	{
		cVoiceFileName = currentVoiceFileName;
		// Takes 5 characters starting at index 2, so the name needs at least 7 characters or
		// Substring throws. For example, "xx12345yy" gives "Sound/Voice/vo12345/" followed by the
		// country code.
		string voiceFileName = currentVoiceFileName.Substring(2, 5);
		bundleName = "Sound/Voice/vo" + voiceFileName + "/" + Locale.GetVoiceCountryCode();
		
		double size = PatchManager.Instance.GetSize(bundleName);
		sizeLabel.text = "(" + Utility.GetFileSize(size) + ")";
		
		double totalSize = PatchManager.Instance.GetNoPreDownloadVoiceSize();
		totalSizeLabel.text = "(" + Utility.GetFileSize(totalSize) + ")";
	}

	private void OnClickDownload()
	{
		DisableButtons();

		StartCoroutine(IOnClickDownload());
	}

	private IEnumerator IOnClickDownload()
	{
		yield return StartCoroutine(PatchManager.Instance.DownloadBundle(bundleName, (bool b, string s, float f) => 
		{
			// The progress fraction f is shown as a percentage with one decimal, e.g. 0.456
			// becomes "45.6%".
			sizeLabel.text = string.Format("{0:0.0}%", f*100);
		}));

		SoundManager.Instance.PlayVoice(cVoiceFileName);
		Close();
	}

	private void OnClickDownloadAll()
	{
		DisableButtons();

		StartCoroutine(IOnClickDownloadAll());
	}
	
	private IEnumerator IOnClickDownloadAll()
	{	
		yield return StartCoroutine(PatchManager.Instance.PatchVoiceAll(( bool b, string s, float f) => 
		{
			// Progress for the full download is written to sizeLabel as well, not to
			// totalSizeLabel.
			sizeLabel.text = string.Format("{0:0.0}%", f*100);
		}, true));
		
		SoundManager.Instance.PlayVoice(cVoiceFileName);
		Close();
	}

	private void DisableButtons()
	{
		downloadLabel.color = new Color(130f/255.0f, 130f/255.0f, 130f/255.0f);
		allDownloadLabel.color = new Color(130f/255.0f, 130f/255.0f, 130f/255.0f);
		totalSizeLabel.color = new Color(130f/255.0f, 130f/255.0f, 130f/255.0f);
		
		downloadSprite.spriteName = "btn1_gray";
		allDownloadSprite.spriteName = "btn1_gray";
		
		// The colliders sit on the labels' parent objects. Turning them off stops a second press
		// from starting another download.
		downloadLabel.transform.parent.gameObject.GetComponent<Collider>().enabled = false;
		allDownloadLabel.transform.parent.gameObject.GetComponent<Collider>().enabled = false;
	}

	private void OnClickExit()
	{
		Close();
	}
}
