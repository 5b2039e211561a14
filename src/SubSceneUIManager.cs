/*
 * Swaps sub scene prefabs under one parent, keeping the current scene at the middle position and
 * parking exited ones at the stored position. Scenes are instantiated lazily into sceneGroup,
 * indexed by scene type, with names supplied by the subclass. ReplaceSubScene either swaps at once
 * or starts a fade chain: fade-out tween, a coroutine that exits the old scene, frees assets, then
 * loads and enters the new one, then a fade-in tween and the scene's OnFinishSceneTransition.
 * sceneGroup must be allocated before any change.
 */
using UnityEngine;
using System.Collections;

public abstract class SubSceneUIManager : MonoBehaviour
{
	public enum SCENE_TRANSITION_TYPE
	{
		NONE,
		FADE_BLACK,
		FADE_WHITE,
		FADEIN_BLACK,
		CROSS_FADE,
		SLIDE_LEFT_TO_RIGHT,
		SLIDE_RIGHT_TO_LEFT,
		SLIDE_DOWN_TO_UP,
		SLIDE_UP_TO_DOWN,
		COUNT,
	};

	/// <summary>
	/// Overlay tweened to alpha 1 to hide the outgoing scene and back to 0 to reveal the next;
	/// Awake deactivates it, so it must be assigned.
	/// </summary>
	public UITexture fadeTexture = null;
	public float fadeDuration = 0.2f;

	public GameObject SceneMiddlePos = null;
	public GameObject SceneStoredPos = null;
	public GameObject SceneLeftPos = null;
	public GameObject SceneRightPos = null;
	public GameObject SceneUpPos = null;
	public GameObject SceneDownPos = null;

	protected string subScenePath = string.Empty;
	protected int prevScene = (int)SUB_SCENES.EMPTY;
	/// <summary>
	/// Private and never set to false here, so a newly entered scene's prevScene is written
	/// whenever it differs from the target type.
	/// </summary>
	private bool changePrevScene = true;

	[SerializeField] private GameObject subSceneParentObject = null;

	protected SubScene currentScene = null;
	protected SubSceneParameter subSceneParam = null;	

	private bool appQuitFlag = false;
	private string logString = string.Empty;

	protected int sceneToChange = (int)SUB_SCENES.EMPTY;
	protected SubScene[] sceneGroup = null;
	/// <summary>
	/// True from the start of a fade change until the fade-in finishes or the change is cancelled.
	/// </summary>
	protected bool isDuringChange = false;
	[System.NonSerialized] public bool isDying = false;
	private UISceneOpenCloseEffect openEffect = null;

	public SubScene CurrentScene
	{
		get { return currentScene; }
	}

	#region GENERAL METHODS AND EVENTS
	public void SetFadeTextureAlpha(float alpha)
	{
		fadeTexture.alpha = alpha;
	}

	public float GetFadeTextureAlpha()
	{
		return fadeTexture.alpha;
	}

	/// <summary>
	/// Instantiates a sub scene once per type; if the slot is filled, the name is empty or no
	/// parent is set it does nothing, and callers read sceneGroup at that type straight after.
	/// </summary>
	private void LoadSubScene(int subSceneType)
	{
		string subSceneName = GetSubSceneNameString(subSceneType);

		if(sceneGroup[subSceneType] == null && string.IsNullOrEmpty(subSceneName) == false && subSceneParentObject != null)
		{
			string subPath = subScenePath + subSceneName;
			if(subSceneType == (int)SUB_SCENES.BS_RESULT)
			{
				subPath = "Prefabs/UI/SubScene/BattleScene/" + subSceneName;
			}

			Object resObj = ResourceManager.Instance.Load(subPath, typeof(GameObject));
			
			GameObject sceneObj = GameObject.Instantiate(resObj) as GameObject;
			sceneGroup[subSceneType] = sceneObj.GetComponent<SubScene>();
			sceneObj.transform.parent = subSceneParentObject.transform;
			sceneObj.transform.localScale = Vector3.one;
			sceneObj.transform.localPosition = Vector3.zero;

			if (sceneGroup[subSceneType] != null)
			{
				sceneGroup[subSceneType].sceneType = subSceneType;
			}
		}
	}

	/// <summary>
	/// Example with B current and NONE: prevScene becomes B's type, B is parked, exited and hidden,
	/// A is loaded, gets B as prevScene, moves to the middle and runs StartScene. Fade types defer
	/// all of this until the screen is covered.
	/// </summary>
	public void ReplaceSubScene(int subSceneType, SCENE_TRANSITION_TYPE transitionType, SubSceneParameter param = null)
	{
		// Stops a change already in flight, including its tween callback and any scene coroutines
		// started on this component, so a call during a fade restarts from whatever scene is
		// current at that moment.
		CancelSubSceneTransition();

		subSceneParam = param;

		prevScene = (currentScene == null) ? (int)SUB_SCENES.EMPTY : currentScene.sceneType;
		// With no previous scene, INVENTORY becomes the scene to go back to.
		prevScene = prevScene == (int)SUB_SCENES.EMPTY ? (int)SUB_SCENES.INVENTORY : prevScene;

		if(currentScene != null)
		{
			UISceneOpenCloseEffect closeEffect = currentScene.GetComponent<UISceneOpenCloseEffect>();
			if(closeEffect != null && closeEffect.enabled == true)
			{
				closeEffect.CloseEffect();
			}
		}

		if (transitionType == SCENE_TRANSITION_TYPE.NONE)
		{
			if(currentScene != null)
			{
				currentScene.gameObject.transform.localPosition = SceneStoredPos.transform.localPosition;
				currentScene.Exit();
				currentScene.gameObject.SetActive(false);
				currentScene.isSubSceneEnterCompleted = false;
				currentScene.isSubSceneTransitionCompleted = false;
			}

			LoadSubScene(subSceneType);
			currentScene = sceneGroup[subSceneType];	

			if (changePrevScene == true && prevScene != subSceneType)
			{
				currentScene.prevScene = prevScene;
			}

			currentScene.gameObject.transform.localPosition = SceneMiddlePos.transform.localPosition;
			currentScene.gameObject.SetActive(true);	
			// Here both flags are true before Enter runs; the fade path sets transition complete
			// only after the fade-in.
			currentScene.isSubSceneEnterCompleted = true;	
			currentScene.isSubSceneTransitionCompleted = true;	

			StartCoroutine(StartScene(currentScene, transitionType));			
		}		
		else if (transitionType == SCENE_TRANSITION_TYPE.FADE_BLACK || transitionType == SCENE_TRANSITION_TYPE.FADE_WHITE)
		{
			isDuringChange = true;
			sceneToChange = subSceneType;

			fadeTexture.gameObject.SetActive(true);
			switch (transitionType) 
			{
				case SCENE_TRANSITION_TYPE.FADE_BLACK:
					fadeTexture.color = new Color(0, 0, 0, 0);
					break;
				case SCENE_TRANSITION_TYPE.FADE_WHITE:
					fadeTexture.color = new Color(1, 1, 1, 0);
					break;
			}

			// Without a current scene there is nothing to hide, so the overlay snaps opaque and
			// the swap starts at once.
			if(currentScene != null)
			{
				TweenAlpha twAlpha = TweenAlpha.Begin(fadeTexture.gameObject, fadeDuration, 1);
				// TweenAlpha.Begin reuses the tweener on the object, so earlier callbacks are
				// cleared before adding the new one.
				twAlpha.onFinished.Clear();
				twAlpha.onFinished.Add(new EventDelegate(ScreenFadeOutFinished));
			}
			else
			{
				fadeTexture.alpha = 1;
				ScreenFadeOutFinished();
			}
		}
		else if (transitionType == SCENE_TRANSITION_TYPE.FADEIN_BLACK)
		{
			isDuringChange = true;
			sceneToChange = subSceneType;

			fadeTexture.gameObject.SetActive(true);
			fadeTexture.color = new Color(0, 0, 0, 1);
			ScreenFadeOutFinished();
		}		
		else if (transitionType == SCENE_TRANSITION_TYPE.CROSS_FADE)
		{
		}
		else if (transitionType == SCENE_TRANSITION_TYPE.SLIDE_LEFT_TO_RIGHT)
		{
		}
		else if (transitionType == SCENE_TRANSITION_TYPE.SLIDE_RIGHT_TO_LEFT)
		{
		}		
		else if (transitionType == SCENE_TRANSITION_TYPE.SLIDE_DOWN_TO_UP)
		{
		}		
		else if (transitionType == SCENE_TRANSITION_TYPE.SLIDE_UP_TO_DOWN)
		{
		}
	}

	public SubScene GetSubScene(int subSceneType)
	{
		if(subSceneType < sceneGroup.Length)
		{
			return sceneGroup[subSceneType];
		}

		return null;
	}

	protected abstract string GetSubSceneNameString(int subSceneType);
	#endregion

	#region UI UPDATE
	/// <summary>
	/// StopAllCoroutines also ends InitSubScene, Enter and OnFinishSceneTransition runs, since they
	/// were started on this component.
	/// </summary>
	protected void CancelSubSceneTransition()
	{
		if (fadeTexture != null)
		{
			TweenAlpha twAlpha = fadeTexture.GetComponent<TweenAlpha>();
			if (twAlpha != null)
			{
				twAlpha.enabled = false;
			}
			fadeTexture.gameObject.SetActive(false);
		}

		StopAllCoroutines();
		isDuringChange = false;
	}

	/// <summary>
	/// InitSubScene runs only for uninitialized scenes, Enter gets the stored parameter, and
	/// OnFinishSceneTransition is called here only for NONE; the fade path calls it after the
	/// fade-in.
	/// </summary>
	protected IEnumerator StartScene(SubScene sceneToStart, SCENE_TRANSITION_TYPE transitionType)
	{
		if (sceneToStart == null)
		{
			yield return null;
		}		

		if (sceneToStart.isSubSceneInitialized == false)
		{
			yield return StartCoroutine(sceneToStart.InitSubScene());
			// Set after the coroutine completes, so an init stopped by a cancel runs again on the
			// next entry.
			sceneToStart.isSubSceneInitialized = true;
		}
		yield return StartCoroutine(sceneToStart.Enter(subSceneParam));

		openEffect = sceneToStart.GetComponent<UISceneOpenCloseEffect>();
		if(openEffect != null && openEffect.enabled == true)
		{
			openEffect.OpenEffect();
		}

		if (transitionType == SCENE_TRANSITION_TYPE.NONE)
		{
			StartCoroutine(sceneToStart.OnFinishSceneTransition());
		}
	}
	protected void ScreenFadeOutFinished()
	{
		StartCoroutine(ScreenFadeOutFinishedCoroutine());
	}

	protected IEnumerator ScreenFadeOutFinishedCoroutine()
	{
		if(currentScene != null)
		{
			currentScene.gameObject.transform.localPosition = SceneStoredPos.transform.localPosition;
			currentScene.Exit();
			currentScene.gameObject.SetActive(false);
			currentScene.isSubSceneEnterCompleted = false;
			currentScene.isSubSceneTransitionCompleted = false;
		}		


		// Cache cleanup and the optional asset unload run between exiting the old scene and
		// loading the new one, with the unload rule chosen by the loaded level's name.
		ResourceManager.Instance.CleanupCache();

		if (UnityEngine.Application.loadedLevelName.Equals("BeginScene"))
		{
			if(CommonFunction.CheckUnloadUnusedAssets(CommonFunction.UNLOAD_TYPE.MAIN_SUBSCENE_EXIT) == true)
			{
				yield return Resources.UnloadUnusedAssets();
			}
		}
		else if (UnityEngine.Application.loadedLevelName.Equals("Battle"))
		{
			if(CommonFunction.CheckUnloadUnusedAssets(CommonFunction.UNLOAD_TYPE.BATTLE_SUBSCENE_EXIT) == true)
			{
				yield return Resources.UnloadUnusedAssets();
			}
		}

		LoadSubScene(sceneToChange);
		currentScene = sceneGroup[sceneToChange];	

		if (changePrevScene == true && prevScene != sceneToChange)
		{
			currentScene.prevScene = prevScene;
		}
		
		currentScene.isSubSceneTransitionCompleted = false;
		currentScene.gameObject.transform.localPosition = SceneMiddlePos.transform.localPosition;
		currentScene.gameObject.SetActive(true);	
		yield return null;

		currentScene.isSubSceneEnterCompleted = true;			
		// Passing FADE_BLACK keeps StartScene from calling OnFinishSceneTransition; the fade-in
		// starts only after Enter has completed.
		yield return StartCoroutine(StartScene(currentScene, SCENE_TRANSITION_TYPE.FADE_BLACK));

		fadeTexture.alpha = 1;
		TweenAlpha twAlpha = TweenAlpha.Begin(fadeTexture.gameObject, fadeDuration, 0);
		twAlpha.onFinished.Clear();
		twAlpha.onFinished.Add(new EventDelegate(ScreenFadeInFinished));
	}

	protected void ScreenFadeInFinished()
	{
		fadeTexture.gameObject.SetActive(false);

		isDuringChange = false;
		currentScene.isSubSceneTransitionCompleted = true;
		StartCoroutine(IOnFinishSceneTransition());
	}
	private IEnumerator IOnFinishSceneTransition()
	{
		if(openEffect != null && openEffect.enabled == true)
		{
			while(openEffect.EndEffect() == false)
			{
				yield return null;
			}
		}

		StartCoroutine(currentScene.OnFinishSceneTransition());
	}

	protected void Awake()
	{
		appQuitFlag = false;
		fadeTexture.gameObject.SetActive(false);
	}

	/// <summary>
	/// When disabled other than at quit, the current scene gets Exit once; currentScene is cleared
	/// before the call.
	/// </summary>
	private void OnDisable()
	{
		if (appQuitFlag == false && currentScene != null)
		{
			isDying = true;

			SubScene scene = currentScene;
			currentScene = null;

			if (scene != null)
			{
				scene.Exit();
			}
		}	
	}

	private void OnApplicationQuit()
	{
		appQuitFlag = true;
	}
	#endregion
}
