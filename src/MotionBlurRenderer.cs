using UnityEngine;

/// <summary>
/// Radial motion blur: the scene is drawn into SceneRT, masked objects into MaskRT, and the blur
/// shader mixes them after the main camera renders.
/// </summary>
public class MotionBlurRenderer : MonoBehaviour 
{
	
	//---------------------------------------------------------------------------------
	public static float BlurStrength = 0.0f;
	/// <summary>
	/// Focus point is in normalized screen space; 0.5, 0.5 is the centre.
	/// </summary>
	public static float FocusPointX = 0.5f;
	public static float FocusPointY = 0.5f;	
	public static float BlurRate = 1.0f;
	//---------------------------------------------------------------------------------
	
	//---------------------------------------------------------------------------------
	// Internal members
	//---------------------------------------------------------------------------------
	
	// Render target sizes
	int	widthSmallRT = 0;
	int heightSmallRT = 0;
	
	int widthFullRT = 0;
	int heightFullRT = 0; 
	// Render targets
	public RenderTexture SceneRT = null;
	public RenderTexture MaskRT = null;
	
	// Cameras
	Camera mainCamera = null;
	Camera maskCamera = null;
	Camera sceneCamera = null;
	
	// Shaders replacing car shaders on players without upgrade
	Shader maskReplacedShader = null;
	
	public Material motionBlurPostProcessMaterial = null;
	
	bool bBlurSky = false;
	bool bBlurAsphalt = false;
	
	bool bForce720P = true;
	float blurStrengthMultiplier = 0.1f;

	//---------------------------------------------------------------------------------
	// MonoBehavior Functions 
	//---------------------------------------------------------------------------------
	
	// Use this for initialization
	void Start() 
	{
		// Full size is capped at 1920x1080, then at 1280x720 when forced; a 2560x1440 screen gives
		// 1280x720 and a small target of 640x360.
		widthFullRT = Mathf.Min(1920, Screen.width);
		heightFullRT = Mathf.Min(1080, Screen.height);
		if (bForce720P)
		{
			widthFullRT = Mathf.Min(1280, widthFullRT);
			heightFullRT = Mathf.Min(720, heightFullRT);
		}

		widthSmallRT = widthFullRT / 2;
		heightSmallRT = heightFullRT / 2;
		InitializeSystem();
	}
	
	//---------------------------------------------------------------------------------
	void InitializeSystem()
	{
		// Create render textures
		MaskRT = new RenderTexture(widthSmallRT, heightSmallRT, 24, RenderTextureFormat.Default);
		MaskRT.hideFlags = HideFlags.DontSave;
		
		// Hack for PSVita AA problem; AA actually makes more pixels messed up on PSVita.
		// 20130702 - MaskRT affects the size of CarMask/Ground/... layers which covers the screen most of the time,
		// turning off AA for MaskRT fixes the banding artifact
		MaskRT.antiAliasing = 1;
		
		Shader.SetGlobalTexture("_MaskDepthTexture", MaskRT);
	
		SceneRT = new RenderTexture(widthFullRT, heightFullRT, 24, RenderTextureFormat.Default);
		SceneRT.hideFlags = HideFlags.DontSave;
		if(GameData.Instance != null && GameData.Instance.deviceSetting!=null)
		{
			DeviceSettingInfo DeviceSetting = GameData.Instance.deviceSetting;
			// The device setting is doubled, and never below 1, since 1 means no antialiasing.
			SceneRT.antiAliasing = Mathf.Max(1, DeviceSetting.AntiAliasing * 2);
		}
		else
		{
			SceneRT.antiAliasing = Mathf.Max(1, QualitySettings.antiAliasing);
		}
		
		int cameraMask = 0;
		
		// Scene camera - we'll capture the scene as it is to the SceneRT, that done we pass the texture into MotionBlur shaders
		// reduce draw calls of scene camera by turning off layer rendering
		mainCamera = GetComponent<Camera>();
		cameraMask = mainCamera.cullingMask;
		// The main camera draws no layers itself; its mask moves to the scene camera, which saves
		// draw calls.
		mainCamera.cullingMask = 0;
		
		// Mask camera - definition of the masked area of screen
		GameObject maskCameraGO = new GameObject( "MaskCamera" );
		maskCameraGO.hideFlags = HideFlags.DontSave;

		Transform maskCameraTransform = maskCameraGO.transform;
		maskCameraTransform.parent = transform;
		maskCameraTransform.localPosition = Vector3.zero;
		maskCameraTransform.localRotation = Quaternion.identity;

		// by request from Art & Creative team, mask layer should be a child of main camera 
		maskCameraGO.transform.parent = transform;

		maskCamera = maskCameraGO.AddComponent<Camera>();
		maskCamera.targetTexture = MaskRT;
		maskCamera.clearFlags = CameraClearFlags.SolidColor;
		maskCamera.enabled = true;
		maskCamera.cullingMask = 1 << LayerMask.NameToLayer("CarMask");
		maskCamera.cullingMask |= 1 << LayerMask.NameToLayer("Ground");
		maskCamera.cullingMask |= 1 << LayerMask.NameToLayer("OcclusionCullee");
		// Depths -100 and -95 make the mask and scene cameras render before the main camera, so
		// both textures are filled by OnPostRender.
		maskCamera.depth = -100.0f;
		// The background is white unless the sky is blurred; the shader reads the mask to decide
		// which pixels stay sharp.
		maskCamera.backgroundColor = bBlurSky ? Color.black : Color.white;
		
		CopyCamera(mainCamera, maskCamera);

		if(maskReplacedShader == null)
		{
			maskReplacedShader = Shader.Find("DEngine Car2/CarDepthMask");
		}
		if(maskReplacedShader != null)
		{
			// Masked objects are drawn with the depth mask shader, matched by their RenderType
			// tag; if it is not found they keep their own shaders.
			maskCamera.SetReplacementShader(maskReplacedShader, "RenderType");
		}
		
		// scene camera definition
		GameObject sceneCameraGO = new GameObject( "SceneCamera" );
		sceneCameraGO.hideFlags = HideFlags.DontSave;
		
		Transform sceneCameraTransform = sceneCameraGO.transform;
		sceneCameraTransform.parent = transform;
		sceneCameraTransform.localPosition = Vector3.zero;
		sceneCameraTransform.localRotation = Quaternion.identity;

		sceneCameraGO.transform.parent = transform;
		
		sceneCamera = sceneCameraGO.AddComponent<Camera>();
		sceneCamera.targetTexture = SceneRT;
		sceneCamera.clearFlags = mainCamera.clearFlags;
		sceneCamera.enabled = true;
		sceneCamera.cullingMask = cameraMask;
		sceneCamera.depth = -95.0f;
		sceneCamera.backgroundColor = mainCamera.backgroundColor;

		CopyCamera(mainCamera, sceneCamera);
		
		// Create Motion Blur post-process material
		motionBlurPostProcessMaterial = Instantiate(Resources.Load("Shaders/Custom/Effect/MotionBlurMaterial")) as Material;
		// The material's spread value becomes the scale for BlurStrength, so the asset tunes the
		// strength.
		blurStrengthMultiplier = motionBlurPostProcessMaterial.GetFloat("_MotionBlurSpread");
	

	
	}

	
	//---------------------------------------------------------------------------------
	// Copy test camera settings to MotionBlurPreview camera
	void CopyCamera(Camera srcCamera, Camera destCamera)
	{
		destCamera.fieldOfView = srcCamera.fieldOfView;
	}
	
	//---------------------------------------------------------------------------------
	void OnDestroy()
	{
		// Unbinds the global mask before destroying it so no shader samples a freed texture.
		Shader.SetGlobalTexture("_MaskDepthTexture", null);
	
		// Destroy textures
		if(MaskRT != null)
		{
			Destroy(MaskRT);
			MaskRT = null;
		}
		
		if(SceneRT != null)
		{
			Destroy(SceneRT);
			SceneRT = null;
		}
	}
	
	//---------------------------------------------------------------------------------
	void Update () 
	{
		if(mainCamera == null || maskCamera == null || sceneCamera == null)
			return;
		
		// Keeps the helper cameras' field of view matching the main camera, such as during zoom.
		CopyCamera(mainCamera, maskCamera);
		CopyCamera(mainCamera, sceneCamera);
	}
	
	//---------------------------------------------------------------------------------
	// When rendering is done, run Motion Blur shader to the rendered scene
	void OnPostRender()
	{
		// Do not do anything if a shader material is not defined.
		if(motionBlurPostProcessMaterial != null)
		{
			// Because render textures' OpenGL implementation do not want to update texture unbinding, we do it manually, and we are doing it here because we are setting the final target RenderTexture
			RenderTexture.active = null;

			motionBlurPostProcessMaterial.SetTexture("_MainTex", SceneRT);
						
			// Strength at 0.05 or below takes pass 1, which skips the blur and only draws the
			// scene.
			if(BlurStrength > 0.05)
			{
				motionBlurPostProcessMaterial.SetVector("CanvasSize", new Vector4(widthFullRT, heightFullRT,0.0f, 0));
				
				motionBlurPostProcessMaterial.SetPass(0);
				
				motionBlurPostProcessMaterial.SetTexture("_MaskTex", MaskRT);
				motionBlurPostProcessMaterial.SetFloat("_MotionBlurSpread", BlurStrength * blurStrengthMultiplier);
				motionBlurPostProcessMaterial.SetFloat("_MotionBlurCenterX", FocusPointX);
				motionBlurPostProcessMaterial.SetFloat("_MotionBlurCenterY", FocusPointY);
				Graphics.Blit(null, null, motionBlurPostProcessMaterial, 0);
			}
			else
			{
				// If there's no motion blur, do the Pass 1 (use the same shader)
				motionBlurPostProcessMaterial.SetPass(1);
				Graphics.Blit(null, null, motionBlurPostProcessMaterial, 1);
			}
		}
	}
}
