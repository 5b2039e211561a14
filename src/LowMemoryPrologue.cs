/*
 * Plays the prologue script once at scene start: it spawns the script manager UI under the Camera
 * object, runs the script with touches blocked, then shows a gauge loading dialog and loads
 * BeginScene. OnDestroy destroys the spawned object through the stored field.
 */
using UnityEngine;
using System.Collections;

public class LowMemoryPrologue : MonoBehaviour
{
    private GameObject scriptManagerObject;

    public LowMemoryPrologue()
    {
    }

    IEnumerator Start()
    {
        GameObject goFind = GameObject.Find("Camera");
        Object prefab = ResourceManager.Instance.Load("Prefabs/UI/ScriptManager", null);
        GameObject go = (GameObject)Instantiate(prefab);
        // Throws a null reference if no object named "Camera" exists.
        go.transform.parent = goFind.transform;
        go.transform.localScale = new Vector3(1f, 1f, 1f);
        go.GetComponent<UIPanel>().SetDirty();
        scriptManagerObject = go;
        ResourceManager.Instance.UnloadUnusedAssets();

        ScriptManager.Instance.LoadScript(0, "Race_Prologue_Start", -1, true);
        ScriptManager.Instance.RunScript(true, null);

        ScriptManager.Instance.SetSwallowTouch(true);

        // Polls once per frame until the script finishes.
        while (ScriptManager.Instance.IsProcessing)
        yield return null;

        ScriptManager.Instance.SetSwallowTouch(false);

        GameData.Instance.TraceMATEvent("TRACE_FINISH_PROLOGUE", null);

        LoadingDialog.Instance.EndLoad();
        LoadingDialog.Instance.StartLoad(LoadingDialog.LOADINGTYPE.GAUGE, 0f, delegate
        {
        }, CommonFunction.GetRandomLoadingTip(11));
        SceneLoader.Instance.LoadScene("BeginScene");

        yield return null;
    }

    private void OnDestroy()
    {
        DestroyImmediate(scriptManagerObject);
        scriptManagerObject = null;
        // The second collection frees objects released by finalizers run during the wait.
        System.GC.Collect();
        System.GC.WaitForPendingFinalizers();
        System.GC.Collect();
    }
}
