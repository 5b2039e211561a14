/*
 * Copies the inspector's fog and ambient values into Unity's global RenderSettings once, in Awake.
 * Inspector changes after that have no effect. The fog start and end distances matter only in
 * linear mode.
 */
using UnityEngine;

public class MainStageRenderSettings : MonoBehaviour {
	
	public bool fog = false;
	
	public Color fogColor = new Color (180f / 255f, 160f / 255f, 160f / 255f, 1);
	public FogMode fogMode = FogMode.Linear;
	public float fogDensity = 0.01f;
	public float linearFogStart = 0.0f;
	public float linearFogEnd = 30;
	
	public Color ambientLight = new Color (130f / 255f, 130f / 255f, 150f / 255f, 1);
	
	void Awake () {		
		RenderSettings.fog = fog;
		
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogMode = fogMode;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = linearFogStart;
		RenderSettings.fogEndDistance = linearFogEnd;

		
		RenderSettings.ambientLight = ambientLight;
	}
}
