/*
 * Renders the scene around its camera into a cubemap render texture and publishes it as the global
 * shader texture _SpecCube for reflections. OnEnable creates the cubemap, Start reads device
 * settings and does a full first render, and LateUpdate re-renders only some faces each frame. The
 * face mask depends on the frame count and on whether the scene is the lobby or a battle. When
 * realtime updates are off, SetSkyboxReflectionMaterial can publish the skybox's own cubemap
 * instead.
 */
using UnityEngine;


[RequireComponent(typeof(Camera))]
public class CubemapRenderer : MonoBehaviour
{

	RenderTexture renderTexture = null;
			
	public int antialiasing = 1;
	
	public bool bOneFacePerFrame = true;
	
	public bool isNight = false;
	
	public bool isRealTimeUpdate = true;
	bool hasRealtimeUpdate = true;
	bool hasSkyboxReflection = true;
	
	public Material SkyboxReflectionMaterial = null;
	
	public Color SkyboxColor;
	
	void Start()
	{	
		if( GameData.Instance != null && 
			GameData.Instance.deviceSetting != null  )
		{
			isRealTimeUpdate = GameData.Instance.deviceSetting.RealtimeReflection;
		}
		
		if( GameData.Instance != null && 
			GameData.Instance.deviceSetting != null  )
		{
			hasSkyboxReflection = GameData.Instance.deviceSetting.SkyBoxReflection;
		}
			
		
		if( isRealTimeUpdate )
		{
			// 63 sets all six face bits; this runs before bIsBattle is assigned below, so this
			// first render takes the showroom path.
			RenderCubemap(63);
		}
		
		// Every scene other than BeginScene is treated as a battle.
		bIsBattle = Application.loadedLevelName.Equals("BeginScene") ? false : true;
		

		// Replaces any inspector value; used as the solid background when skybox reflection is
		// off.
		SkyboxColor = new Color(51.0f/255.0f,99.0f/255.0f,144.0f/255.0f);
				
		camera.farClipPlane = 80;
		
		// RGBM is enabled by the key merely existing, whatever value it holds.
		bUseRGBM = PlayerPrefs.HasKey("RGBM");
		UpdateRGBM();
	}
	
	bool bIsBattle = false;
	
	bool bUseRGBM = false;
	
	void OnDestroy()
	{
		Shader.SetGlobalTexture("_SpecCube", null);
		
		if( SkyboxReflectionMaterial != null )
		{
			Object.Destroy(SkyboxReflectionMaterial);
		}
		
		if (renderTexture != null)
		{
			Object.DestroyImmediate(renderTexture);
		}
	}
	
	Shader replacedShader = null;
	
	/// <summary>
	/// Re-applied every LateUpdate. With RGBM on, the camera draws objects with the RGBM shader,
	/// matched by their RenderType tag, and nothing is replaced if that shader is not found. The
	/// reset runs once, because replacedShader is cleared.
	/// </summary>
	void UpdateRGBM()
	{
		if( bUseRGBM )
		{
			if( replacedShader == null )
			{
				replacedShader = Shader.Find("DEngine Car2/DiffuseRGBM");
			}
			if( replacedShader != null )
			{
				camera.SetReplacementShader(replacedShader, "RenderType");
			}
		}
		else
		{
			if( replacedShader != null )
			{
				replacedShader = null;
				camera.ResetReplacementShader();
			}
		}
	}
	
	void LateUpdate()
	{
		bool bRealTimeUpdateEnable = hasRealtimeUpdate && isRealTimeUpdate;
		
		UpdateRGBM();
		
		int faceMask = 0 | 1 | 2 | 4 | 8 | 16 | 32;
		
		if(bIsBattle)
		{
			faceMask = GetFaceMask_Battle();
		}
		else
		{
			faceMask = GetFaceMask_Lobby();
		}	
		
		if( bRealTimeUpdateEnable )
		{
			RenderCubemap(faceMask);
		}
	}	
	

	/// <summary>
	/// Bits follow the RenderToCubemap face order (+X, -X, +Y, -Y, +Z, -Z). The first three faces
	/// update every frame, -Y and +Z every second frame and -Z every fourth, so frame 8 gives 63,
	/// frame 6 gives 31 and frame 7 gives 7.
	/// </summary>
	int GetFaceMask_Battle()
	{
		int faceMask = 0;
		
		
		if( Time.frameCount % 2 == 0 )
		{		
			faceMask |= 8;
			faceMask |= 16;
		}
		
		faceMask |= 1;
		faceMask |= 2;
		faceMask |= 4;
		
		if( Time.frameCount % 4 == 0 )
		{		
			faceMask |= 32;
		}
		
		return faceMask;
	}
	
	/// <summary>
	/// Splits the faces between even frames (+X, +Y) and odd frames (-X, -Y, +Z), adding -Z on
	/// every eighth frame, which is even: frame 8 gives 37 and frame 9 gives 26.
	/// </summary>
	int GetFaceMask_Lobby()
	{
		int faceMask = 0;
		
		faceMask = 0;
		
		if( Time.frameCount % 2 == 0 )
		{		
			faceMask |= 1;
			faceMask |= 4;
		}
		else
		{
			faceMask |= 2;
			faceMask |= 8;
			faceMask |= 16;
		}
		
		if( Time.frameCount % 8 == 0 )
		{		
			faceMask |= 32;
		}
		
		return faceMask;
	}
	
	/// <summary>
	/// OnEnable runs before Start, so this 256-pixel cubemap is normally the one used; the
	/// 128-pixel fallbacks in the render methods run only if it is missing.
	/// </summary>
	void OnEnable()
	{
		if (renderTexture == null)
		{
			int resolution = 256;		
	
			renderTexture = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
			renderTexture.generateMips = false;
			renderTexture.useMipMap = false;
			renderTexture.enableRandomWrite = false;
			renderTexture.isCubemap = true;			
			renderTexture.isPowerOfTwo = true;
			renderTexture.hideFlags = HideFlags.HideAndDontSave;
			renderTexture.antiAliasing = antialiasing;
		}
		


		Shader.SetGlobalTexture("_SpecCube", renderTexture);
	}
	
	void OnDisable()
	{
		Shader.SetGlobalTexture("_SpecCube",null);
	}
	
	/// <summary>
	/// Works on a copy, so the caller's material stays untouched and OnDestroy can destroy the
	/// copy; a null argument keeps the current material.
	/// </summary>
	public void SetSkyboxReflectionMaterial( Material inMaterial )
	{
		if( inMaterial == null )
		{
			return;
		}
		
		Material material = new Material(inMaterial);
		

		Utility.ReassignShader(material);
		
		// With RGBM on, the plain cubed skybox shader is swapped for its RGBM variant when that
		// variant is found, and only an RGBM skybox gets the global SkyBrightness multiplier.
		if( bUseRGBM )
		{
			if( material.shader.name == "RenderFX/Skybox Cubed" )
			{
				Shader rgbmShader = Shader.Find("RenderFX/Skybox Cubed RGBM");
				if( rgbmShader != null )
				{
					material.shader = rgbmShader;
				}
			}
			if( material.shader.name == "RenderFX/Skybox Cubed RGBM" )
			{
				material.SetFloat("SkyBrightness", CarColor.GlobalSkyReflectionMultiplier);
			}
		}

		SkyboxReflectionMaterial = material;
		
		// Without realtime rendering, the skybox's _Tex cubemap, if it has one, is used directly
		// as the reflection.
		if( !isRealTimeUpdate )
		{
			if( SkyboxReflectionMaterial.GetTexture("_Tex") != null )
			{
				Shader.SetGlobalTexture("_SpecCube", SkyboxReflectionMaterial.GetTexture("_Tex") );
			}
		}
	}
	
	void RenderCubemap(int faceMask)
	{
		if( !bIsBattle )
		{
			RenderCubemapShowroom(faceMask);
		}
		else 
		if( isNight == false)
		{
			RenderCubemapBattle(faceMask);
		}
		else
			RenderCubemapBattleNight(faceMask);
	}
		
	void RenderCubemapShowroom(int faceMask)
	{
		if (renderTexture == null)
		{
			int resolution = 128;
			renderTexture = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
			renderTexture.isCubemap = true;
			renderTexture.hideFlags = HideFlags.HideAndDontSave;
			renderTexture.antiAliasing = antialiasing;
			Shader.SetGlobalTexture("_SpecCube", renderTexture);
		}
		
		
		// Clears to transparent black, so the lobby cubemap has no sky.
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = new Color(0,0,0,0);
		camera.RenderToCubemap(renderTexture, faceMask);
	}
	
	
	void RenderCubemapBattleNight(int faceMask)
	{
		if (renderTexture == null)
		{
			int resolution = 128;
			renderTexture = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
			renderTexture.isCubemap = true;
			renderTexture.hideFlags = HideFlags.HideAndDontSave;
			renderTexture.antiAliasing = antialiasing;
			Shader.SetGlobalTexture("_SpecCube", renderTexture);
		}
		
		
		Material realSkybox = null;
		
		// Swaps in the reflection skybox for this render only; the matching condition below puts
		// the scene skybox back afterwards.
		if( hasSkyboxReflection && bIsBattle )
		{
			camera.clearFlags = CameraClearFlags.Skybox;
				
			realSkybox = RenderSettings.skybox;
			
			if( SkyboxReflectionMaterial != null )
			{
				RenderSettings.skybox = SkyboxReflectionMaterial;
			}
		}
		else
		{
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = SkyboxColor;
		}
		
		
		camera.RenderToCubemap(renderTexture, faceMask);
	
		
		if( hasSkyboxReflection && bIsBattle && SkyboxReflectionMaterial != null)
		{
			RenderSettings.skybox = realSkybox;
		}
		
			
	}
			
	void RenderCubemapBattle(int faceMask)
	{
		if (renderTexture == null)
		{
			int resolution = 128;
			renderTexture = new RenderTexture(resolution, resolution, 24, RenderTextureFormat.ARGB32);
			renderTexture.isCubemap = true;
			renderTexture.hideFlags = HideFlags.HideAndDontSave;
			renderTexture.antiAliasing = antialiasing;
			Shader.SetGlobalTexture("_SpecCube", renderTexture);
		}
		
			
		Material realSkybox = null;
		
		if( hasSkyboxReflection && bIsBattle )
		{
			camera.clearFlags = CameraClearFlags.Skybox;
				
			realSkybox = RenderSettings.skybox;
			
			if( SkyboxReflectionMaterial != null )
			{
				RenderSettings.skybox = SkyboxReflectionMaterial;
			}
		}
		else
		{
			camera.clearFlags = CameraClearFlags.SolidColor;
			camera.backgroundColor = SkyboxColor;
		}
		
		
		camera.RenderToCubemap(renderTexture, faceMask);
	
		
		if( hasSkyboxReflection && bIsBattle && SkyboxReflectionMaterial != null)
		{
			RenderSettings.skybox = realSkybox;
		}
		
			
	}
	
}
