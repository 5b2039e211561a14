/*
 * Plays race background music chosen from the battle's state: an unlock set when a new girl is
 * present, a boss set, or a set matched to relative difficulty. Track order is shuffled once in
 * Awake, and the first clip starts shortly after Start. With more than one clip, ChangeMusic and
 * CrossFade call each other in an endless loop that fades between the two audio sources about two
 * seconds before each track ends. Every frame, Update lowers the playing sources while the
 * Audio_Voice object's AudioSource plays, then lets them recover. All volumes derive from
 * GetMusicVolume.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BGMRace : MonoBehaviour
{
	enum BGMType
	{
		Easy,
		Normal,
		Hard,
		Unlock,
		Boss,
	}

	private string[] BGMPath_Easy = new string[] { "Sound/BGM/BGM_Race04" };
	private string[] BGMPath_Normal = new string[] { "Sound/BGM/BGM_Race03" };
	private string[] BGMPath_Hard = new string[] { "Sound/BGM/BGM_Race05" };
	private string[] BGMPath_Unlock = new string[] { "Sound/BGM/BGM_Race02" };
	private string[] BGMPath_Boss = new string[] { "Sound/BGM/BGM_Race01" };

	private AudioClip[] cachedBgmClipsEasy;
	private AudioClip[] cachedBgmClipsNormal;
	private AudioClip[] cachedBgmClipsHard;
	private AudioClip[] cachedBgmClipsUnlock;
	private AudioClip[] cachedBgmClipsBoss;

	/// <summary>
	/// Must hold exactly two sources, because CrossFade alternates between index 0 and index 1.
	/// </summary>
	public AudioSource[] bgmAudioSources;

	int[] shuffleArray;
	int curTrackIndex; //Current track's index in the shuffleArray.
	int curASIndex; //Current audio source's index in bgmAudioSources.

	float bgmVolume;
	GameObject duckWatch = null;
	/// <summary>
	/// Volume factor applied while the voice is heard; at 1 the ducking leaves the volume
	/// unchanged.
	/// </summary>
	float duckVolume = 1f;
	/// <summary>
	/// Seconds over which the factor climbs back to 1 after the 0.2 second hold.
	/// </summary>
	float duckDur = 1f;
	/// <summary>
	/// Time.time of the last frame in which the voice source was playing.
	/// </summary>
	float duckTimeStamp = 0f;
	float duckVolApply = 1f;

	AudioClip[][] cachedBGMClipArrays;

	void Awake()
	{
		AudioClip[] bgmClips = GetCurrentBGMClips();

		shuffleArray = new int[bgmClips.Length];

		for (int i = 0; i < bgmClips.Length; i++)
		{
			shuffleArray[i] = i;
		}

		// Shuffled once per scene, so each race starts at a random track and then walks the order
		// with wraparound.
		RandFuncs.Shuffle(shuffleArray);

		curASIndex = 0;
		curTrackIndex = shuffleArray[0];

		if (bgmAudioSources.Length != 2)
		{
			// DebugBreak only pauses an attached debugger; the method carries on afterwards.
			Debug.DebugBreak();
		}

		bgmAudioSources[0].clip = bgmClips[curTrackIndex];
		bgmAudioSources[0].volume = GetMusicVolume();

		// A single clip simply loops on source 0, so the crossfade loop is never started.
		if (bgmClips.Length == 1)
		{
			bgmAudioSources[0].audio.loop = true;
		}
		else
		{
			StartCoroutine(ChangeMusic());
		}
	}

	void Start()
	{
		duckWatch = GameObject.Find("Audio_Voice");
		// Playback starts here rather than in Awake: 0.2 s of delay from the coroutine, plus 0.1 s
		// from PlayDelayed.
		StartCoroutine("slowStart");
	}
	IEnumerator slowStart()
	{
		yield return new WaitForSeconds(0.2f);
		bgmAudioSources[0].PlayDelayed(0.1f);

	}

	/// <summary>
	/// Loads each path through ResourceManager in order; a result that is not an AudioClip leaves a
	/// null entry at that position.
	/// </summary>
	AudioClip[] _LoadPathArray(IList<string> paths)
	{
		AudioClip[] audioClips = new AudioClip[paths.Count];

		for (int i = 0; i < paths.Count; i++)
		{
			AudioClip audioClip = ResourceManager.Instance.Load(paths[i], null) as AudioClip;

			audioClips[i] = audioClip;
		}

		return audioClips;
	}

	/// <summary>
	/// Loads the requested type on first request and reuses the cached array afterwards. It also
	/// drops the cached arrays of every other type, so only one set stays referenced.
	/// </summary>
	AudioClip[] GetBGMClips(BGMType type)
	{
		AudioClip[] audioClips = null;

		if (type == BGMType.Easy)
		{
			if (cachedBgmClipsEasy == null) cachedBgmClipsEasy = _LoadPathArray(BGMPath_Easy);

			audioClips = cachedBgmClipsEasy;
		}
		else
		{
			cachedBgmClipsEasy = null;
		}

		if (type == BGMType.Normal)
		{
			if (cachedBgmClipsNormal == null) cachedBgmClipsNormal = _LoadPathArray(BGMPath_Normal);

			audioClips = cachedBgmClipsNormal;
		}
		else
		{
			cachedBgmClipsNormal = null;
		}

		if (type == BGMType.Hard)
		{
			if (cachedBgmClipsHard == null) cachedBgmClipsHard = _LoadPathArray(BGMPath_Hard);

			audioClips = cachedBgmClipsHard;
		}
		else
		{
			cachedBgmClipsHard = null;
		}

		if (type == BGMType.Unlock)
		{
			if (cachedBgmClipsUnlock == null) cachedBgmClipsUnlock = _LoadPathArray(BGMPath_Unlock);

			audioClips = cachedBgmClipsUnlock;
		}
		else
		{
			cachedBgmClipsUnlock = null;
		}

		if (type == BGMType.Boss)
		{
			if (cachedBgmClipsBoss == null) cachedBgmClipsBoss = _LoadPathArray(BGMPath_Boss);

			audioClips = cachedBgmClipsBoss;
		}
		else
		{
			cachedBgmClipsBoss = null;
		}

		return audioClips;
	}

	AudioClip[] GetCurrentBGMClips()
	{
		BGMType type = BGMType.Normal;

		// A new-girl unlock takes priority over a boss, and both take priority over difficulty;
		// without GameData the Normal set is used.
		if (null != GameData.Instance && GameData.Instance.battleStart.HasNewGirl)
		{
			type = BGMType.Unlock;
		}
		else if (null != GameData.Instance && GameData.Instance.battleStart.HasBoss)
		{
			type = BGMType.Boss;
		}
		else
		{
			EnumBattleDifficulty relativeDifficulty = EnumBattleDifficulty.Normal;

			if (GameData.Instance != null && GameData.Instance.battleStart != null && GameData.Instance.battleStart.HasRelativeDifficulty)
			{
				relativeDifficulty = GameData.Instance.battleStart.RelativeDifficulty;
			}

			// Difficulty values not listed here keep the Normal type set above.
			switch (relativeDifficulty)
			{
				case EnumBattleDifficulty.Extreme:
				case EnumBattleDifficulty.Nightmare:
					type = BGMType.Hard;
					break;

				case EnumBattleDifficulty.Normal:
					type = BGMType.Normal;
					break;

				case EnumBattleDifficulty.Easy:
				case EnumBattleDifficulty.Training:
					type = BGMType.Easy;
					break;
			}
		}

		return GetBGMClips(type);
	}

	void Update()
	{
		string audioName = "Audio_Voice";

		if (duckWatch == null)
		{
			duckWatch = GameObject.Find(audioName);
		}

		if (duckWatch)
		{
			AudioSource AS = duckWatch.GetComponent<AudioSource>();

			if (AS && AS.isPlaying)
			{
				duckTimeStamp = Time.time;
			}
		}

		duckVolApply = 1f;

		// Ducked volume holds for 0.2 s after the voice stops, then eases back linearly. With
		// duckDur 1, a gap of 0.7 s gives p = 0.5, halfway between duckVolume and full volume.
		float timeDiff = Time.time - duckTimeStamp;

		if (timeDiff <= 0.2f)
		{
			duckVolApply = duckVolume;
		}
		else
		{
			float p = Mathf.Clamp01((timeDiff - 0.2f) / duckDur);
			duckVolApply = duckVolume + (1f - duckVolume) * p;
		}

		for (int i = 0; i < bgmAudioSources.Length; i++)
		{
			//only update for those currently playing
			if (bgmAudioSources[i].isPlaying
			   && bgmAudioSources[i].volume != GetMusicVolume() * duckVolApply)
			{
				bgmAudioSources[i].volume = GetMusicVolume() * duckVolApply;
			}
		}
	}


	/// <summary>
	/// Clamps the product of the two VolumeManager music settings to 0..1 and stores it in
	/// bgmVolume before returning it.
	/// </summary>
	public float GetMusicVolume()
	{
        float tempVolume = Mathf.Clamp(VolumeManager.volMusic * VolumeManager.maxVolMusic, 0f, 1f);
		bgmVolume = tempVolume;
		return bgmVolume;
	}

	/// <summary>
	/// Applies the plain music volume without the duck factor; the next Update reapplies ducking to
	/// the playing sources.
	/// </summary>
	public void ChangeMusicVolume()
	{
		for (int i = 0; i < bgmAudioSources.Length; i++)
		{
			if (bgmAudioSources[i].isPlaying)
			{
				bgmAudioSources[i].volume = GetMusicVolume();
			}
		}
	}


	IEnumerator ChangeMusic()
	{
		// Remaining time is the clip length minus the playback position. For example, a 120 s clip
		// at position 0 schedules the crossfade to begin after 118 s.
		float curSeekTime = bgmAudioSources[curASIndex].audio.time;
		float curClipLength = bgmAudioSources[curASIndex].clip.length;
		float waitTime = curClipLength - curSeekTime;

		yield return new WaitForSeconds(0.01f);//wait until the AudioSource is prepared;

		StartCoroutine(CrossFade(waitTime - 2));
	}


	IEnumerator CrossFade(float delayTime)
	{
		yield return new WaitForSeconds(delayTime);

		float timeCounter = 0f;

		// Alternates the sources and advances the track index modulo the clip count, so after the
		// last entry the order wraps to the start.
		int nextASIndex = (curASIndex == 0) ? 1 : 0;
		int nextTrackIndex = (curTrackIndex + 1) % GetCurrentBGMClips().Length;
		int nextRandomIndex = shuffleArray[nextTrackIndex];

		//use a fresh copy of Current AudioClips.
		AudioClip[] curClips = GetCurrentBGMClips();

		bgmAudioSources[nextASIndex].clip = curClips[nextRandomIndex];
		bgmAudioSources[nextASIndex].volume = 0f;
		bgmAudioSources[nextASIndex].Play();

		// timeCounter adds the frame's deltaTime on each pass and is clamped to exactly 1, so the
		// loop ends after roughly one second of fade.
		while (!Mathf.Approximately(timeCounter, 1f))
		{
			timeCounter = Mathf.Clamp01(timeCounter + Time.deltaTime);

			bgmAudioSources[curASIndex].volume = GetMusicVolume() * (1f - timeCounter);
			bgmAudioSources[nextASIndex].volume = GetMusicVolume() * timeCounter;

			yield return new WaitForSeconds(0.02f);
		}

		// Stopping and clearing the faded-out source readies it for the next crossfade before the
		// indices swap.
		bgmAudioSources[curASIndex].audio.Stop();
		bgmAudioSources[curASIndex].clip = null;

		curASIndex = nextASIndex;
		curTrackIndex = nextTrackIndex;

		// Re-arms the cycle, timed from the new source's position.
		StartCoroutine(ChangeMusic());
	}
}
