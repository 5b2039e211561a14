/*
 * Builds and drives a car's engine, gear, drift, skid and wind sounds. Start loads clips by car
 * grade and creates one child AudioSource per clip through CreateAudioSource. It also sizes the
 * skid array to the wheel count, and looping sources begin at volume 0. Update and UpdateRPM then
 * set volume and pitch every frame from speed, race state and the tutorial ducking flag. Event
 * methods play one-shots and start the two Fader objects that shape the fixed and shift-down
 * sounds, and pause, stop and resume keep per-source flags so resume restarts only what was
 * flagged. Nearly every entry point returns early when IsSkip reports sound disabled.
 */
using UnityEngine;
using System;
using System.Collections;

public class CarSoundController : MonoBehaviour
{
    /// <summary>
    /// Shared by every instance; when true, IsSkip makes sound setup and updates return early.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public static bool disableCarSound = false;

    /// <summary>
    /// Gates engine throttle volume in UpdateRPM: during READY it follows the needle, and at other
    /// times it is forced to 0.
    /// </summary>
    [System.NonSerialized]
    [HideInInspector]
    public bool fixedSound = true;

    public AudioClip hookaClip = null;
    public AudioClip gearUpClip = null;
    public AudioClip gearDownClip = null;
    public AudioSource gearUpAS = null;
    public AudioSource gearDownAS = null;
    public AudioClip wheelspinClip = null;
    public AudioClip nitroClip = null;
    public AudioSource wheelspinAS = null;
    public AudioSource nitroAS = null;
    public AudioClip[] loopClips;
    public AudioClip[] runGearClips;
    public AudioSource[] loopSources;
    public AudioSource[] runGearSources;
    public AudioClip engineThrottle = null;
    public AudioClip idleThrottle = null;

    public float engineThrottleVolume = 0.1f;
    public float engineThrottlePitchFactor = 1f;
    float idleThrottleVolume = 1f;
    public float idleThrottlePitchFactor = 1f;

    public GameObject enginePosition;

    public AudioClip transmission = null;
    public float transmissionVolume = 0.5f;//기어변속음
    public float transmissionVolumeReverse = 0.5f;
    public float transmissionSourcePitch = 1f;

    public AudioClip brakeNoise = null;
    public float brakeNoiseVolume = 0.2f;

    public AudioClip skidAC = null;
    public AudioClip skidnoloopAC = null;
    public float skidVolume = 1f;
    public float skidPitchFactor = 1f;
    public AudioClip crashHiSpeed = null;
    public AudioClip crashLowSpeed = null;
    public float crashHighVolume = 0.75f;
    public float crashLowVolume = 0.7f;
    public AudioClip scrapeNoise = null;
    public float scrapeNoiseVolume = 1f;
    public AudioClip ABSTrigger = null;
    public AudioClip shiftTrigger = null;
    public float shiftTriggerVolume = 1f;
    public AudioClip wind = null;
    public float windVolume = 1f;
    public AudioClip rollingNoiseGrass = null;
    public AudioClip rollingNoiseSand = null;
    public AudioClip rollingNoiseOffroad = null;

    /// <summary>
    /// Ramped by the fade-in and fade-out coroutines at the end of this class.
    /// </summary>
    public float fadeInFactor = 1f;
    public float fadeOutFactor = 1f;
    /// <summary>
    /// Multiplier applied to throttle, idle, fixed and shift-down volumes while BattleManager
    /// reports tutorial ducking, e.g. a volume of 0.5 becomes 0.2.
    /// </summary>
    float stuckVolume = 0.4f;

    public AudioClip fixedAC = null;
    public AudioSource fixedAS = null;


    /// <summary>
    /// Points at a drift sound: first the wheel skid source given the non-looping skid clip in
    /// Start, then runGearSources[0] once OnEnterDrift runs.
    /// </summary>
    AudioSource shiftdownAS;
    private Fader fixedFader = null;
    private Fader shiftdownFader = null;

    /// <summary>
    /// Returns null when sound is skipped or the clip is missing, so callers must null-check the
    /// result. Each source lives on its own child GameObject at the given local position, so it
    /// moves with the car; looping sources start at volume 0 and stay silent until Update or
    /// UpdateRPM raises them, even when playImmediately starts them.
    /// </summary>
    AudioSource CreateAudioSource(AudioClip clip, bool loop, bool playImmediately, Vector3 position)
    {
        if (this.IsSkip() || clip == null)
            return null;

        GameObject go = new GameObject("audio");
        go.transform.parent = this.transform;
        go.transform.localPosition = position;
        go.transform.localRotation = Quaternion.identity;
        go.AddComponent(typeof(AudioSource));
        go.audio.clip = clip;
        go.audio.playOnAwake = false;
        if (loop)
        {
            go.audio.volume = 0;
            go.audio.loop = true;
        }
        else
        {
            go.audio.loop = false;
        }

        if (playImmediately)
        {
            go.audio.Play();
        }

        return go.audio;
    }


    /// <summary>
    /// 사운드 초기화 하드 코딩.
    /// </summary>
    AudioSource hookaSource;



    AudioSource engineThrottleSource;
    AudioSource idleThrottleSource;
    AudioSource transmissionSource;
    AudioSource brakeNoiseSource;
    AudioSource[] skidSource;
    AudioSource shiftTriggerSource;
    AudioSource windSource;

    [HideInInspector]
    public BattleManager battleManager;
    public BattleCar battleCar;
    bool rimScraping = false;
    float volumeFactor;
    int i, k;

    public float fadeInTime;
    public float fadeOutTime;

    /// <summary>
    /// Without a BattleManager the method returns before anything loads, leaving every source null.
    /// battleManager must be set before IsSkip runs, because in the editor IsSkip treats a null
    /// battleManager as sound off.
    /// </summary>
    void Start()
    {
        if (BattleManager.Instance)
        {
            battleManager = BattleManager.Instance.GetComponent<BattleManager>();
            battleCar = GetComponent<BattleCar>();
        }
        else
            return;

        if (this.IsSkip())
            return;

        ///////////////////////////////////

        Vector3 enginePos = new Vector3(0f, 0f, 0f);
        if (enginePosition != null)
            enginePos = enginePosition.transform.position;

        ///////////////////////////////////
        //엔진음 로드 
        Array.Resize<AudioClip>(ref loopClips, 3);
        // Both clip arrays are forced to three slots so indexes 0 to 2 exist whatever size the
        // inspector gave.
        Array.Resize<AudioClip>(ref runGearClips, 3);


        loopClips[0] = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_looplow") as AudioClip;
        loopClips[1] = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_loopmid") as AudioClip;
        loopClips[2] = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_loophigh") as AudioClip;

        runGearClips[0] = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_rungear1") as AudioClip;
        runGearClips[1] = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_rungear2") as AudioClip;
        runGearClips[2] = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_rungear3") as AudioClip;


        //////////////////////////////////////////
        runGearClips[0] = ResourceManager.Instance.Load("Sound/Car/ba_bmw_shiftdown") as AudioClip;

        // A slot whose clip failed to load ends up with a null source.
        Array.Resize<AudioSource>(ref loopSources, 3);
        Array.Resize<AudioSource>(ref runGearSources, 3);
        for (i = 0; i < 3; i++)
        {
            loopSources[i] = CreateAudioSource(loopClips[i], true, false, Vector3.zero);
            runGearSources[i] = CreateAudioSource(runGearClips[i], true, false, Vector3.zero);
        }
    

        ///////////////////////////////////////////
        hookaClip = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_hook") as AudioClip;

        hookaSource = CreateAudioSource(hookaClip, false, false, enginePos);

        engineThrottle = ResourceManager.Instance.Load("Sound/Car/ba_rpmhigh") as AudioClip;

        engineThrottleSource = CreateAudioSource(engineThrottle, true, false, enginePos);
        fixedAC = ResourceManager.Instance.Load("Sound/Car/ba_bmw_fixed") as AudioClip;
        if (fixedAC)
        {
            fixedAS = CreateAudioSource(fixedAC, false, false, Vector3.zero);
        }

        gearUpClip = ResourceManager.Instance.Load("Sound/Car/ba_shiftup") as AudioClip;
        gearDownClip = ResourceManager.Instance.Load("Sound/Car/ba_shift") as AudioClip;
        gearUpAS = CreateAudioSource(gearUpClip, false, false, Vector3.zero);
        gearDownAS = CreateAudioSource(gearDownClip, false, false, Vector3.zero);

        wheelspinClip = ResourceManager.Instance.Load("Sound/Car/ba_wheelspin") as AudioClip;
        nitroClip = ResourceManager.Instance.Load("Sound/Car/ba_racenitro1") as AudioClip;
        wheelspinAS = CreateAudioSource(wheelspinClip, false, false, Vector3.zero);
        nitroAS = CreateAudioSource(nitroClip, false, false, Vector3.zero);

        // Only the idle loop depends on ownership: the player's car uses the player's grade, any
        // other car the enemy's grade.
        if (battleCar.IsPlayerCar)
        {
            idleThrottle = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.playerCarGrade + "_idleloop") as AudioClip;
        }
        else
        {
            idleThrottle = ResourceManager.Instance.Load("Sound/Tier/T" + BattleManager.Instance.enymyCarGrade + "_idleloop") as AudioClip;
        }
        idleThrottleSource = CreateAudioSource(idleThrottle, true, true, enginePos);

        ///////////////////////////////////
        int wheelLength = 0;
        if (battleCar)
        {
            wheelLength = battleCar.wheels.Length;
        }


        // Integer Random.Range excludes its upper bound, so the looping skid clip number is 1 to 7
        // and the non-looping one is 1 or 2.
        skidAC = ResourceManager.Instance.Load("Sound/Car/ba_wheelskid" + UnityEngine.Random.Range(1, 8)) as AudioClip;
        skidnoloopAC = ResourceManager.Instance.Load("Sound/Car/ba_skidnoloop" + UnityEngine.Random.Range(1, 3)) as AudioClip;


        Array.Resize<AudioSource>(ref skidSource, wheelLength);
        int idxNoloop = 0;
        // Picks wheel index 0 to 3 to carry the non-looping clip. With four wheels exactly one
        // wheel gets it if that clip loaded; with fewer wheels possibly none. Each source sits at
        // its wheel's local position.
        int randNoloop = UnityEngine.Random.Range(0, 4);
        foreach (Wheel w in battleCar.wheels)
        {
            if (randNoloop == idxNoloop && skidnoloopAC)
            {
                skidSource[idxNoloop] = CreateAudioSource(skidnoloopAC, true, true, w.transform.localPosition);
                shiftdownAS = skidSource[idxNoloop];
            }
            else
            {
                skidSource[idxNoloop] = CreateAudioSource(skidAC, true, true, w.transform.localPosition);
            }
            idxNoloop++;
        }

        // The shift trigger clip is not loaded here, so this source exists only if the clip was
        // assigned in the inspector.
        shiftTriggerSource = CreateAudioSource(shiftTrigger, false, false, Vector3.zero);
        if (null != shiftTriggerSource)
        {
            shiftTriggerSource.volume = shiftTriggerVolume;
        }

        wind = ResourceManager.Instance.Load("Sound/Car/ba_wind") as AudioClip;
        windSource = CreateAudioSource(wind, true, true, Vector3.zero);

        // UpdateRPM returns while either fader is null, so both are created here; later callers
        // also create them lazily.
        if (fixedFader == null)
        {
            fixedFader = new Fader();
        }

        if (shiftdownFader == null)
        {
            shiftdownFader = new Fader();
        }

    }


    /// <summary>
    /// gearUpAS may be null if its clip failed to load or sound is skipped; then nothing plays.
    /// </summary>
    public void OnGearUp()
    {
        if (gearUpAS)
        {
            gearUpAS.volume = SoundManager.Instance.GetEffectVolume() * 1.5f;
            gearUpAS.Play();
        }
    }

    public void OnGearDown()
    {
        if (gearDownAS)
        {
            gearDownAS.volume = SoundManager.Instance.GetEffectVolume() * 10.5f;
            gearDownAS.Play();
        }
    }

    /// <summary>
    /// Starts the fixed clip at the effect volume and begins a 0.1-second fade on fixedFader; from
    /// then on UpdateRPM writes fixedAS volume each frame as originValue times the fader value.
    /// </summary>
    public void OnGo()
    {
        if (this.IsSkip())
            return;

        if (null == fixedAS)
            return;

        fixedAS.Play();
        fixedAS.volume = SoundManager.Instance.GetEffectVolume();        
        if (fixedFader == null)
        {
            fixedFader = new Fader();
        }
        fixedFader.Init(SoundManager.Instance.GetEffectVolume());
        fixedFader.Begin(true, 0.1f);
    }

    public void OnWheelspin()
    {
        if (wheelspinAS)
        {
            wheelspinAS.volume = SoundManager.Instance.GetEffectVolume() * 1.4f;
            wheelspinAS.Play();
        }
    }

    /// <summary>
    /// gain scales the effect volume directly, so a gain of 1 plays at the effect volume.
    /// </summary>
    public void OnNitroSound(float gain)
    {
        if (nitroAS)
        {
            nitroAS.volume = SoundManager.Instance.GetEffectVolume() * gain;
            nitroAS.Play();
        }
    }

    /// <summary>
    /// Switches shiftdownAS to the shift-down source and fades it over the clip length minus a
    /// random 0 to 3.1 seconds, e.g. a 4-second clip fades over 0.9 to 4 seconds. The player's car
    /// also plays the gear-up one-shot.
    /// </summary>
    public void OnEnterDrift()
    {
        if (this.IsSkip())
            return;
        shiftdownAS = runGearSources[0];
        shiftdownAS.Play();
        if (shiftdownFader == null)
        {
            shiftdownFader = new Fader();
        }
        shiftdownFader.Init(SoundManager.Instance.GetEffectVolume() * 1.5f);
        shiftdownFader.Begin(false, shiftdownAS.clip.length - UnityEngine.Random.Range(0.0f, 3.1f));
        if (battleCar.IsPlayerCar)
            OnGearUp();
    }

    /// <summary>
    /// Restarts the fixed clip from its beginning by stopping before playing, then begins a
    /// 0.2-second fixedFader fade. This relies on Start or OnGo having created fixedFader. The
    /// player's car also plays the gear-down one-shot.
    /// </summary>
    public void OnLeaveDrift()
    {
        if (this.IsSkip())
            return;

        SLog.Log("OnLeaveDrift()");
        if (fixedAS)
        {
            fixedAS.Stop();
            fixedAS.Play();
        }
        fixedFader.Begin(true, 0.2f);
        if (battleCar.IsPlayerCar)
            OnGearDown();
    }

    /// <summary>
    /// Begins a 2-second fixedFader fade, then stops the tracked sources through OnTutorialStop.
    /// </summary>
    public void OnFinishRace()
    {
        if (this.IsSkip())
            return;

        if (fixedFader == null)
            return;
        fixedFader.Begin(false, 2.0f);
        
        OnTutorialStop();
    }

    /// <summary>
    /// Record which sources were playing when paused or stopped, so OnTutorialResume restarts only
    /// those; resume clears all five.
    /// </summary>
    private bool engineThrottlePlayFlag;
    private bool idleThrottlePlayFlag;
    private bool fixedPlayFlag;
    private bool shiftdownPlayFlag;
    private bool wheelspinPlayFlag;

    public void OnTutorialPause()
    {
        if (this.IsSkip())
            return;

        SLog.Log("OnTutorialPause()");

        if (null != engineThrottleSource && engineThrottleSource.isPlaying)
        {
            engineThrottlePlayFlag = true;
            engineThrottleSource.Pause();
        }

        if (null != idleThrottleSource && idleThrottleSource.isPlaying)
        {
            idleThrottlePlayFlag = true;
            idleThrottleSource.Pause();
        }

        if (null != fixedAS && fixedAS.isPlaying)
        {
            fixedPlayFlag = true;
            fixedAS.Pause();
        }

        if (null != shiftdownAS && shiftdownAS.isPlaying)
        {
            shiftdownPlayFlag = true;
            shiftdownAS.Pause();
        }

        if (null != wheelspinAS && wheelspinAS.isPlaying)
        {
            wheelspinPlayFlag = true;
            wheelspinAS.Pause();
        }
    }

    /// <summary>
    /// Only the engine and idle loops set their play flags here, so a later resume restarts them.
    /// The fixed, shift-down and wheelspin sources are stopped and rewound to 0 without being
    /// flagged.
    /// </summary>
    public void OnTutorialStop()
    {
        if (this.IsSkip())
            return;

        SLog.Log("OnTutorialStop()");

        if (null != engineThrottleSource && engineThrottleSource.isPlaying)
        {
            engineThrottleSource.Stop();
            engineThrottlePlayFlag = true;
        }

        if (null != idleThrottleSource && idleThrottleSource.isPlaying)
        {
            idleThrottlePlayFlag = true;
            idleThrottleSource.Stop();
        }

        if (null != fixedAS)
        {
            fixedAS.Stop();
            fixedAS.time = 0f;
        }

        if (null != shiftdownAS)
        {
            shiftdownAS.Stop();
            shiftdownAS.time = 0f;
        }

        if (null != wheelspinAS)
        {
            wheelspinAS.Stop();
            wheelspinAS.time = 0f;
        }
    }

    public void OnTutorialResume()
    {
        if (this.IsSkip())
            return;

        SLog.Log("OnTutorialResume()");

        if (null != engineThrottleSource && engineThrottlePlayFlag)
        {
            engineThrottleSource.Play();
        }

        if (null != idleThrottleSource && idleThrottlePlayFlag)
        {
            idleThrottleSource.Play();
        }

        if (null != fixedAS && fixedPlayFlag)
        {
            fixedAS.Play();
        }

        if (null != shiftdownAS && shiftdownPlayFlag)
        {
            shiftdownAS.Play();
        }

        engineThrottlePlayFlag = false;
        idleThrottlePlayFlag = false;
        fixedPlayFlag = false;
        shiftdownPlayFlag = false;
        wheelspinPlayFlag = false;
    }

    public float rpm;

    /// <summary>
    /// UpdateRPM runs before the null checks below because it performs its own.
    /// </summary>
    void Update()
    {
        if (this.IsSkip())
            return;

        UpdateRPM();

        if (null == battleCar || null == SoundManager.Instance || null == BattleManager.Instance)
            return;

        if (null != windSource)
        {
            // Wind grows with speed up to 80, e.g. speed 40 gives 0.5 × effect volume × 1.2. The
            // absolute value makes reversing count too.
            windSource.volume = Mathf.Clamp01(Mathf.Abs((float)battleCar.speed / 80f)) * SoundManager.Instance.GetEffectVolume() * 1.2f;
        }

        // k follows the same wheel order as Start, so skidSource[k] belongs to wheel w; null slots
        // are skipped but still advance k.
        k = 0;
        foreach (Wheel w in battleCar.wheels)
        {
            if (null == skidSource[k])
            {
                k++;
                continue;
            }
            // Skid is heard only while the car drifts and the drift button is held; otherwise the
            // looping source keeps playing at volume 0.
            if (battleCar.IsDrift && BattleManager.Instance.isDriftButtonPressed)
            {
                skidSource[k].pitch = skidPitchFactor;
                // Volume is |speed| × 0.768 capped at 1.5 × the effect volume, e.g. speed 1 gives
                // 0.768 when the cap is higher.
                skidSource[k].volume = Mathf.Clamp(Mathf.Abs((float)(battleCar.speed)) * 0.768f, 0, VolumeManager.volEffect * 1.5f);
            }
            else
            {
                skidSource[k].volume = 0;
            }
            k++;
        }
    }



    /// <summary>
    /// 엔진음을 RPM에 따라 적용 시켜주는 함수이며, update 문안에서 호출된다. 
    /// </summary>
    void UpdateRPM()
    {
        // Runs only for the player's car and only once every source and fader it touches exists;
        // any missing piece skips the whole update.
        if (null == battleCar)
            return;

        if (false == battleCar.IsPlayerCar)
            return;

        if (null == battleManager)
            return;

        if (null == engineThrottleSource)
            return;

        if (null == idleThrottleSource)
            return;

        if (null == loopSources)
            return;

        if (null == fixedAS)
            return;

        if (fixedFader == null)
            return;

        if (shiftdownFader == null)
            return;

        // Maps real speed onto a 9000 rpm scale reached at 300, e.g. realSpeed 150 gives 4500.
        rpm = (float)battleCar.realSpeed / 300f * 9000f;

        if (battleManager.raceState == RACE_STATE.READY)
        {
            if (fixedSound)
            {
                // Before the start the needle angle drives rpm instead, with 270 degrees as 9000.
                // For example, needleZ 135 gives 4500 and a throttle volume of 0.65 × effect
                // volume.
                rpm = battleManager.needleZ / 270f * 9000f;

                if (battleManager.IsTutorialDucking())
                {
                    engineThrottleSource.volume = Mathf.Clamp01(rpm / 9000f * 1.3f) * VolumeManager.volEffect * stuckVolume;
                }
                else
                {
                    engineThrottleSource.volume = Mathf.Clamp01(rpm / 9000f * 1.3f) * VolumeManager.volEffect;
                }
            }
        }
        else if (fixedSound)
        {
            if (null != engineThrottleSource)
            {
                engineThrottleSource.volume = 0f;
            }
        }

        // Idle pitch uses an 8000 scale, so rpm 4000 gives a rate of 0.5 and pitch 1.15. At rpm 0
        // or below, pitch and volume keep their previous values.
        float maxRpm = 8000;

        float rpmRateIdle = Mathf.Clamp01(rpm / maxRpm);

        if (0 < rpm)
        {
            idleThrottleSource.pitch = 1 + 0.3f * rpmRateIdle;

            // Idle fades out as speed rises to 30, e.g. speed 15 gives factor 0.5 and volume 0.5 ×
            // effect volume × 2.9 before the clamp below.
            float speedFactorIdle = Mathf.Clamp01(((float)battleCar.speed) / 30f);

            if (null != SoundManager.Instance)
            {
                idleThrottleSource.volume = Mathf.Min(1f, 1f - speedFactorIdle) * SoundManager.Instance.GetEffectVolume() * 2.9f;
            }

            if (null != loopSources[1])
            {
                if (!loopSources[1].isPlaying)
                {
                    loopSources[1].Play();
                }

                // While rpm is positive the mid loop never drops below 20 percent of the effect
                // volume.
                rpmRateIdle = Mathf.Max(0.2f, rpmRateIdle);
                loopSources[1].volume = rpmRateIdle * SoundManager.Instance.GetEffectVolume() * 1f;
            }
        }

        // Clamping keeps the idle volume in 0..1 after the 2.9 gain; ducking then scales it by
        // stuckVolume.
        if (battleManager.IsTutorialDucking())
        {
            idleThrottleSource.volume = Mathf.Clamp01(idleThrottleSource.volume) * stuckVolume;
        }
        else
        {
            idleThrottleSource.volume = Mathf.Clamp01(idleThrottleSource.volume);
        }

        // Volumes are written only while a fade runs; when it ends, the source keeps its last
        // faded volume.
        if (null != fixedAS && fixedFader != null)
        {
            if (fixedFader.isFading)
            {
                fixedFader.Update();

                if (battleManager.IsTutorialDucking())
                {
                    fixedAS.volume = fixedFader.originValue * fixedFader.GetValue() * stuckVolume;
                }
                else
                {
                    fixedAS.volume = fixedFader.originValue * fixedFader.GetValue();
                }
            }
        }

        if (shiftdownFader != null)
        {
            if (shiftdownFader.isFading)
            {
                shiftdownFader.Update();

                if (null != shiftdownAS)
                {
                    if (battleManager.IsTutorialDucking())
                    {
                        shiftdownAS.volume = shiftdownFader.originValue * shiftdownFader.GetValue() * stuckVolume;
                    }
                    else
                    {
                        shiftdownAS.volume = shiftdownFader.originValue * shiftdownFader.GetValue();
                    }
                }
            }
        }
    }

    /// <summary>
    /// In the editor, sound is off until Start sets battleManager, and also whenever
    /// soundOffInEditor is set. On any platform the static disableCarSound switch turns it off.
    /// </summary>
    bool IsSkip()
    {
        if (Application.platform == RuntimePlatform.OSXEditor ||
            Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (null == battleManager ||
                battleManager.soundOffInEditor)
                return true;
        }

        if (disableCarSound)
            return true;

        return false;
    }

    public void GearUpEvent()
    {
        if (this.IsSkip())
            return;
        shiftTriggerSource.PlayDelayed(0.15f); //기어가 너무 일찍 들어가는 경우가 있어서, 조금 딜레이시킴
    }


    /// <summary>
    /// Starts the engine and idle loops at whatever volume UpdateRPM gives them and plays the
    /// starting sound after 0.15 seconds at 1.5 × effect volume, capped at 1. It then restarts the
    /// fade-in ramp.
    /// </summary>
    public void StartYourEngines()
    {
        if (this.IsSkip())
            return;

        if (engineThrottleSource)
        {
            engineThrottleSource.Play();
        }

        if (idleThrottleSource)
        {
            idleThrottleSource.Play();
        }

        if (hookaSource)
        {
            hookaSource.volume = Mathf.Clamp01(1.5f * VolumeManager.volEffect);
            hookaSource.PlayDelayed(0.15f);
        }

        OnFadeIn();
    }

    public void Count321GoEvent()
    {
        if (this.IsSkip())
            return;
        SoundManager.Instance.PlaySfx("RaceStart");
    }


    /// <summary>
    /// Advances IFadeInUpdate one step per frame until it finishes.
    /// </summary>
    IEnumerator IFadeInEvent()
    {
        IEnumerator update = IFadeInUpdate();
        while (update.MoveNext())
        {
            yield return null;
        }
    }



    /// <summary>
    /// Ramps fadeInFactor linearly from 0 to 1 over 0.5 seconds after fadeInTime, e.g. 0.25 seconds
    /// in gives 0.5, then pins it at 1.
    /// </summary>
    IEnumerator IFadeInUpdate()
    {
        float dur = 0.5f;
        while (fadeInTime + dur >= Time.time)
        {
            fadeInFactor = (Time.time - fadeInTime) / dur;
            fadeInFactor = fadeInFactor;
            yield return null;
        }

        fadeInFactor = 1.0f;
    }

    /// <summary>
    /// fadeInTime must be set before the coroutine starts because the ramp measures elapsed time
    /// from it. Calling again during a fade starts a second coroutine writing the same field.
    /// </summary>
    public void OnFadeIn()
    {
        fadeInFactor = 0f;
        fadeInTime = Time.time;
        StartCoroutine("IFadeInEvent");
    }


    IEnumerator IFadeOutEvent()
    {
        IEnumerator update = IFadeOutUpdate();
        while (update.MoveNext())
        {
            yield return null;
        }
    }

    /// <summary>
    /// Lowers fadeOutFactor from 1 to 0.3 over 0.4 seconds, e.g. 0.2 seconds in gives 1 − 0.5 × 0.7
    /// = 0.65, and leaves it at 0.3.
    /// </summary>
    IEnumerator IFadeOutUpdate()
    {
        float dur = 0.4f;
        while (fadeOutTime + dur > Time.time)
        {
            fadeOutFactor = (Time.time - fadeOutTime) / dur;
            fadeOutFactor = 1.0f - fadeOutFactor * 0.7f;
            yield return null;
        }

        fadeOutFactor = 0.3f;
    }

    public void OnFadeOut()
    {
        fadeOutFactor = 1f;
        fadeOutTime = Time.time;
        StartCoroutine("IFadeOutEvent");
    }

}
