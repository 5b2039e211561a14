using UnityEngine;

/// <summary>
/// Music of the main scene: the main theme, a date theme and a theme for modal screens (shops,
/// inventory). Whichever state was entered last and is still on plays; a battle silences all.
/// </summary>
public class BGMMain : MonoBehaviour
{
	[SerializeField] private AudioSource mainSource;
	[SerializeField] private AudioSource dateSource;
	[SerializeField] private AudioSource modalSource;

	private bool inDate;
	private bool inModal;
	private bool inBattle;

	void Start()
	{
		Apply();
	}

	public void EnterDate(bool value)
	{
		inDate = value;
		Apply();
	}

	public void EnterModal(bool value = true)
	{
		inModal = value;
		Apply();
	}

	public void EnterBattle(bool value)
	{
		inBattle = value;
		Apply();
	}

	/// <summary>
	/// Same scale as the race music: the option volume times its maximum, at most 1.
	/// </summary>
	public void ChangeMusicVolume()
	{
		float volume = Mathf.Clamp(VolumeManager.volMusic * VolumeManager.maxVolMusic, 0f, 1f);
		foreach (AudioSource source in new AudioSource[] { mainSource, dateSource, modalSource })
		{
			if (source != null)
				source.volume = volume;
		}
	}

	private void Apply()
	{
		AudioSource playing = null;
		if (!inBattle)
			playing = inModal ? modalSource : inDate ? dateSource : mainSource;

		ChangeMusicVolume();
		foreach (AudioSource source in new AudioSource[] { mainSource, dateSource, modalSource })
		{
			if (source == null)
				continue;
			if (source == playing)
			{
				if (!source.isPlaying)
					source.Play();
			}
			else if (source.isPlaying)
			{
				source.Stop();
			}
		}
	}
}
