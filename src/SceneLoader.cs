using UnityEngine;

/// <summary>
/// Switches scenes. A load through the dummy scene shows the loading screen first: the dummy
/// scene's Dummy component then loads newScene.
/// </summary>
public class SceneLoader
{
	public const string DUMMY_SCENE = "Dummy";

	private static readonly SceneLoader instance = new SceneLoader();

	public static SceneLoader Instance
	{
		get { return instance; }
	}

	/// <summary>The scene being switched to.</summary>
	public string newScene = string.Empty;

	public void LoadScene(string sceneName)
	{
		newScene = sceneName;
		LoadScene();
	}

	public void LoadScene()
	{
		Application.LoadLevel(newScene);
	}

	public void LoadDummyScene(string sceneName)
	{
		newScene = sceneName;
		Application.LoadLevel(DUMMY_SCENE);
	}
}
