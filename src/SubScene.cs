/*
 * Base types for screens driven by SubSceneUIManager, which instantiates each once, runs
 * InitSubScene once, Enter on every activation, OnFinishSceneTransition after the transition, and
 * Exit when leaving; the flags are written by that manager.
 */
using UnityEngine;
using System.Collections;

public abstract class SubSceneParameter
{
}

public abstract class SubScene : MonoBehaviour
{
	[HideInInspector] public int sceneType = (int)SUB_SCENES.EMPTY;
	[HideInInspector] public int prevScene = (int)SUB_SCENES.EMPTY;
	[HideInInspector] public bool isSubSceneInitialized = false;
	[HideInInspector] public bool isSubSceneEnterCompleted = false;
	[HideInInspector] public bool isSubSceneTransitionCompleted = false;

	public virtual IEnumerator InitSubScene()
	{
		yield return null;
	}

	public virtual IEnumerator Enter(SubSceneParameter param = null)
	{
		yield return null;
	}
	public virtual IEnumerator OnFinishSceneTransition()
	{
		yield return null;
	}

	public virtual void Exit()
	{
	}

	public virtual void OnClickAndroidBackButton()
	{
	}
}
