/*
 * Renders only the LightBuffer layer from the main camera's viewpoint into a half-resolution
 * texture that all shaders can read as the global _LightBuffer. Start finds the main camera by its
 * scene path, checks whether this object sits beneath it, then creates a disabled camera and the
 * render target. CreateCamera must run first, because CreateRenderTarget binds the texture only
 * when a camera already exists. Each LateUpdate copies the main camera's pose and field of view,
 * then renders by hand. OnDestroy clears the global and frees the texture.
 */
using UnityEngine;

public class LightBufferRenderer : MonoBehaviour 
{
	/** Whether or not the light buffer is currently attached to the main camera */
	bool bIsAttachedToMainCamera = false;
	
	// References to cameras
	protected Camera	MainCamera = null;
	public Camera		LBCamera = null;
	
	public RenderTexture renderTexture = null;
	
	public int antiAliasing = 1;
	
	//---------------------------------------------------------------------------------
	// MonoBehaviour Functions 
	//---------------------------------------------------------------------------------
	
	void	Start()
	{
		// grab references to the cameras
		GameObject MainCameraObject = GameObject.Find("BattlePack/Camera/CameraHolder/MainCamera");
		MainCamera = MainCameraObject.camera;
		
		bIsAttachedToMainCamera = false;
		
		Transform MainTransform = MainCamera.transform;
		Transform Parent = this.gameObject.transform.parent;
		// Walks up the parents: if the main camera is an ancestor, this object already moves with
		// it, so LateUpdate can skip copying position and rotation.
		while(Parent != null)
		{
			if(Parent == MainTransform)
			{
				bIsAttachedToMainCamera = true;
				break;
			}
			Parent = Parent.parent;
		}
		
		// set up LB camera
		CreateCamera();
		
		// Create render target
		CreateRenderTarget();
	}
	
	//---------------------------------------------------------------------------------
	//---------------------------------------------------------------------------------
	void OnDestroy()
	{
		// Unbinds the global before the texture it points to is destroyed below.
		Shader.SetGlobalTexture("_LightBuffer", null);
		
		if (renderTexture != null)
		{
			DestroyImmediate(renderTexture);
			renderTexture = null;
		}

	}
	
	void LateUpdate()
	{
		if(bIsAttachedToMainCamera == false)
		{
			Transform MainTransform = MainCamera.transform;
			transform.position = MainTransform.position;
			transform.rotation = MainTransform.rotation;
		}
		
		LBCamera.fieldOfView = MainCamera.fieldOfView;
		// The camera is disabled, so this explicit call is its only render, made after this
		// frame's pose and field of view are copied.
		LBCamera.Render();
	}
	

		
	//---------------------------------------------------------------------------------
	// Internal Functions
	//---------------------------------------------------------------------------------
	private void	CreateCamera()
	{
		// A camera assigned in the inspector is kept as it is, and none of the settings below are
		// applied to it.
		if(LBCamera != null)
			return;
		
		LBCamera = gameObject.AddComponent<Camera>();
		LBCamera.enabled = false;
		LBCamera.cullingMask = 1 << LayerMask.NameToLayer("LightBuffer");
		LBCamera.clearFlags = CameraClearFlags.SolidColor;
		LBCamera.backgroundColor = Color.black;
		LBCamera.nearClipPlane = MainCamera.nearClipPlane;
		LBCamera.farClipPlane = MainCamera.farClipPlane;
	}
	
		
	//---------------------------------------------------------------------------------
	void	CreateRenderTarget()
	{
		if(renderTexture != null)
			return;
		
		// Half the screen size, rounded, with a 24-bit depth buffer; for example, 1280x720 gives
		// 640x360.
		renderTexture = new RenderTexture(Mathf.RoundToInt(Screen.width * 0.5f), Mathf.RoundToInt(Screen.height * 0.5f), 24, RenderTextureFormat.Default);
		renderTexture.isCubemap = false;
		renderTexture.hideFlags = HideFlags.DontSave;
		
		Shader.SetGlobalTexture("_LightBuffer", renderTexture);
		
		if(LBCamera != null)
			LBCamera.targetTexture = renderTexture;
	}
}
