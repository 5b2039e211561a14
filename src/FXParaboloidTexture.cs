/*
 * Draws a given camera's view with a shader looked up by name, exposing the result under the
 * _FXParaboloidTexture material slot.
 */
using UnityEngine;

public class FXParaboloidTexture : FXTexture
{
	public override string DefaultMaterialSlot { get { return "_FXParaboloidTexture"; } }
	
	public float fieldOfView = 170.0f;
	public float aspectRatio = 1.0f;
	
	private Camera paraboloidCamera;
	private Shader paraboloidShader;
	
	void Start()
	{
		paraboloidShader = Shader.Find("DEngine Car2/Paraboloid Distortion");
	}
	
	public override void Render(Camera renderCamera)
	{
	    // The shader is only found in Start, so Render depends on Start having already run.
	    paraboloidCamera = renderCamera;
		paraboloidCamera.RenderWithShader(paraboloidShader, null);
	}
}
