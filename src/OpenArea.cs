/*
 * Area-unlock effect that counts itself in GameData.effectCount while alive, plays the unlock
 * sound on Start, and puts one texture on both objects' shared materials.
 */
using UnityEngine;

public class OpenArea : MonoBehaviour {
	public GameObject textureMain;
	public GameObject textureSub;
	
	// Use this for initialization
	void Start ()
	{
		++GameData.Instance.effectCount;
		SoundManager.Instance.PlaySfx("se_ui_areaunlock");
	}
	
	public void SetTexture(Texture image) {
		textureMain.renderer.sharedMaterial.SetTexture("_MainTex", image);
		textureSub.renderer.sharedMaterial.SetTexture("_MainTex", image);
	}

	void OnDestroy()
	{
		--GameData.Instance.effectCount;
	}
}
