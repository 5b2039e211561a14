/*
 * Drives the entry scene's sub-scenes. On Awake it collects one SubScene per ENTRY_SUB_SCENES
 * value, finding each by GameObject name, and tags each with its enum index. On Start it hides
 * them all and opens the login sub-scene through the base class's ReplaceSubScene.
 */
using UnityEngine;

public class EntrySceneUIManager : SubSceneUIManager {
	
	public bool useAssetBundle = false;
	
 	public static EntrySceneUIManager GetInstance()
	{
		// Looks the manager up by its fixed GameObject name, so it returns null when no object has
		// that name.
		GameObject go = GameObject.Find("UI_entryScene");
        if (go != null)
        {
            return go.GetComponent<EntrySceneUIManager>();
        }
        return null;
	}
	
	public SUB_SCENES GetCurrentSubSceneType()
	{
		return (SUB_SCENES)currentScene.sceneType;
	}
	
	public void ReplaceSubScene(ENTRY_SUB_SCENES subSceneType, SubSceneUIManager.SCENE_TRANSITION_TYPE transitionType)
    {
		ReplaceSubScene((int)subSceneType, transitionType);
	}
	
	protected override string GetSubSceneNameString(int subSceneType)
	{
		return ((ENTRY_SUB_SCENES)subSceneType).ToString();
	}
	
	// Use this for initialization
	void Awake () {
		
		base.Awake();
		
		// The sceneType set below is the index that GetSubSceneNameString turns back into the enum
		// name.
		sceneGroup = new SubScene[(int)ENTRY_SUB_SCENES.COUNT];
		
		for(int i=0; i<(int)ENTRY_SUB_SCENES.COUNT; i++){
			string sceneName = ((ENTRY_SUB_SCENES)i).ToString();
			sceneGroup[i] = GameObject.Find(sceneName).GetComponent<SubScene>();
			sceneGroup[i].sceneType = i;
		}

        GameData.Instance.bUpdated = false;
	}
	
	// Use this for initialization
	void Start () {
        GameData.Instance.SetAnnounceFilter(Announce.Types.EnumPlace.PLACE_TITLE);

        for (int i = 0; i < sceneGroup.Length; i++)
        {
            sceneGroup[i].gameObject.SetActive(false);
        }

        int openSceneType = (int)ENTRY_SUB_SCENES.HSPLOGIN;
        
		if(!useAssetBundle)
		{
			ReplaceSubScene(openSceneType, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
		}
		else
		{
            ReplaceSubScene(openSceneType, SubSceneUIManager.SCENE_TRANSITION_TYPE.NONE);
		}
	}
	
	void OnDestroy()
	{
	}
}
