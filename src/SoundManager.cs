/*
 * Plays sound effects, ambient loops, tier sounds and character voice lines through three
 * AudioSources on one lazily created singleton object. The Instance getter finds or builds that
 * object; Initialize, which adds the sources, runs only when the getter builds it.
 * InitBattleVoiceCache preloads battle voices into voiceAudioClips and battleVoiceNameList, which
 * GetCachedAudioClip and the voice pickers then read. PlaySound calls GetPlayableVoice, which
 * turns an event name into a file name using rotation state in arrayLastPlayed and the static
 * played fields, and then GetPlayableVoice_ settles on the final cached name. Other voices are
 * loaded by a path built from the girl id and the locale country code.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	/// <summary>
	/// Selects which AudioSource Play uses; AMBI and BATTLE share battleAudioSource and differ only
	/// in the loop flag they set.
	/// </summary>
	public enum SOUND_TYPE
	{
		SFX,
		VOICE,
		BATTLE,
		AMBI,
	}
	
	/// <summary>
	/// Created by Initialize, which Instance calls only when it creates the object, not when it
	/// finds an existing one by name.
	/// </summary>
	private AudioSource sfxAudioSource;
	private AudioSource voiceAudioSource;
	private AudioSource battleAudioSource;
	/// <summary>
	/// Together with functionName, copied onto a VoiceManagerCallback with the clip length each
	/// time PlayVoice(AudioClip) plays a clip.
	/// </summary>
	public GameObject target;
	public string functionName;
	/// <summary>
	/// Holds the last clamped value returned by GetEffectVolume; voiceVolume does the same for
	/// GetVoiceVolume.
	/// </summary>
	private float effectVolume;
	private float voiceVolume;
	/// <summary>
	/// Scratch list reused by GetPlayableVoice_: it is created once and cleared on every later
	/// call.
	/// </summary>
	private List<string> fileNameList;
	
	/// <summary>
	/// Stays null until InitBattleVoiceCache runs, and GetCachedAudioClip treats null as an empty
	/// cache. Keys are clip names for "ba_" files and the lowercase file name for girl voices.
	/// </summary>
	private Dictionary<string, AudioClip> voiceAudioClips = null;
	private List<string> battleVoiceNameList = null;
    public GameObject voiceListPrefab = null;
	/// <summary>
	/// Set true only after every async load started by InitBattleVoiceCache has reported back;
	/// callers poll HasBattleVoiceInitialized.
	/// </summary>
	private bool hasBattleVoiceInitialized = false;

    /// <summary>
    /// Reset in OnDestroy, so the next Instance access searches for or builds a new object.
    /// </summary>
    static SoundManager instance = null;

    public static SoundManager Instance
    {
       get
		{
		   if(instance == null)
		   {
			   // First looks for an existing object named "SoundManager", and builds one only if
			   // that search fails.
			   GameObject go = GameObject.Find("SoundManager");
			   if(go != null)
			   {
				   instance = go.GetComponent<SoundManager>();
			   }
		   }
		   
		   if(instance == null)
		   {
			   // A Quad primitive is used as the host; its collider and renderer are disabled so
			   // it neither collides nor draws.
			   instance = GameObject.CreatePrimitive(PrimitiveType.Quad).AddComponent<SoundManager>();
			   instance.gameObject.GetComponent<Collider>().enabled = false;
			   instance.name = "SoundManager";
			   instance.renderer.enabled = false;
			   instance.Initialize();
		   }
		   
           return instance;
       }
    }
	
	void OnDestroy()
	{
		instance = null;
	}

    void Initialize()
	{
		sfxAudioSource = gameObject.AddComponent<AudioSource>();
		voiceAudioSource = gameObject.AddComponent<AudioSource>();
		battleAudioSource = gameObject.AddComponent<AudioSource>();
	}
	
	void Awake()
	{
		hasBattleVoiceInitialized = false;
	}
	
	/// <summary>
	/// Indices into the three parallel tables below, in arrayHash order: 0 Battle_Bad, 1
	/// Battle_Close, 2 Battle_Drift, 6 Battle_Losing, 7 Battle_Nitro, 9 Battle_Winning, 24
	/// Consolation_Peevish.
	/// </summary>
	private static int cBattleClose = 1;
	private static int cBattleDrift = 2;
	private static int cBattleLosing = 6;
	private static int cBattleNitro = 7;
	private static int cBattleWinning = 9;
	private static int cConsolationPeevish = 24;
	
	/// <summary>
	/// Last file index chosen for each drift group in GetPlayableVoice_; being static, these are
	/// shared by every instance.
	/// </summary>
	public static int playedIndex_BattleDriftA = 0;
	public static int playedIndex_BattleDriftB = 0;
	public static int playedIndex_BattleDriftC = 0;
	
	/// <summary>
	/// Hash of the last file name chosen for each grade; GetPlayableVoice_ skips a pick that equals
	/// it.
	/// </summary>
	public static int playedHash_BattleBad = 0;
	public static int playedHash_BattleGood = 0;
	public static int playedHash_BattleExcellent = 0;
	public static int playedHash_BattlePerfect = 0;
	
	/// <summary>
	/// Evaluates to 25, which is the length of arrayLastPlayed, arrayHash and arrayRandomCount.
	/// </summary>
	private static int cMax = cConsolationPeevish + 1;
	/// <summary>
	/// -1 means the event has not played since the last ClearPlayHistory; otherwise it stores the
	/// last variant index chosen.
	/// </summary>
	private int[] arrayLastPlayed = new int[] {
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1, -1, -1, -1, -1, -1,
		-1, -1, -1, -1, -1
	};
	/// <summary>
	/// GetPlayableVoice finds an event's row by comparing the hash of its argument against these
	/// entries.
	/// </summary>
	private static int[] arrayHash = new int[] {
		("Battle_Bad").GetHashCode(),
		("Battle_Close").GetHashCode(),
		("Battle_Drift").GetHashCode(),
		("Battle_Excellent").GetHashCode(),
		("Battle_Find").GetHashCode(),
		("Battle_Good").GetHashCode(),
		("Battle_Losing").GetHashCode(),
		("Battle_Nitro").GetHashCode(),
		("Battle_Perfect").GetHashCode(),
		("Battle_Winning").GetHashCode(),
		
		("Cheer_Up_Basic").GetHashCode(),
		("Cheer_Up_Easy").GetHashCode(),
		("Cheer_Up_Hard").GetHashCode(),
		("Cheer_Up_Peevish").GetHashCode(),
		
		("Congratulate_Basic").GetHashCode(),
		("Congratulate_Easy").GetHashCode(),
		("Congratulate_Hard").GetHashCode(),
		("Congratulate_Peevish").GetHashCode(),
		
		("Consolation_Basic_Bad").GetHashCode(),
		("Consolation_Basic_Good").GetHashCode(),
		("Consolation_Easy_Bad").GetHashCode(),
		("Consolation_Easy_Good").GetHashCode(),
		("Consolation_Hard_Bad").GetHashCode(),
		("Consolation_Hard_Good").GetHashCode(),
		("Consolation_Peevish").GetHashCode()
	};

	/// <summary>
	/// Number of lettered variants (_A to _D) for each event, in arrayHash order; for example,
	/// Battle_Good has 4 and Battle_Drift has 3.
	/// </summary>
	private static int[] arrayRandomCount = new int[] {
		2, 1, 3, 1, 1, 4, 1, 3, 3, 1,
		1, 1, 1, 1, 1, 1, 1, 1, 1, 1,
		1, 1, 1, 1, 1
	};
    
	/// <summary>
	/// Empties both caches while keeping their instances, then resets all rotation history.
	/// </summary>
	public void ClearCache()
	{
		if(voiceAudioClips != null)
			voiceAudioClips.Clear();
		if(battleVoiceNameList != null)
			battleVoiceNameList.Clear();
		
		ClearPlayHistory();
	}
    
    /// <summary>
    /// Instantiates the voice list once and groups its "country\file" entries by country. For
    /// example, "EN\x" adds "x" to the "EN" list, and entries without exactly one backslash are
    /// skipped.
    /// </summary>
    void InitVoiceListPrefab()
    {
        if ((null == voiceListPrefab))
        {
            voiceListPrefab = Instantiate(Resources.Load("Sound/VoiceListPrefab")) as GameObject;
			
			string countryCode = Locale.GetVoiceCountryCode().ToString();
			VoiceFileList fileList = voiceListPrefab.GetComponent<VoiceFileList>();
			
			// The grouping is built only while null, so once it has been stored on the component
			// it is reused as is.
			if(fileList.dicBattleVoice == null)
			{
				fileList.dicBattleVoice = new Dictionary<string, List<string>>();
				
				foreach(string filename in fileList.battleVoiceFiles)
				{
					string[] splitData = filename.Split('\\');
					
					if(splitData.Length != 2)
						continue;
					
					if(!fileList.dicBattleVoice.ContainsKey(splitData[0]))
					{
						List<string> oneVoiceFiles = new List<string>();
						oneVoiceFiles.Add(splitData[1]);
						
						fileList.dicBattleVoice.Add(splitData[0], oneVoiceFiles);				
					}
					else
					{
						fileList.dicBattleVoice[splitData[0]].Add(splitData[1]);
					}
				}
			}

			if(fileList.dicScriptVoice == null)
			{
				fileList.dicScriptVoice = new Dictionary<string, List<string>>();
				
				foreach(string filename in fileList.scriptVoiceFiles)
				{
					string[] splitData = filename.Split('\\');
					
					if(splitData.Length != 2)
						continue;
					
					if(!fileList.dicScriptVoice.ContainsKey(splitData[0]))
					{
						List<string> oneVoiceFiles = new List<string>();
						oneVoiceFiles.Add(splitData[1]);
						
						fileList.dicScriptVoice.Add(splitData[0], oneVoiceFiles);				
					}
					else
					{
						fileList.dicScriptVoice[splitData[0]].Add(splitData[1]);
					}
				}
			}
        }
    }
	
	/// <summary>
	/// Accepts names that start with "vo" plus the id. Below familiarity 3, "_f4" files are
	/// rejected; from 3 up, "_f3" files are rejected. After that, only the nine listed battle
	/// events pass.
	/// </summary>
	private bool IsValidGirlVoiceFile(string filename, int passengerGirlId, int passengerGirlFamiliarityLevel)
	{
		string searchKey = "vo" + passengerGirlId;
		if(!filename.StartsWith(searchKey))
		{
			return false;
		}
		
		if(passengerGirlFamiliarityLevel < 3)
		{
			if(filename.Contains("_f4"))
				return false;
		}
		else if(2 < passengerGirlFamiliarityLevel)
		{
			if(filename.Contains("_f3"))
				return false;
		}
		
		if(filename.Contains("Battle_Drift") ||
		   filename.Contains("Battle_Close") ||
		   filename.Contains("Battle_Winning") ||
		   filename.Contains("Battle_Losing") ||
		   filename.Contains("Battle_Excellent") ||
		   filename.Contains("Battle_Perfect") ||
		   filename.Contains("Battle_Good") ||
		   filename.Contains("Battle_Bad") ||
		   filename.Contains("Battle_Nitro"))
		{
			return true;
		}
		return false;
	}
	
	public bool HasBattleVoiceInitialized()
	{
		return hasBattleVoiceInitialized;
	}
	
	/// <summary>
	/// Clears the ready flag first; the early exits (car sound disabled, no prefab, negative id)
	/// leave it false. Each run replaces both caches with new instances.
	/// </summary>
	public IEnumerator InitBattleVoiceCache(int passengerGirlId, int passengerGirlFamiliarityLevel)
	{
		hasBattleVoiceInitialized = false;
		if (CarSoundController.disableCarSound)
        {
			yield break;
        }
		
		InitVoiceListPrefab();
		if(null == voiceListPrefab)
			yield break;
		
		if(0 > passengerGirlId)
			yield break;
		
		voiceAudioClips = new Dictionary<string, AudioClip>();
		battleVoiceNameList = new List<string>();
		
		VoiceFileList fileList = voiceListPrefab.GetComponent<VoiceFileList>();
		
		foreach(string filename in fileList.inGameFiles)
		{
			// "ba_" files are loaded synchronously. Dictionary.Add throws if two loaded clips
			// share a name.
			if(filename.StartsWith("ba_"))
			{
				string voiceSFV = "Sound/Car/" + filename;
				
				AudioClip voiceAudioClip = ResourceManager.Instance.Load(voiceSFV) as AudioClip;
				if ( null == voiceAudioClip )
					continue;

				voiceAudioClips.Add(voiceAudioClip.name, voiceAudioClip);
				battleVoiceNameList.Add(filename);
			}
		}
			
		List<KeyValuePair<string, string>> voicePaths = new List<KeyValuePair<string, string>>();
		string countryCode = Locale.GetVoiceCountryCode().ToString();
		// Falls back to "EN" when the locale has no battle voices; if "EN" is missing too, no girl
		// voices are queued.
		if(!fileList.dicBattleVoice.ContainsKey(countryCode))
            countryCode = "EN";
    
		if(fileList.dicBattleVoice.ContainsKey(countryCode))
		{
			foreach(string filename in fileList.dicBattleVoice[countryCode])
			{
				if(!IsValidGirlVoiceFile(filename, passengerGirlId, passengerGirlFamiliarityLevel))
					continue;
				
				// May swap an "_Emotion_" file for a sibling variant before the path is built.
				string randomFilename = RandomVoiceFilter(filename);
				
				// The prefix is forced to lowercase "vo", and the five characters after it are
				// taken as the girl id. For example, "vo10001_Battle_Good_A_f3" gives "10001", and
				// a name shorter than seven characters throws.
				randomFilename = randomFilename.Replace("Vo", "vo").Replace("VO", "vo");
				string girlID = randomFilename.Substring(2, 5);
				string path = string.Empty;
				// Pre-downloaded voices live under a separate "PreDownload" root.
				if(PatchManager.Instance.isPreDownloadVoice(randomFilename)){
					path = string.Format("Sound/Voice/PreDownload/vo{0}/{1}/{2}",girlID, countryCode, randomFilename);
				}else{
					path = string.Format("Sound/Voice/vo{0}/{1}/{2}", girlID, countryCode, randomFilename);
				}
				
				voicePaths.Add(new KeyValuePair<string, string>(randomFilename, path));
			}
		}
		int loadCount = 0;
		for(int i = 0; i < voicePaths.Count; ++i)
		{
			string filename = voicePaths[i].Key;
			string path = voicePaths[i].Value;
			
			// The file name is passed as the bind parameter and becomes the cache key. loadCount
			// is incremented on failure too, so the wait loop below can finish.
			IEnumerator ienum = ResourceManager.Instance.ILoadAsync(path, (UnityEngine.Object obj, System.Object param) => {
				string bindingInfo = (string)param;
				if(obj != null)
				{
					AudioClip clip = obj as AudioClip;
					
					voiceAudioClips.Add(bindingInfo, clip);
					battleVoiceNameList.Add(bindingInfo);
				}
				
				++loadCount;
			}, true, filename, typeof(AudioClip));
			
			// Each load is awaited in turn, so the loads run one at a time.
			yield return StartCoroutine(ienum);
		}
		
		// Waits for any callbacks that have not fired yet, since loadCount must reach the number
		// of queued paths.
		while(loadCount < voicePaths.Count)
			yield return null;
		
		hasBattleVoiceInitialized = true;
	}
	
	/// <summary>
	/// Returns null outside a battle, before the cache is built, or while a Losing, Close or
	/// Winning clip is still playing. In that last case PlaySfx and PlayTier fall back to loading,
	/// and PlaySound plays nothing.
	/// </summary>
	private AudioClip GetCachedAudioClip(string voiceSFV)
	{
		if(null == BattleManager.Instance)
           	return null;
		
		if(voiceAudioClips == null)
			return null;
		
		if(null != voiceAudioSource)
		{
			if(null != voiceAudioSource.clip)
			{
				if(voiceAudioSource.clip.name.Contains("Battle_Losing") ||
					voiceAudioSource.clip.name.Contains("Battle_Close") ||
					voiceAudioSource.clip.name.Contains("Battle_Winning"))
				{
					if(voiceAudioSource.isPlaying)
						return null;
				}
			}
		}
		
		AudioClip voiceAudioClip;
		if(voiceAudioClips.TryGetValue(voiceSFV, out voiceAudioClip))
		{
			return voiceAudioClip;
		}
		
		return null;
	}
	
	private void ClearPlayHistory()
	{
		for(int i = 0; i < cMax; ++i)
			arrayLastPlayed[i] = -1;
		
		playedIndex_BattleDriftA = 0;
		playedIndex_BattleDriftB = 0;
		playedIndex_BattleDriftC = 0;
		
		playedHash_BattleBad = 0;
		playedHash_BattleGood = 0;
		playedHash_BattleExcellent = 0;
		playedHash_BattlePerfect = 0;
	}

    public AudioSource Play( AudioClip clip, Vector3 point, SOUND_TYPE soundType)
    {
		return Play( clip, point, 1.0f, 1.0f, soundType);
	}
	 
	public AudioSource Play( AudioClip clip, Vector3 point, float volume, SOUND_TYPE soundType)
    {
		return Play( clip, point, volume, 1.0f, soundType);
	}

	public AudioSource Play( AudioClip clip, Vector3 point, float volume, float pitch, SOUND_TYPE soundType)
    {
		AudioSource audio = null;
		
		// Only the VOICE case changes volume, filter or pan; the other cases only choose the
		// source and set its loop flag.
		switch(soundType)
		{
		case SOUND_TYPE.AMBI:
			audio = battleAudioSource;
			audio.loop = true;
			break;
		case SOUND_TYPE.SFX:
			audio = sfxAudioSource;
			break;
		case SOUND_TYPE.VOICE:
			audio = voiceAudioSource;
			// Voices whose name contains "_battle_" in any case ignore the passed volume and use
			// the race voice volume.
			if(IsRaceVoice(clip.name))
			{
				volume = GetRaceVoiceVolume();
			}
			if (null != audio)
            {
                var lowPass = audio.GetComponent<AudioLowPassFilter>();
                // Drift lines get twice the race volume, clamped to 1 (0.3 gives 0.6, 0.7 gives
                // 1.0), a low-pass cutoff from 3500 to 4499 Hz, and a pan of 0.05 to 0.15. Other
                // voices turn the filter off and recentre the pan, because both persist on the
                // shared source.
                if( (null != clip) && clip.name.Contains("Battle_Drift_") )
                {
					volume = Mathf.Clamp01(GetRaceVoiceVolume() * 2.0f);
                    if (null == lowPass)
                    {
                        lowPass = audio.gameObject.AddComponent<AudioLowPassFilter>();
                    }
                
                    lowPass.enabled = true;
                    lowPass.lowpassResonaceQ = 1.0f;
                    lowPass.cutoffFrequency = UnityEngine.Random.Range(3500, 4500);
                    audio.pan = 0.1f + UnityEngine.Random.Range(-0.05f, 0.05f);
                }
                else
                {
                    if (null != lowPass)
                    {
                        lowPass.enabled = false;
                    }
                    audio.pan = 0.0f;
                }
            }
			break;
		case SOUND_TYPE.BATTLE:
			audio = battleAudioSource;
			audio.loop = false;
			break;
		}
		
		// A null clip leaves the source untouched, but the source is still returned.
		if(clip)
		{
			audio.clip = clip;
			audio.volume = volume;
			audio.Play();
		}

		return audio;
	}
    
    public void StopVoice()
	{
		if(voiceAudioSource != null)
			voiceAudioSource.Stop();
	}
	
	bool IsRaceVoice(string voiceName)
	{
		bool result = voiceName.ToLower().Contains("_battle_");
		
		return result;
	}
	
	public float GetEffectVolume()
    {
        // Clamps the stored setting into 0 to 1, so for example 1.3 becomes 1.
        float Volume = Mathf.Clamp(VolumeManager.volEffect, 0f, 1f);
        effectVolume = Volume;
        return effectVolume;
    }

	public float GetVoiceVolume()
	{
        float Volume = Mathf.Clamp(VolumeManager.volVoice, 0f, 1f);
        voiceVolume = Volume;
        return voiceVolume;
	}
	
	public float GetRaceVoiceVolume()
	{
		// 경기 음성의 볼륨은 게임 내부의 볼륨에는 영향을 받지 않는다.
        return Mathf.Clamp(VolumeManager.volRaceVoice, 0.0f, 1.0f);
	}

    /// <summary>
    /// battleAudioSource also carries BATTLE tier sounds, so this stops those as well.
    /// </summary>
    public void ForceCancelAmbi()
    {
        if (battleAudioSource.isPlaying)
        {
            battleAudioSource.Stop();
        }
    }

    /// <summary>
    /// Tries ResourceManager first and then Resources under "Sound/Sfx/". The callback receives the
    /// source, or null if neither load finds the clip.
    /// </summary>
    public void PlayAmbi(string filename, Action<AudioSource> audioSourceCallback = null)
    {
        string assetPath = "Sound/Sfx/" + filename;
        AudioClip ambiAudioClip = ResourceManager.Instance.Load(assetPath) as AudioClip;
        if (null == ambiAudioClip)
        {
            ambiAudioClip = Resources.Load(assetPath) as AudioClip;
        }
        if (null != ambiAudioClip)
        {
            if (null != audioSourceCallback)
                audioSourceCallback.Invoke(Play(ambiAudioClip, new Vector3(0.0f, 0.0f, 0.0f), GetEffectVolume(), SOUND_TYPE.AMBI));
            else
                Play(ambiAudioClip, new Vector3(0.0f, 0.0f, 0.0f), GetEffectVolume(), SOUND_TYPE.AMBI);
            return;
        }

        if (null != audioSourceCallback)
        {
            audioSourceCallback.Invoke(null);
        }
    }

    public void PlaySfx(string filename, Action<AudioSource> audioSourceCallback = null)
    {
        if (CarSoundController.disableCarSound)
        {
            return;
        }
		// The bare file name is tried against the battle voice cache first, so cached voices can
		// be played through the SFX source.
		AudioClip sfxAudioClip = GetCachedAudioClip(filename);
		
		if(null == sfxAudioClip)
		{
			string assetPath = "Sound/Sfx/" + filename;
			sfxAudioClip = ResourceManager.Instance.Load(assetPath) as AudioClip;
			if(sfxAudioClip == null)
			{
				sfxAudioClip = Resources.Load(assetPath) as AudioClip;
			}
		}
        if (null != sfxAudioClip)
        {
			if(null != audioSourceCallback)
				audioSourceCallback.Invoke(Play(sfxAudioClip, new Vector3(0.0f, 0.0f, 0.0f), GetEffectVolume(), SOUND_TYPE.SFX));
            else
	            Play(sfxAudioClip, new Vector3(0.0f, 0.0f, 0.0f), GetEffectVolume(), SOUND_TYPE.SFX);
            return;
        }
		
		if(null != audioSourceCallback)
		{
			audioSourceCallback.Invoke(null);
			return;
		}
    }

    /// <summary>
    /// Search order is: cache, then ResourceManager under "Sound/Tier/", then ResourceManager under
    /// "Sound/Sfx/", then Resources under "Sound/Sfx/". Volume is the effect volume times boost,
    /// e.g. 0.8 times 1.5 is 1.2. The callback is not invoked when nothing is found.
    /// </summary>
    public void PlayTier(string filename, Action<AudioSource> audioSourceCallback = null, float boost = 1f)
    {
        if (CarSoundController.disableCarSound)
        {
            return;
        }

        AudioClip sfxAudioClip = null;
        string path = "Sound/Tier/" + filename;
        sfxAudioClip = GetCachedAudioClip(filename);
        if (null == sfxAudioClip)
        {
            sfxAudioClip = ResourceManager.Instance.Load(path) as AudioClip;
        }
        if (null == sfxAudioClip)
        {
            path = "Sound/Sfx/" + filename;
            sfxAudioClip = ResourceManager.Instance.Load(path) as AudioClip;
        }

        if (sfxAudioClip == null)
        {
            path = "Sound/Sfx/" + filename;
            sfxAudioClip = Resources.Load(path) as AudioClip;
        }

        if (null != sfxAudioClip)
        {
            if (null != audioSourceCallback)
                audioSourceCallback.Invoke(Play(sfxAudioClip, new Vector3(0.0f, 0.0f, 0.0f), (GetEffectVolume() * boost), SOUND_TYPE.BATTLE));
            else
                Play(sfxAudioClip, new Vector3(0.0f, 0.0f, 0.0f), (GetEffectVolume() * boost), SOUND_TYPE.BATTLE);
            return;
        }
    }
    
    private bool IsPlayingVoice()
    {
        // The bool cast uses Unity's destroyed-object check, not just a null reference test.
        if ((bool)voiceAudioSource)
        {
            return (voiceAudioSource.isPlaying);
        }

        return false;
    }

    public void ForceCancelVoice()
    {
        if (voiceAudioSource.isPlaying)
        {
            voiceAudioSource.Stop();
        }
    }
	
	/// <summary>
	/// Stored only when lastRandom is 0, either initially or after a first pick of 0. Later picks
	/// add a random 0 to count-2 to this stored value, modulo count.
	/// </summary>
	int lastRandom = 0;
	private string RandomVoiceFilter(string filename)
    {
		
		if(!filename.Contains("_Emotion_"))
		{
			return filename;
		}
		
		// Only names with exactly three underscore-separated parts are expanded. Candidates are
		// the script voice entries that contain that name, and fewer than two candidates keeps the
		// original.
		int cut = filename.ToString().Split('_').Length;
		if(cut == 3)
		{
			string confirmName = filename.ToString().Split('_')[0] + "_" + filename.ToString().Split('_')[1] + "_" + filename.ToString().Split('_')[2];
			
			List<string> filenameItems = new List<string>();
			
			if(null == voiceListPrefab)
			{
				InitVoiceListPrefab();
			}
			
			if(null == voiceListPrefab)
				return filename;
			
			VoiceFileList fileList = voiceListPrefab.GetComponent<VoiceFileList>();
			
			string countryCode = Locale.GetVoiceCountryCode().ToString();
			if(!fileList.dicScriptVoice.ContainsKey(countryCode))
                countryCode = "EN";
    
			if(fileList.dicScriptVoice.ContainsKey(countryCode))
			{
				foreach(string filterFilename in fileList.dicScriptVoice[countryCode])
				{
					if(filterFilename.Contains(confirmName))
					{
						filenameItems.Add(filterFilename);
					}
				}
			}
			
			if(2 <= filenameItems.Count)
			{
				int indexVoice;
				if(lastRandom == 0)
				{
					indexVoice = UnityEngine.Random.Range(0, filenameItems.Count);
					lastRandom = indexVoice;
				}
				else
				{
					indexVoice = UnityEngine.Random.Range(0, filenameItems.Count - 1);
					indexVoice += lastRandom;
					indexVoice %= filenameItems.Count;
				}
			
				return filenameItems[indexVoice];
			}
			else
			{
	        	return filename;
			}
		}
		else
		{
			
			return filename;
		}
    }
	
	/// <summary>
	/// In the editor without bundles this defers to PlayVoice. Otherwise it reads the bundle
	/// version and URL from PlayerPrefs, keyed by the folder path without a trailing slash, and
	/// reports null if either is missing.
	/// </summary>
	public void PlayVoiceForce(string filename, Action<AudioSource> audioSourceCallback = null)
    {
		if (Application.isEditor && !ResourceManager.IsLoadFromBundle) {
			PlayVoice(filename, null, audioSourceCallback);
		}
		else {
            filename = filename.Replace("Vo", "vo").Replace("VO", "vo");
	        string girlID = filename.Substring(2, 5);		
        	string countryCode = Locale.GetVoiceCountryCode().ToString();
			
			string key = string.Empty;
			string assetName = string.Empty;
			if(PatchManager.Instance.isPreDownloadVoice(filename)){
				key = "Sound/Voice/PreDownload/vo" + girlID + "/" + countryCode + "/";
				assetName = filename;
			}else{
				key = "Sound/Voice/vo" + girlID + "/" + countryCode + "/";
				assetName = filename;
			}
				
			if(key.EndsWith("/")){
	            key = key.Substring(0,  key.Length - 1);
			}
			
			var version = PlayerPrefs.GetInt(key, -1);
			var url = PlayerPrefs.GetString(PatchManager.BUNDLE_URL_PREFS + key, string.Empty);
			
            if (version < 0 || url == string.Empty) {
            	if (null != audioSourceCallback)
            		audioSourceCallback(null);
        		return;
            }
			
            StartCoroutine(IPlayVoiceForce(url, version, assetName, audioSourceCallback));
		}
		return;
	}
	
	private IEnumerator IPlayVoiceForce(string url, int version, string assetName, Action<AudioSource> audioSourceCallback)
	{		
		var existFile = false;
		AudioClip voiceAudioClip = null;
		
		// Uses the cached bundle when the version matches, otherwise downloads it.
		using (WWW www = WWW.LoadFromCacheOrDownload(url, version)) {
			yield return www;
			
			if (www.error == null) {
				AssetBundle bundle = www.assetBundle;
				if (null != bundle) {
					voiceAudioClip = bundle.Load(assetName, typeof(AudioClip)) as AudioClip;
					if(null != voiceAudioClip) {
						existFile = true;
						voiceAudioSource = PlayVoice(voiceAudioClip);
					}
					if (null != audioSourceCallback) {
						if(null != voiceAudioSource)
							audioSourceCallback(voiceAudioSource);
						else
							audioSourceCallback(null);
					}
					// Unload(false) releases the bundle while keeping the already loaded clip
					// alive for playback.
					bundle.Unload(false);
				}
			}
		}
		
		if(!existFile && (null != audioSourceCallback))
		{
			audioSourceCallback(null);
		}
	}
	
    /// <summary>
    /// Outside a battle, a voice that is already playing is stopped. In a battle it is never
    /// interrupted: the callback gets the current source and nothing new loads. Loading is async,
    /// so the callback fires later from ResourceManager.
    /// </summary>
    public void PlayVoice(string filename, 
                          UIGirl girl = null, 
                          Action<AudioSource> audioSourceCallback = null)
    {
        if (CarSoundController.disableCarSound)
        {
            return;
        }

        if (null == BattleManager.Instance)
        {
            if (voiceAudioSource && IsPlayingVoice())
            {
                voiceAudioSource.Stop();
            }
        }
        else
        {
            if (IsPlayingVoice())
            {
                if (null != audioSourceCallback)
                {
                    if (null != voiceAudioSource)
                        audioSourceCallback(voiceAudioSource);
                    else
                        audioSourceCallback(null);
                }
                return;
            }
        }
		
		filename = RandomVoiceFilter(filename);

        filename = filename.Replace("Vo", "vo").Replace("VO", "vo");
        string girlID = filename.Substring(2, 5);
        AudioClip voiceAudioClip = null;
        

        string countryCode = Locale.GetVoiceCountryCode().ToString();
		string key = string.Empty;
		
		if(PatchManager.Instance.isPreDownloadVoice(filename)){
			key = "Sound/Voice/PreDownload/vo" + girlID + "/" + countryCode + "/"+ filename;
		}else{
			key = "Sound/Voice/vo" + girlID + "/" + countryCode + "/" + filename;
		}
		
	    ResourceManager.Instance.LoadAsync(key, (UnityEngine.Object obj, System.Object param) => {
				if (obj != null) {
					voiceAudioClip = obj as AudioClip;
				    if (voiceAudioClip) {
						voiceAudioSource = PlayVoice(voiceAudioClip);
				        if (null != girl) {
				        	girl.PlayMouthAnimation(voiceAudioClip.length);
				        }
				    }

					if (null != audioSourceCallback) {
				        if (null != voiceAudioSource)
				            audioSourceCallback(voiceAudioSource);
				        else
				            audioSourceCallback(null);
				    }
				} else {
					if(null != audioSourceCallback)
					{
						audioSourceCallback(null);
					}
				}
			}, true, null, typeof(AudioClip));
    }
    

	/// <summary>
	/// Plays on the voice source at the voice volume. When target and functionName are set, it arms
	/// a VoiceManagerCallback to fire after clip.length.
	/// </summary>
	public AudioSource PlayVoice(AudioClip clip)
    {
        AudioSource audio = Play(clip, new Vector3(0.0f, 0.0f, 0.0f), GetVoiceVolume(), SOUND_TYPE.VOICE);
        if (null != audio) {
	        if (null != target && null != functionName) {
		        var voiceManagerCallback = audio.gameObject.GetComponent<VoiceManagerCallback>();
		        if (null == voiceManagerCallback) {
		            voiceManagerCallback = audio.gameObject.AddComponent<VoiceManagerCallback>();
		        }
		        voiceManagerCallback.target = target;
		        voiceManagerCallback.functionName = functionName;
		        voiceManagerCallback.SetTrigger(clip.length);
	        }
		}
		
		return audio;
	}
    
    /// <summary>
    /// Returns true only when a cached clip was found and played; audioLength gives callers the
    /// clip length, or 0 when nothing played.
    /// </summary>
    public bool PlaySound(string arg, int girlid, int affection, out float audioLength)
	{
		string soundFile = GetPlayableVoice(arg, girlid, affection);
		
		if (null != soundFile)
		{
			AudioClip audioClip = GetCachedAudioClip(soundFile);
			if(null != audioClip)
			{
				audioLength = audioClip.length;
				Play(audioClip, new Vector3(0.0f, 0.0f, 0.0f), GetVoiceVolume(), SOUND_TYPE.VOICE);
                
				return true;
			}
		}
		
		audioLength = 0.0f;
		
		return false;
	}
	
	string GetPlayableVoice_(int affection, string voiceArg)
	{
		// Familiarity 2 or below yields suffix 3, otherwise 4. For example,
		// "vo10001_Battle_Good_A_f" becomes "..._f4", matching the filter in IsValidGirlVoiceFile.
		int randomBound = 4;
		if(affection <= 2)
			randomBound = 3;
		
		InitVoiceListPrefab();
		if(null == fileNameList)
			fileNameList = new List<string>();
		else
			fileNameList.Clear();
		
		string disassembled = voiceArg + randomBound;

		// Names not ending in "_f" (drift and nitro) are matched by substring against cached
		// names; returns null when none match.
		if (voiceArg.Length > 2 && voiceArg.Substring(voiceArg.Length - 2) != "_f")
		{
			int count = 0;
			if (null != battleVoiceNameList)
			{
	            foreach ( string item in battleVoiceNameList )
				{
					if ( item.Contains( voiceArg ) )
					{
						++count;
						fileNameList.Add( item );
					}
				}
			}
			
			if (0 == count)
					return null;

	    	int index = UnityEngine.Random.Range(0, count);

			// With more than two matches, 1 to count-1 is added to the last index modulo count, so
			// the pick never repeats. For example, count 4, last 3 and a draw of 2 give 5 % 4 = 1.
			if ( voiceArg.Contains("Battle_Drift_A") && 2 < count )
			{
				index = UnityEngine.Random.Range(1, count);
				index = (index + playedIndex_BattleDriftA) % count;
				playedIndex_BattleDriftA = index;
			}
			else if ( voiceArg.Contains("Battle_Drift_B") && 2 < count )
			{
				index = UnityEngine.Random.Range(1, count);
				index = (index + playedIndex_BattleDriftB) % count;
				playedIndex_BattleDriftB = index;
			}
			else if ( voiceArg.Contains("Battle_Drift_C") && 2 < count )
			{
				index = UnityEngine.Random.Range(1, count);
				index = (index + playedIndex_BattleDriftC) % count;
				playedIndex_BattleDriftC = index;
			}

			if(0 != fileNameList.Count)
	    	{
	    		disassembled = fileNameList[index];
	    	}
			else
	    	{
	    		disassembled = voiceArg + "_" + 1;
	    	}
		}

		// For the graded "_f" names, the pick is skipped with null when its hash equals the last
		// one played for that grade.
		if (voiceArg.Length > 2 && voiceArg.Substring(voiceArg.Length - 2) == "_f")
		{
			if (voiceArg.Contains("Battle_Bad")) 
			{
                if (playedHash_BattleBad == disassembled.GetHashCode())
                {
                    SLog.Log( "Battle_Bad" + " Skipped. - Same file have been played.");
                    return null;
                }
				else
				{
					playedHash_BattleBad = disassembled.GetHashCode();
				}
			}
			
			if (voiceArg.Contains("Battle_Good"))
			{
				if (playedHash_BattleGood == disassembled.GetHashCode())
				{
                    SLog.Log("Battle_Good" + " Skipped.");
					return null;
				}
				else
				{
					playedHash_BattleGood = disassembled.GetHashCode();
				}
			}
			
			if (voiceArg.Contains("Battle_Perfect"))
			{
				if (playedHash_BattlePerfect == disassembled.GetHashCode())
				{
                    SLog.Log("Battle_Perfect" + " Skipped.");
					return null;
				}
				else
				{
					playedHash_BattlePerfect = disassembled.GetHashCode();
				}
			}
			
			if (voiceArg.Contains("Battle_Excellect"))
			{
				if (playedHash_BattleExcellent == disassembled.GetHashCode())
				{
                    SLog.Log("Battle_Excellent" + " Skipped.");
					return null;
				}
				else
				{
					playedHash_BattleExcellent = disassembled.GetHashCode();
				}
			}
		}
		
		return disassembled;
	}

	/// <summary>
	/// Battle_NitroShort and Battle_NitroLong become Battle_Nitro with a weak or strong flag. Once
	/// any of Losing, Winning or Close has played, all three return null until ClearPlayHistory
	/// runs.
	/// </summary>
	string GetPlayableVoice(string arg, int girlid, int affection)
	{
		var isWeak = false;
		if (arg.Equals("Battle_NitroShort"))
		{
			isWeak = true;
			arg = "Battle_Nitro";
		}
		
		var isStrong = false;
		if (arg.Equals("Battle_NitroLong"))
		{
			isStrong = true;
			arg = "Battle_Nitro";
		}

		if(arg.Equals("Battle_Losing") || arg.Equals("Battle_Winning") || arg.Equals("Battle_Close")  )
		{
			if( (arrayLastPlayed[cBattleLosing] != -1) || (arrayLastPlayed[cBattleWinning] != -1) || (arrayLastPlayed[cBattleClose] != -1) )
			{
				return null;
			}
		}

		// Linear search of arrayHash; names that are not in the table return null.
		int hashValue = arg.GetHashCode();
		int i = 0;
		for( ; i < cMax; ++i)
		{
			if(arrayHash[i] == hashValue)
				break;
		}
		
		if(i == cMax)
		{
			return null;
		}
      
		int rand;
		string middleName = string.Empty;
		int randMax = arrayRandomCount[i];
		
		switch(randMax)
		{
		// Single-variant events get no letter and are only marked as played.
		case 1:
			middleName = string.Empty;
			arrayLastPlayed[i] = 0;
			break;
		// Two-variant events start on a random letter and then alternate; for example, a stored 0
		// yields "_B" and stores 1.
		case 2:
			middleName = "_A";
			if(arrayLastPlayed[i] == -1)
			{
				arrayLastPlayed[i] = UnityEngine.Random.Range(0, 2);
				if(arrayLastPlayed[i] != 0)
				{
					middleName = "_B";
				}
			}
			else
			{
				if(arrayLastPlayed[i] == 0)
				{
					middleName = "_B";
				}
				
				arrayLastPlayed[i] = (arrayLastPlayed[i] == 0) ? 1 : 0;
			}
			break;
		case 3:
		case 4:
			if(arrayLastPlayed[i] == -1)
			{
				rand = UnityEngine.Random.Range(0, randMax);
			}
			else
			{
				// Skips the last variant. For example, with randMax 3 and last 2, Range(3, 5)
				// gives 3 or 4, which modulo 3 is 0 or 1.
				rand = UnityEngine.Random.Range(arrayLastPlayed[i] + 1, arrayLastPlayed[i] + randMax);
				rand %= randMax;
			}
			// A weak nitro only alternates between _A and _B, and a strong nitro always uses _C.
			if (isWeak)
			{
				if (arrayLastPlayed[i] == -1)
				{
					rand = UnityEngine.Random.Range(0, 2);
				}
				else
				{
					rand = (arrayLastPlayed[i] == 0) ? 1 : 0;
				}
			}
			if (isStrong)
			{
				rand = 2;
			}
            arrayLastPlayed[i] = rand;
			switch(rand)
			{
			case 0: middleName = "_A"; break;
			case 1: middleName = "_B"; break;
			case 2: middleName = "_C"; break;
			case 3: middleName = "_D"; break;
			}

			break;
		default:
			return null;
		}

		// For example, girl 10001, "Battle_Good" and rand 1 give "vo10001_Battle_Good_B_f". Drift
		// and Nitro drop the "_f", which routes them to the substring-match branch of
		// GetPlayableVoice_.
		string disassembled = "vo" + girlid + "_" + arg + middleName + "_f";
		if(hashValue == arrayHash[cBattleDrift] ||
           hashValue == arrayHash[cBattleNitro])
		{
			disassembled = "vo" + girlid + "_" + arg + middleName;
		};
		
		return GetPlayableVoice_(affection, disassembled);
	}
}
