/*
 * Switches the minimap between off, a local view and a global view by toggling two GameObjects.
 * The choice is saved in PlayerPrefs so Start restores it, and a scene instance is found by object
 * name.
 */
using UnityEngine;


public class MiniMapManager : MonoBehaviour {
    /// <summary>
    /// MAX has no case in either switch.
    /// </summary>
    public enum MINI_MAP_MODE
    {
        NONE,
        LOCAL,
        GLOBAL,
        MAX
    }

    MINI_MAP_MODE miniMapMode;

    public GameObject local;
    public GameObject global;

    // Use this for initialization
    void Start()
    {
		// With no saved key the field keeps its default NONE, which is stored and applied.
		if (PlayerPrefs.HasKey ("MiniMapMode")) {
			miniMapMode = (MINI_MAP_MODE)PlayerPrefs.GetInt("MiniMapMode");
		}else{
			PlayerPrefs.SetInt("MiniMapMode", 0);
		}
		ChangeMiniMapMode(miniMapMode);
    }

    //==================
    // singleton
    //==================
    static MiniMapManager _sInstance = null;
    /// <summary>
    /// Finds the object named MiniMapManager on first use and caches it; if none exists it returns
    /// null and searches again on the next call.
    /// </summary>
    public static MiniMapManager GetInstance()
    {
        if (_sInstance == null)
        {
            GameObject go = GameObject.Find("MiniMapManager");
            if (go)
            {
                _sInstance = go.GetComponent<MiniMapManager>();
            }
        }
        return _sInstance;
    }

    /// <summary>
    /// Clears the cache so a later call finds a replacement instance rather than the destroyed one.
    /// </summary>
    void OnDestroy()
    {
        _sInstance = null;
    }
    //==================

    public void ChangeMiniMapMode(MINI_MAP_MODE mode)
    {
        switch (mode)
        {
            case MINI_MAP_MODE.NONE:
                local.SetActive(false);
                global.SetActive(false);
                break;

            case MINI_MAP_MODE.LOCAL:
                local.SetActive(true);
                global.SetActive(false);
                break;

            case MINI_MAP_MODE.GLOBAL:
                local.SetActive(false);
                global.SetActive(true);
                break;
        }

		miniMapMode = mode;
		PlayerPrefs.SetInt("MiniMapMode", (int)mode);
    }


    /// <summary>
    /// Cycles NONE, LOCAL, GLOBAL and back to NONE; any other value is applied unchanged.
    /// </summary>
    public void NextMiniMapMode()
    {
        switch (miniMapMode)
        {
            case MINI_MAP_MODE.NONE:
                miniMapMode = MINI_MAP_MODE.LOCAL;
                break;

            case MINI_MAP_MODE.LOCAL:
                miniMapMode = MINI_MAP_MODE.GLOBAL;
                break;

            case MINI_MAP_MODE.GLOBAL:
                miniMapMode = MINI_MAP_MODE.NONE;
                break;
        }

        ChangeMiniMapMode(miniMapMode);
    }

}
