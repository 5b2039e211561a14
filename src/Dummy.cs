/*
 * On start, picks a loading tip based on the pending scene name, shows a gauge loading dialog with
 * that tip, and then starts loading the scene.
 */
using UnityEngine;

public class Dummy : MonoBehaviour
{
	void Start()
	{
		string tip = string.Empty;
		if (SceneLoader.Instance.newScene.Contains("Battle"))
			tip = CommonFunction.GetRandomLoadingTip(TIPTYPE.TYPE_LEVEL);
		else if (SceneLoader.Instance.newScene.Contains("BeginScene"))
			tip = CommonFunction.GetRandomLoadingTip(TIPTYPE.TYPE_GENERAL);
		LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0f, () => { }, tip);
		SceneLoader.Instance.LoadScene();	
	}
}
