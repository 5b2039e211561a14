/*
 * Runs the main scene's sub-scene navigation and creates the shared objects it needs. Awake binds
 * sub-scene objects already in the hierarchy by enum name and instantiates the manager prefabs
 * under dynamicObject. Start waits for MainScene3DObjects, hides the bound sub-scenes, starts the
 * network and picks the first sub-scene from state left in GameData. GoToNextScene and
 * BackToPrevScene keep a history stack on top of ReplaceSubScene, which may first run a pending
 * main-scene event script. Update turns Escape into a chain of back handlers, and
 * Set3DBackgroundType switches the 3D setting and the reflection setup.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class MainsceneUIManager : SubSceneUIManager
{
    /// <summary>
    /// Modes for Set3DBackgroundType: NONE turns the 3D camera off, SHOWROOM shows the showroom
    /// object and WHITESPACE shows the garage object.
    /// </summary>
    public enum BGTYPE : int
    {
        NONE = 0,
        SHOWROOM,
        WHITESPACE
    }

    public Camera uiCamera;

    private bool bUseRGBM = false;

    [SerializeField]
    private GameObject upperUICamera;
    [SerializeField]
    private GameObject dynamicObject;

    [HideInInspector]
    public FuelCreditGoldPanel fuelCreditGoldPanel = null;

    /// <summary>
    /// History of sub-scenes left through GoToNextScene; BackToPrevScene pops it and
    /// ClearPrevSceneStack empties it.
    /// </summary>
    private Stack<SUB_SCENES> prevSceneStack = new Stack<SUB_SCENES>();

    private BGTYPE bgType = BGTYPE.NONE;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so GetInstance returns null outside this object's
    /// lifetime.
    /// </summary>
    private static MainsceneUIManager _instance = null;
    public static MainsceneUIManager GetInstance() { return _instance; }

    /// <summary>
    /// Before any sub-scene is set, the current type reads as MAIN.
    /// </summary>
    public SUB_SCENES GetCurrentSubSceneType() { if (currentScene == null) return SUB_SCENES.MAIN; else return (SUB_SCENES)currentScene.sceneType; }

    /// <summary>
    /// Does nothing if the target is already current. Otherwise it pushes the current type so
    /// BackToPrevScene can return to it; going from MAIN to SHOWROOM, for example, pushes MAIN.
    /// </summary>
    public void GoToNextScene(SUB_SCENES subSceneType, SCENE_TRANSITION_TYPE transitionType = SCENE_TRANSITION_TYPE.FADE_BLACK, SubSceneParameter param = null)
    {
        if (GetCurrentSubSceneType() != subSceneType)
        {
            prevSceneStack.Push((SUB_SCENES)currentScene.sceneType);
            ReplaceSubScene(subSceneType, transitionType, param);
        }
    }

    public void BackToPrevScene(SCENE_TRANSITION_TYPE transitionType, SubSceneParameter param = null)
    {
        // With an empty history, going back lands on MAIN.
        if (prevSceneStack.Count > 0)
            ReplaceSubScene(prevSceneStack.Pop(), transitionType, param);
        else
            ReplaceSubScene(SUB_SCENES.MAIN, transitionType, param);
    }

    /// <summary>
    /// Returns the base class's prevScene, not the top of prevSceneStack.
    /// </summary>
    public int GetPrevSceneID()
    {
        return prevScene;
    }

    public void ClearPrevSceneStack()
    {
        prevSceneStack.Clear();
    }

    public void ReplaceSubScene(SUB_SCENES subSceneType, SCENE_TRANSITION_TYPE transitionType, SubSceneParameter param = null)
    {
        // Only a switch to MAIN with a pending event script goes through the coroutine; every
        // other switch goes straight to the base class.
        if (GameData.Instance.eventInMainSubsceneScriptSet != null && subSceneType == SUB_SCENES.MAIN)
            StartCoroutine( IRunMainSceneEventAndReplace(subSceneType, transitionType, param) );
        else
            base.ReplaceSubScene((int)subSceneType, transitionType, param);
    }

    /// <summary>
    /// Hides the fuel, credit and gold panel and turns on touch swallowing while the event script
    /// runs, then waits one frame at a time until IsProcessing is false. Afterwards it clears the
    /// pending script so the next switch to MAIN goes straight through, restores both settings, and
    /// only then replaces the sub-scene.
    /// </summary>
    private IEnumerator IRunMainSceneEventAndReplace(SUB_SCENES subSceneType, SCENE_TRANSITION_TYPE transitionType, SubSceneParameter param = null)
    {
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(false);
        ScriptManager.Instance.Reset();
        ScriptManager.Instance.SetSwallowTouch(true);
        ScriptManager.Instance.OnMsgLoadScript(GameData.Instance.eventInMainSubsceneScriptSet);
        ScriptManager.Instance.RunScript();
        while (ScriptManager.Instance.IsProcessing == true)
        {
            yield return null;
        }

        GameData.Instance.eventInMainSubsceneScriptSet = null;
        ScriptManager.Instance.SetSwallowTouch(false);
        MainsceneUIManager.GetInstance().fuelCreditGoldPanel.gameObject.SetActive(true);
        base.ReplaceSubScene((int)subSceneType, transitionType, param);
    }

    void Awake()
    {
        _instance = this;
        base.Awake();

        subScenePath = "Prefabs/UI/SubScene/MainScene/";

        // Slots 0 to 29 match SUB_SCENES values by index. A slot is filled only when a GameObject
        // named after that enum value exists and has a SubScene, and that component gets the index
        // as its sceneType.
        sceneGroup = new SubScene[30];
        for (int nIndex = 0; nIndex < 30; nIndex++)
        {
            string sceneName = ((SUB_SCENES)nIndex).ToString();
            if (GameObject.Find(sceneName))
            {
                sceneGroup[nIndex] = GameObject.Find(sceneName).GetComponent<SubScene>();
                if (sceneGroup[nIndex] != null)
                    sceneGroup[nIndex].sceneType = nIndex;
            }
        }

        // Each prefab is parented under dynamicObject; fuelCreditGoldPanel stays null if its
        // prefab does not load.
        AddObject("Prefabs/Tutorial/TextTutorialManager", Vector3.zero, Vector3.one);
        AddObject("Prefabs/UI/LoadingDialog", Vector3.zero, Vector3.one);
        AddObject("Prefabs/Popup/PopupManager", Vector3.zero, Vector3.one);
        AddObject("Prefabs/UI/ScriptManager", Vector3.zero, Vector3.one);
        AddObject("Prefabs/UI/AchievementManager", Vector3.zero, Vector3.one);
        GameObject goFCGP = AddObject("Prefabs/SceneObjects/Common/Fuel_Credit_Gold_Panel", Vector3.zero, Vector3.one);
        if (goFCGP != null)
            fuelCreditGoldPanel = goFCGP.GetComponent<FuelCreditGoldPanel>();
    }

    /// <summary>
    /// Loads a prefab through ResourceManager and instantiates it, naming it after the last path
    /// segment, so Prefabs/UI/LoadingDialog becomes LoadingDialog. It parents the object under
    /// dynamicObject with the given local position and scale, and returns null when loading fails.
    /// </summary>
    GameObject AddObject(string pathAndName, Vector3 pos, Vector3 scale)
    {
        Object obj;
        GameObject newObject = null;

        obj = ResourceManager.Instance.Load(pathAndName);
        if (obj != null)
        {
            newObject = GameObjectBrivavel.Instantiate(obj) as GameObject;
            newObject.name = pathAndName.Substring(pathAndName.LastIndexOf("/") + 1);
            newObject.transform.parent = dynamicObject.transform;
            newObject.transform.localPosition = pos;
            newObject.transform.localScale = scale;
        }

        return newObject;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    void Update()
    {
        // Back handling runs only on the frame Escape goes down, and the checks below run in a
        // fixed order, each able to end it: the ignore flag, a sub-scene change in progress,
        // GameData's own check, the tutorial prompt, open popups, the panel's popups, then the
        // current sub-scene.
        if (Input.GetKeyDown(KeyCode.Escape) == false)
            return;

        if (GameData.Instance.ignoreBackButton)
            return;

        if (GameData.Instance.isDeliveryFailed)
            Application.Quit();

        if (isDuringChange)
            return;

        if (GameData.Instance.CheckBackButton())
            return;

        // Until the tutorial is complete, Escape only toggles the app-close popup, opening it when
        // absent and removing it when shown.
        if (GameData.Instance.tutorialStep != EnumCompletion.COMPLETE)
        {
            if (PopupManager.GetInstance().GetIsExitPopup() == false)
                PopupManager.GetInstance().AddAppClosePopup();
            else
                PopupManager.GetInstance().RemoveAppClosePopup();

            return;
        }

        if (PopupManager.GetInstance().OnClickBackRemovePopup())
            return;

        if (fuelCreditGoldPanel.OnClickBackRemovePopup())
            return;

        if (currentScene != null)
            currentScene.OnClickAndroidBackButton();
    }

    protected override string GetSubSceneNameString(int subSceneType)
    {
        return ((SUB_SCENES)subSceneType).ToString();
    }

    public SubScene GetSubScene(SUB_SCENES subSceneType)
    {
        return GetSubScene((int)subSceneType);
    }

    IEnumerator Start()
    {
        // Waits frame by frame for MainScene3DObjects, which Set3DBackgroundType reads right
        // below.
        while (MainScene3DObjects.Instance == null)
            yield return null;

        bUseRGBM = PlayerPrefs.HasKey("RGBM");

        for (int i = 0; i < 30; i++)
        {
            if (sceneGroup[i] != null)
                sceneGroup[i].gameObject.SetActive(false);
        }

        GlobalVar.mainUICamera.enabled = true;

        Set3DBackgroundType( BGTYPE.NONE );

        if (Session.Instance != null)
        {
            Session.Instance.StartNetwork();
        }

        // EMPTY is set first with no transition, and a second replace below picks the real
        // starting sub-scene.
        ReplaceSubScene(SUB_SCENES.EMPTY, SCENE_TRANSITION_TYPE.NONE);

        // A positive pending date girl ID takes priority over a battle result. It becomes
        // dateGirlID, the pending value is reset to -1, and the date map opens.
        if( GameData.Instance.dateGirlIDAfterUnlockBattle > 0 )
        {
            GameData.Instance.dateGirlID = GameData.Instance.dateGirlIDAfterUnlockBattle;
            GameData.Instance.dateGirlIDAfterUnlockBattle = -1;
            ReplaceSubScene(SUB_SCENES.DATE_MAP, SCENE_TRANSITION_TYPE.FADE_BLACK);
        }
        else if (GameData.Instance.battleResult != null)
        {
            // Each listed race type returns to its own sub-scene and clears battleResult; any
            // other type opens BATTLE_MAP and leaves battleResult set.
            switch ((EnumRaceType)GameData.Instance.battleResult.RaceType)
            {
                case EnumRaceType.RIVALRY:
                    ReplaceSubScene(SUB_SCENES.MAIN, SCENE_TRANSITION_TYPE.FADE_BLACK);
                    GameData.Instance.battleResult = null;
                    break;
                case EnumRaceType.WORLD_CHALLENGE:
                    ReplaceSubScene(SUB_SCENES.WORLD_RACE, SCENE_TRANSITION_TYPE.FADE_BLACK);
                    GameData.Instance.battleResult = null;
                    break;
                case EnumRaceType.WEEKLY_CHALLENGE:
                    ReplaceSubScene(SUB_SCENES.WEEKLY_RACE, SCENE_TRANSITION_TYPE.FADE_BLACK);
                    GameData.Instance.battleResult = null;
                    break;
                case EnumRaceType.EVENT_CHALLENGE:
                    ReplaceSubScene(SUB_SCENES.EVENT_RACE_BATTLE_MAP, SCENE_TRANSITION_TYPE.FADE_BLACK);
                    GameData.Instance.battleResult = null;
                    break;
                default:
                    ReplaceSubScene(SUB_SCENES.BATTLE_MAP, SCENE_TRANSITION_TYPE.FADE_BLACK);
                    break;
            }
        }
        else
        {
            ReplaceSubScene(SUB_SCENES.MAIN, SCENE_TRANSITION_TYPE.FADE_BLACK);
        }
    }

    /// <summary>
    /// Both act on currentScene, so a sub-scene must already be set.
    /// </summary>
    public void ShowSubScene()
    {
        currentScene.gameObject.SetActive(true);
    }

    public void HideSubScene()
    {
        currentScene.gameObject.SetActive(false);
    }

    public GameObject GetUpperUICamera()
    {
        return upperUICamera;
    }

    public BGTYPE Get3DBackgroundType() { return bgType; }
    /// <summary>
    /// Stores the mode and sets the 3D camera, showroom and garage objects to match, calling
    /// SetActive only when the active state must change. Only SHOWROOM keeps the real-time cubemap.
    /// The other modes turn its renderer off and bind EffectManager's cubemap to the global
    /// _SpecCube texture, and every mode resets the CarColor globals to the same values.
    /// </summary>
    public void Set3DBackgroundType(BGTYPE type) 
    {
        bgType = type;

        bool useRealTimeCubemap = true;
        switch (bgType)
        {
            case BGTYPE.NONE:
                MainScene3DObjects.Instance.main3DCamera.enabled = false;
                if (MainScene3DObjects.Instance.showRoomObject.activeSelf)
                    MainScene3DObjects.Instance.showRoomObject.SetActive(false);
                if (MainScene3DObjects.Instance.garageObject.activeSelf)
                    MainScene3DObjects.Instance.garageObject.SetActive(false);
                useRealTimeCubemap = false;
                break;
            case BGTYPE.SHOWROOM:
                MainScene3DObjects.Instance.main3DCamera.enabled = true;
                if (!MainScene3DObjects.Instance.showRoomObject.activeSelf)
                    MainScene3DObjects.Instance.showRoomObject.SetActive(true);
                if (MainScene3DObjects.Instance.garageObject.activeSelf)
                    MainScene3DObjects.Instance.garageObject.SetActive(false);
                useRealTimeCubemap = true;
                break;
            case BGTYPE.WHITESPACE:
                MainScene3DObjects.Instance.main3DCamera.enabled = true;
                if (MainScene3DObjects.Instance.showRoomObject.activeSelf)
                    MainScene3DObjects.Instance.showRoomObject.SetActive(false);
                if (!MainScene3DObjects.Instance.garageObject.activeSelf)
                    MainScene3DObjects.Instance.garageObject.SetActive(true);
                {
                    bool bRGBM = PlayerPrefs.HasKey("RGBM");
                    useRealTimeCubemap = false;
                }
                break;
        }

        if (useRealTimeCubemap)
        {
            MainScene3DObjects.Instance.cubemapRenderer.enabled = true;
            MainScene3DObjects.Instance.carInGarage.useRealTimeCubemap = true;
        }
        else
        {
            MainScene3DObjects.Instance.cubemapRenderer.enabled = false;
            MainScene3DObjects.Instance.carInGarage.useRealTimeCubemap = false;

            Shader.SetGlobalTexture("_SpecCube", EffectManager.Instance.cubemap);
        }

        CarColor.GlobalSpecularColor = Color.white;
        CarColor.GlobalSkyReflectionMultiplier = 1.1f;
        CarColor.GlobalReflectionMultiplier = 1.1f;
        CarColor.GlobalUseCustomDirectionalLighting = false;
        CarColor.GlobalEnableSpecularLighting = false;
    }

    /// <summary>
    /// A null visitInfo does nothing. With a version, the showroom opens at once; without one, a
    /// visit request is sent and OnMsgVisitAns opens the showroom from the reply.
    /// </summary>
    public void GoToFriendShowRoom(VisitInfo visitInfo)
    {
        if (visitInfo != null)
        {
            if (visitInfo.HasVersion)
            {
                GoToNextScene( SUB_SCENES.SHOWROOM, SCENE_TRANSITION_TYPE.FADE_BLACK, SSShowroomParam.MakeParam(false, visitInfo) );
            }
            else
            {
                MsgVisitReq req = MsgVisitReq.CreateBuilder().SetVisit(visitInfo).Build();
                Session.Instance._.Send(req);
                LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.NETWORK, 10f, () => { GameData.Instance.NetworkTimeout(false); }, null);
            }
        }
    }

    /// <summary>
    /// Ends the loading dialog started by the visit request and opens the visited showroom, which
    /// also pushes the current sub-scene onto the history.
    /// </summary>
    public void OnMsgVisitAns(MsgVisitAns msg)
    {
        LoadingDialog.Instance.EndLoad();
        GoToNextScene(SUB_SCENES.SHOWROOM, SCENE_TRANSITION_TYPE.FADE_BLACK, SSShowroomParam.MakeParam(false, msg.Visit));
    }
}
