/*
 * After its camera renders, this sets global shader vectors from the camera's forward direction
 * and Euler angles. It then applies each listed texture assignment to this object and blits with
 * pass 2 of the material.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FXPostProcessMotionBlur : MonoBehaviour
{	
	public Material Material;
	public System.Collections.Generic.List<FXTextureAssigner.RenderTextureAssignment> Assignments = new System.Collections.Generic.List<FXTextureAssigner.RenderTextureAssignment>();
	
	protected int IntermediateRTSize = 512;

	static Texture2D dummyTexture;
	
	void OnPostRender()
	{
		if (!TryBeginRender())
			return;
		
		Graphics.Blit(null, null, Material, 2);
	}
	
	bool TryBeginRender()
	{
		// Rendering is skipped while the component is disabled or has no material.
		if (!enabled || Material == null)
			return false;
		
		// The 1x1 texture is created once and shared by all instances; its hide flags keep it
		// hidden and unsaved.
		if (!dummyTexture) {
			dummyTexture = new Texture2D(1, 1);
			dummyTexture.hideFlags = HideFlags.HideAndDontSave;
		}
		
		Shader.SetGlobalVector("_CameraViewDirection", camera.transform.forward);
		Shader.SetGlobalVector("_CameraRotation", camera.transform.eulerAngles);

		foreach (var assignment in Assignments)
		{
			assignment.Apply(gameObject);
		}		
		return true;
	}
	
	void Start()
	{
		if (Material != null)
		{
			// This replaces any keywords already on the material.
			Material.shaderKeywords = new string[] { "USE_NORMAL_BLUR" };
		}
	}
}
