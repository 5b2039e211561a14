/*
 * A persistent singleton. On each left mouse press, it sorts the device into a quality label using
 * system memory, graphics memory, max texture size and image-effect support. On iPhone it keeps
 * the screen orientation in step with landscape device orientations. SetQualityLevel only stores
 * text, which OnGUI draws in debug mode.
 */
using UnityEngine;

public class GameManager : MonoBehaviour 
{
	private static GameManager instance;
	private Session session;

	public static GameManager Instance
	{
		get
		{
			// Looks up the object named GameManager on first access. Nothing else assigns
			// instance.
			if(instance == null) instance = GameObject.Find("GameManager").GetComponent<GameManager>();
			return instance;
		}
	}	

    private void Awake()		
	{		
		// Keeps this object, and so the cached instance, alive across scene loads.
		DontDestroyOnLoad(gameObject);		
	}		
	
	// Use this for initialization
	void Start () 
    {
	}

    enum QUALITY { a_FASTEST, b_FAST, c_SIMPLE, d_GOOD, e_Beautiful, f_Fantastic };
    private string quality;
	
	// Update is called once per frame
	void Update () 
    {
        if (Input.GetMouseButtonDown(0))
        {
            int memorySize = SystemInfo.systemMemorySize;
            int graphicsMemorySize = SystemInfo.graphicsMemorySize;

            // 256/0/0
            if (SystemInfo.maxTextureSize <= 1024
                || !SystemInfo.supportsImageEffects
                || memorySize <= 256)
            {
                SetQualityLevel(QUALITY.a_FASTEST);
            }
            // 512
            else if (memorySize <= 512)
            {
                SetQualityLevel(QUALITY.b_FAST);
            }
            // 1024
            else if (memorySize <= 1024)
            {
                SetQualityLevel(QUALITY.c_SIMPLE);
           }
            else if (memorySize <= 2048 && graphicsMemorySize < 128)
            {
                SetQualityLevel(QUALITY.d_GOOD);
            }
            else if (memorySize <= 2048 && graphicsMemorySize < 256)
            {
                SetQualityLevel(QUALITY.e_Beautiful);
            }
            else
            {
                SetQualityLevel(QUALITY.f_Fantastic);
            }
        }
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // The cast maps DeviceOrientation values onto ScreenOrientation by number. Only the
            // two landscape orientations are applied, so portrait, face-up and face-down leave the
            // screen unchanged.
            if (Screen.orientation != (ScreenOrientation)Input.deviceOrientation)
            {
                if (Input.deviceOrientation == DeviceOrientation.LandscapeLeft
                    || Input.deviceOrientation == DeviceOrientation.LandscapeRight)
                    Screen.orientation = (ScreenOrientation)Input.deviceOrientation;
            }
        }
	}

    private void SetQualityLevel(QUALITY q)
    {
        quality = "Quality :" + q.ToString();
    }
	
	void OnGUI()
	{
        if (!GameData.Instance) { return; }
        if (!GameData.Instance.bDebug)
        { return; }

        GUI.Label(new Rect(100, 10, 200, 50), quality + " " + SystemInfo.systemMemorySize + " " + SystemInfo.graphicsMemorySize);
	}
}
