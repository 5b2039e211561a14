using UnityEngine;

public class EffectSoundPlay : MonoBehaviour {
	[SerializeField]
	private AudioSource audioSource;

	/// <summary>
	/// Reads the effect volume from SoundManager on each call, so volume changes apply to the next
	/// play.
	/// </summary>
	public void SoundPlay() {
		audioSource.volume = SoundManager.Instance.GetEffectVolume();
		audioSource.Play();
	}
}
