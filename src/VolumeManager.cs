/*
 * Keeps the music, effect, voice and race voice volumes in static fields. LoadVolumeInfo reads
 * them from PlayerPrefs with defaults, and each property setter writes a changed value back under
 * the same key. The getters return 0 until LoadVolumeInfo has run.
 */
using UnityEngine;

/// <summary>
/// Volume 정보를 처리하는 Class.
/// </summary>
public class VolumeManager : MonoBehaviour
{
    #region Property
	// 인게임 Volume은 항상 온이다
    public static float maxVolMusic = 0.4f;
    public static float mVolMusic;
    public static float mVolEffect;
    public static float mVolVoice;
	public static float mVolRaceVoice;

    public static float volMusic
    {
        get
        {
            return mVolMusic;
        }
        set
        {
            // An equal value skips the PlayerPrefs write; the same check guards every setter
            // below.
            if (mVolMusic != value)
            {
                mVolMusic = value;
                PlayerPrefs.SetFloat("volMusic", mVolMusic);
            }
        }
    }

    public static float volEffect
    {
        get
        {
            return mVolEffect;
        }
        set
        {
            if (mVolEffect != value)
            {
                mVolEffect = value;
                PlayerPrefs.SetFloat("volEffect", mVolEffect);
            }
        }
    }

    public static float volVoice
    {
        get
        {
            return mVolVoice;
        }
        set
        {
            if (mVolVoice != value)
            {
                mVolVoice = value;
                PlayerPrefs.SetFloat("volVoice", mVolVoice);
            }
        }
    }
	
    public static float volRaceVoice
    {
        get
        {
            return mVolRaceVoice;
        }
        set
        {
            if (mVolRaceVoice != value)
            {
                mVolRaceVoice = value;
                PlayerPrefs.SetFloat("volRaceVoice", mVolRaceVoice);
            }
        }
    }

    #endregion
	
    #region MonoBehaviour

    public static void LoadVolumeInfo()
    {
        // The defaults apply only when a key was never saved: music 0.5, effects 0.3 and both
        // voices 0.8.
        mVolMusic = PlayerPrefs.GetFloat("volMusic", 0.5f);
        mVolEffect = PlayerPrefs.GetFloat("volEffect", 0.3f);
        mVolVoice = PlayerPrefs.GetFloat("volVoice", 0.8f);
        mVolRaceVoice = PlayerPrefs.GetFloat("volRaceVoice", 0.8f);
    }

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
    #endregion
}
