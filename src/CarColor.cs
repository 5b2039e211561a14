/*
 * Sets up and drives a car model's paint materials. Awake sorts the child mesh renderers by name
 * suffix and clones the body, second-body, part and wheel-cap materials into a plain and an HDR
 * copy each. Start then shows one copy of each pair, depending on whether the RGBM player
 * preference exists. SetColor writes colour-table values into the HDR copies and into the copies
 * on screen, then refreshes the reflection and specular keywords. GetMaterials gathers every owned
 * material plus per-renderer instances of the other meshes, and every keyword and lighting setter
 * works through it; the decal methods bake a texture and bind it as _DecalTex on the body
 * materials.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Google.ProtocolBuffers;
using System;

public class CarColor : MonoBehaviour {

/// <summary>
/// Modes for SetReflection; Cube and StaticCube take the same branch there, and UpdateReflection
/// picks only None or Cube.
/// </summary>
public enum Reflection
{
	None,
	Cube,
	StaticCube,
	Paraboloid,
}
	
	/// <summary>
	/// Filled in Awake by lower-cased name suffix and left null when no child matches;
	/// InitializeRGBM and the bodycap loop in ApplyRGBM read bodyGO without a check, so the model
	/// needs a child ending in body.
	/// </summary>
	GameObject bodyGO = null;
	GameObject secondGO = null;
	GameObject windowGO = null;
	GameObject interiorGO = null;
	GameObject partGO = null;
	GameObject tireFLGO = null;
	GameObject tireFRGO = null;
	GameObject tireRLGO = null;
	GameObject tireRRGO = null;
	GameObject tireWCapFLGO = null;
	GameObject tireWCapFRGO = null;
	GameObject tireWCapRLGO = null;
	GameObject tireWCapRRGO = null;
	GameObject numplateFGO = null;
	GameObject numplateRGO = null;
	/// <summary>
	/// Children whose name contains bodycap; ApplyRGBM gives them the body's current material and
	/// SetColor paints them with the body colour.
	/// </summary>
	List<GameObject> bodySharedGOs = new List<GameObject>();

	/// <summary>
	/// Every child renderer except those ending in body, second or part; GetMaterials takes
	/// per-renderer material instances from these.
	/// </summary>
	List<MeshRenderer> meshRenderers;

	/// <summary>
	/// Instances that GetMaterials obtained through renderer.material, kept so OnDestroy can
	/// destroy them.
	/// </summary>
	List<Material> rendererMaterials = new List<Material>();

	/// <summary>
	/// Set from the presence of the RGBM key in Start; it chooses the colour table in SetColor and
	/// the body copy that SetDirectionalLight writes to.
	/// </summary>
	bool bUseRGBM = false;

	//---------------------------------------------------------------
	public Material bodyMaterial;
	/// <summary>
	/// Together with bodyMaterial above, each plain/HDR pair is cloned from the model's shared
	/// material in InitializeRGBM, and a pair already assigned from outside is not cloned again.
	/// </summary>
	public Material secondBodyMaterial;
	public Material wcapMaterial;
	public Material bodyMaterialHDR;
	public Material secondBodyMaterialHDR;
	public Material wcapMaterialHDR;
	public Material partMaterial;
	public Material partMaterialHDR;
	//---------------------------------------------------------------


	int decalIndex = -1;
	/// <summary>
	/// The currently bound decal texture; it is owned here and destroyed when replaced or on
	/// teardown, while decalIndex above stays -1 until a decal is set.
	/// </summary>
	Texture decalTexture;



	/// <summary>
	/// Two passes over the same renderers: the first builds meshRenderers and the second fills the
	/// named slots, where a later child with the same suffix overwrites an earlier one.
	/// </summary>
	void Awake()
	{
		MeshRenderer[] renderers = this.gameObject.GetComponentsInChildren<MeshRenderer>();
		
		meshRenderers = new List<MeshRenderer>();
		foreach(MeshRenderer r in renderers)
		{
			GameObject go = r.gameObject;
			// Lower-casing makes the suffix match case-insensitive, so Car_BODY fills the body
			// slot.
			string name = go.name.ToLower();
			if(name.EndsWith("body") || name.EndsWith("second") || name.EndsWith("part"))
				continue;
			
			meshRenderers.Add(r);
		}

		foreach(MeshRenderer r in renderers)
		{
			GameObject go = r.gameObject;
			string name = go.name.ToLower();
			if(name.EndsWith("body")) bodyGO = go;
			else if(name.EndsWith("second")) secondGO = go;
			else if(name.EndsWith("window")) windowGO = go;
			else if(name.EndsWith("interior")) interiorGO = go;
			else if(name.EndsWith("part")) partGO = go;
			else if(name.EndsWith("tire_fl")) tireFLGO = go;
			else if(name.EndsWith("tire_fr")) tireFRGO = go;
			else if(name.EndsWith("tire_rl")) tireRLGO = go;
			else if(name.EndsWith("tire_rr")) tireRRGO = go;
			else if(name.EndsWith("_wcap01")) tireWCapFLGO = go;
			else if(name.EndsWith("_wcap02")) tireWCapFRGO = go;
			else if(name.EndsWith("_wcap03")) tireWCapRLGO = go;
			else if(name.EndsWith("_wcap04")) tireWCapRRGO = go;
			else if(name.EndsWith("_nplatef")) numplateFGO = go;
			else if(name.EndsWith("_nplater")) numplateRGO = go;

			// This check sits outside the else-if chain, so a bodycap child can also fill a named
			// slot.
			if(name.Contains("bodycap"))
			{
				bodySharedGOs.Add(go);
			}
		}
		// Must follow the slot pass because it reads both number-plate slots.
		SetNumPlateText("Drift Girls");

		// Cloning has to come before any keyword setter, since GetMaterials lists only materials
		// that already exist.
		InitializeRGBM();

		// Outside the scene named BeginScene, and unless GameData says to ignore it, the
		// custom-light keywords follow the static flag; otherwise the materials keep the keywords
		// they were cloned with.
		if (!Application.loadedLevelName.Equals("BeginScene"))
		{
			if(!GameData.Instance.ignoreCustomDirectionalLighting)
			{
				SetEnableCustomDirectionalLighting(GlobalUseCustomDirectionalLighting);
			}
		}
	}

	/// <summary>
	/// Destroys every material this component cloned or was given through its public fields, plus
	/// the current decal texture.
	/// </summary>
	void OnDestroy()
	{
		// 메모리 누수 때문에 제거
		if (decalTexture != null)
		{
			DestroyImmediate(decalTexture);
			decalTexture = null;
		}
		
		if( bodyMaterial != null )
		{
			DestroyImmediate(bodyMaterial);
			bodyMaterial = null;
		}
		
		if( bodyMaterialHDR != null )
		{
			DestroyImmediate(bodyMaterialHDR);
			bodyMaterialHDR = null;
		}
		
		if( secondBodyMaterial != null )
		{
			DestroyImmediate(secondBodyMaterial);
			secondBodyMaterial = null;
		}
		
		if( secondBodyMaterialHDR != null )
		{
			DestroyImmediate(secondBodyMaterialHDR);
			secondBodyMaterialHDR = null;
		}

		if (partMaterial != null)
		{
			DestroyImmediate(partMaterial);
			partMaterial = null;
		}

		if (partMaterialHDR != null)
		{
			DestroyImmediate(partMaterialHDR);
			partMaterialHDR = null;
		}
		
		if( wcapMaterial != null )
		{
			DestroyImmediate(wcapMaterial);
			wcapMaterial = null;
		}
		
		if( wcapMaterialHDR != null )
		{
			DestroyImmediate(wcapMaterialHDR);
			wcapMaterialHDR = null;
		}

		// These instances are still held by their renderers.
		foreach (Material material in rendererMaterials)
		{
			if (material != null)
				DestroyImmediate(material);
		}
		rendererMaterials.Clear();

	}

	/// <summary>
	/// Runs after Awake has cloned both copies, so ApplyRGBM can swap between them; only whether
	/// the key exists matters, not its stored value.
	/// </summary>
	void Start()
	{
		bUseRGBM = PlayerPrefs.HasKey("RGBM");
		ApplyRGBM(bUseRGBM);
	}

	
	/// <summary>
	/// Both copies of a pair start identical, and the plain clone replaces the renderer's shared
	/// material so that later edits go to the clones rather than the source material.
	/// </summary>
	void InitializeRGBM()
	{
		// HDR 전용 머터리얼 생성
		if( bodyMaterial == null && bodyMaterialHDR == null )
		{
			Material material = bodyGO.renderer.sharedMaterial;
			bodyMaterial = new Material(material);
			bodyMaterialHDR = new Material(material);
			
			bodyGO.renderer.sharedMaterial = bodyMaterial;
		}
		
		if( secondGO != null && secondBodyMaterial == null && secondBodyMaterialHDR == null )
		{
			Material material = secondGO.renderer.sharedMaterial;
			secondBodyMaterial = new Material(material);
			secondBodyMaterialHDR = new Material(material);
			
			secondGO.renderer.sharedMaterial = secondBodyMaterial;
		}
		
		// The front-left cap's material is the source for all four caps, which then share one
		// pair.
		if( tireWCapFLGO != null && wcapMaterial == null && wcapMaterialHDR == null )
		{
			Material material = tireWCapFLGO.renderer.sharedMaterial;
			wcapMaterial = new Material(material);
			wcapMaterialHDR = new Material(material);
			
			if (tireWCapFLGO != null)
				tireWCapFLGO.renderer.sharedMaterial = wcapMaterial;
			
			if (tireWCapFRGO != null)
				tireWCapFRGO.renderer.sharedMaterial = wcapMaterial;
			
			if (tireWCapRLGO != null)
				tireWCapRLGO.renderer.sharedMaterial = wcapMaterial;
			
			
			if (tireWCapRRGO != null)
				tireWCapRRGO.renderer.sharedMaterial = wcapMaterial;
		}

		if (partGO != null && partMaterial == null && partMaterialHDR == null)
		{
			Material material = partGO.renderer.sharedMaterial;
			partMaterial = new Material(material);
			partMaterialHDR = new Material(material);
			partGO.renderer.sharedMaterial = partMaterial;

			// gamma space에서 너무 튀는 경향이 있어 값 수정
			if (partMaterialHDR.HasProperty("_ReflectionIntensity"))
			{
				// Example: an intensity of 0.9 becomes about 0.3, while 0.1 or less is left
				// unchanged; only the HDR copy is scaled.
				float v = partMaterialHDR.GetFloat("_ReflectionIntensity");

				if (v > 0.1f)
				{
					partMaterialHDR.SetFloat("_ReflectionIntensity", v * 0.3333f);
				}
			}
		}
	}

	/// <summary>
	/// Puts the HDR or plain copy on each slot, then sets the same keyword pair on every material
	/// from GetMaterials, whether it is shown or not.
	/// </summary>
	void ApplyRGBM(bool enable)
	{
		// RGBM 제거 가능하도록 처리
		if( bodyGO != null )
		{
			bodyGO.renderer.sharedMaterial = enable ? bodyMaterialHDR : bodyMaterial;
		}
		
		if( secondGO != null )
		{
			secondGO.renderer.sharedMaterial = enable ? secondBodyMaterialHDR : secondBodyMaterial;
		}

		if (partGO != null)
		{
			partGO.renderer.sharedMaterial = enable ? partMaterialHDR : partMaterial;
		}
		
		if( tireWCapFLGO != null )
		{
			tireWCapFLGO.renderer.sharedMaterial = enable ? wcapMaterialHDR : wcapMaterial;
		}
		
		if( tireWCapFRGO != null )
		{
			tireWCapFRGO.renderer.sharedMaterial = enable ? wcapMaterialHDR : wcapMaterial;
		}
		
		if( tireWCapRLGO != null )
		{
			tireWCapRLGO.renderer.sharedMaterial = enable ? wcapMaterialHDR : wcapMaterial;
		}
		
		if( tireWCapRRGO != null )
		{
			tireWCapRRGO.renderer.sharedMaterial = enable ? wcapMaterialHDR : wcapMaterial;
		}
		
		foreach(Material material in GetMaterials())
		{
			if( enable )
			{
				material.EnableKeyword("USE_RGBM");
				material.DisableKeyword("DONT_USE_RGBM");
			}
			else
			{
				material.EnableKeyword("DONT_USE_RGBM");
				material.DisableKeyword("USE_RGBM");
			}
		}
		
		// A separate pass that runs once all keywords have been set.
		foreach(Material material in GetMaterials())
		{
			Utility.ReassignShader(material);
		}
		
		// Bodycap children follow whichever body copy was just put on screen.
		for(int i=0; i<bodySharedGOs.Count; i++)
		{
			GameObject go = bodySharedGOs[i];
			go.renderer.sharedMaterial = bodyGO.renderer.sharedMaterial;
		}
	}

	bool bEnableCustomDirectionalLighting = false;
	/// <summary>
	/// The stored flag gates SetDirectionalLight, which returns early while it is false.
	/// </summary>
	void SetEnableCustomDirectionalLighting(bool bEnable)
	{
		bEnableCustomDirectionalLighting = bEnable;
		foreach(Material material in GetMaterials())
		{
			if(bEnable)		
			{
				material.EnableKeyword("USE_CUSTOM_DIR_LIGHT");
				material.DisableKeyword("DONT_USE_CUSTOM_DIR_LIGHT");
			}
			else
			{
				material.EnableKeyword("DONT_USE_CUSTOM_DIR_LIGHT");
				material.DisableKeyword("USE_CUSTOM_DIR_LIGHT");
			}
		}
	}

	/// <summary>
	/// Shared by every CarColor; SetEnableSpecular copies this colour into each material.
	/// </summary>
	static public Color GlobalSpecularColor = Color.white;
	/// <summary>
	/// Write-only: the value goes straight to a global shader float and is not kept here.
	/// </summary>
	static public float GlobalReflectionMultiplier
	{
		set
		{
			Shader.SetGlobalFloat("_GlobalReflectionMultiplier", value);
		}
	}
	static public float GlobalSkyReflectionMultiplier = 1f;
	static public bool GlobalUseCustomDirectionalLighting = false;
	static public bool GlobalEnableSpecularLighting = true;
		
	/// <summary>
	/// Both branches write the same specular colour; only the keyword pair differs.
	/// </summary>
	void SetEnableSpecular(bool bEnable = true)
	{
		if (bEnable)
		{
			foreach(Material material in GetMaterials())
			{
				material.EnableKeyword("ENABLE_SPECULAR");
				material.DisableKeyword("DISABLE_SPECULAR");
				material.SetVector("_SpecularColor", GlobalSpecularColor);
			}
		}
		else
		{
			foreach(Material material in GetMaterials())
			{
				material.EnableKeyword("DISABLE_SPECULAR");
				material.DisableKeyword("ENABLE_SPECULAR");
				material.SetVector("_SpecularColor", GlobalSpecularColor);
			}
		}
	}

	/// <summary>
	/// Adds a CarShadow only when none exists, so repeated calls leave exactly one.
	/// </summary>
	public void EnableCarShadow()
	{
		CarShadow old = gameObject.GetComponent<CarShadow>();
		if (old == null)
		{
			gameObject.AddComponent<CarShadow>();
		}
	}

	public void SetDirectLightingIntensity(float intensity)
	{
		foreach(Material material in GetMaterials())
		{
			if (material.HasProperty("_DirectionalLightIntensity"))
				material.SetFloat("_DirectionalLightIntensity", intensity);
		}
	}

	/// <summary>
	/// Builds a fresh list on each call: first the non-null owned materials without duplicates,
	/// then one instance for each other renderer.
	/// </summary>
	IList<Material> GetMaterials()
	{
		List<Material> materials = new List<Material>();

		if (bodyMaterial != null && !materials.Contains(bodyMaterial))
		{
			materials.Add(bodyMaterial);
		}

		if (bodyMaterialHDR != null && !materials.Contains(bodyMaterialHDR))
		{
			materials.Add(bodyMaterialHDR);
		}

		if (secondBodyMaterial != null && !materials.Contains(secondBodyMaterial))
		{
			materials.Add(secondBodyMaterial);
		}

		if (secondBodyMaterialHDR != null && !materials.Contains(secondBodyMaterialHDR))
		{
			materials.Add(secondBodyMaterialHDR);
		}

		if (partMaterial != null && !materials.Contains(partMaterial))
		{
			materials.Add(partMaterial);
		}

		if (partMaterialHDR != null && !materials.Contains(partMaterialHDR))
		{
			materials.Add(partMaterialHDR);
		}

		if (wcapMaterial != null && !materials.Contains(wcapMaterial))
		{
			materials.Add(wcapMaterial);
		}

		if (wcapMaterialHDR != null && !materials.Contains(wcapMaterialHDR))
		{
			materials.Add(wcapMaterialHDR);
		}

		

		// A renderer whose shared material is already listed, such as a wheel cap, is skipped; for
		// the rest, renderer.material returns the renderer's own instance, which Unity hands back
		// again on later calls, so the Contains check records it only once.
		for (int i = 0; i < meshRenderers.Count; ++i)
		{
			MeshRenderer renderer = meshRenderers[i];
			if (materials.Contains(renderer.sharedMaterial))
				continue;
			Material instance = renderer.material;
			if (!materials.Contains(instance))
			{
				materials.Add(instance);
				if (!rendererMaterials.Contains(instance))
					rendererMaterials.Add(instance);
			}
		}

		return materials;
	}

	void UpdateSpecular()
	{
		SetEnableSpecular(GlobalEnableSpecularLighting);
	}	

	/// <summary>
	/// Falls back to Cube when GameData or its device setting is missing.
	/// </summary>
	void UpdateReflection()
	{
		bool useRealtimeReflection = true;
		if (GameData.Instance != null && GameData.Instance.deviceSetting != null)
			useRealtimeReflection = GameData.Instance.deviceSetting.RealtimeReflection;

		if (useRealtimeReflection)
			SetReflection(Reflection.Cube);
		else
			SetReflection(Reflection.None);
	}

	/// <summary>
	/// Only materials with a _SpecCube property are touched, and this method enables keywords
	/// without disabling any.
	/// </summary>
	void SetReflection(Reflection r)
	{
		foreach(Material material in GetMaterials())
		{
			if (material.HasProperty("_SpecCube"))
			{
				switch(r)
				{
					case Reflection.None:
						material.EnableKeyword("DONTUSE_REFLECTION");
						break;
					case Reflection.Cube:
					case Reflection.StaticCube:
						material.EnableKeyword("USE_REFLECTION_CUBE");
						if (material.HasProperty("_SpecCube"))
						{
							material.SetTexture("_SpecCube", null);
						}
						break;
					case Reflection.Paraboloid:
						material.EnableKeyword("USE_REFLECTION_PARABOLOID");
						break;
				}
			}
		}
	}

	/// <summary>
	/// Unpacks colours stored as 0xRRGGBB ints: 0x3366CC gives 0x33/255 = 0.2, 0x66/255 = 0.4 and
	/// 0xCC/255 = 0.8; bits above the low 24 are masked off and alpha is 1.
	/// </summary>
	void ApplyProperty(Material material, S_Color sColor)
	{
		int color = sColor.Diffuse;
		Color diffuse = new Color((color >> 16 & 0xff) / 255.0f, (color >> 8 & 0xff) / 255.0f, (color >> 0 & 0xff) / 255.0f);
		material.SetColor("_Color", diffuse);

		int light = sColor.Minor;
		Color activatedColor = new Color((light >> 16 & 0xff) / 255.0f, (light >> 8 & 0xff) / 255.0f, (light >> 0 & 0xff) / 255.0f);
		material.SetColor("_MinorColor", activatedColor);

		// Each float is written only when the shader has that property, so this one method serves
		// body, cap and bodycap materials.
		if (material.HasProperty("_SpecularColor"))
		{
			material.SetColor("_SpecularColor", new Color(1f, 1f, 1f, 1f));
		}

		if (material.HasProperty("_ReflectionIntensity"))
		{
			material.SetFloat("_ReflectionIntensity", sColor.ReflectionIntensity);
		}

		if (material.HasProperty("_ReflectionFresnelPower"))
		{
			material.SetFloat("_ReflectionFresnelPower", sColor.ReflectionFresnelPower);
		}

		if (material.HasProperty("_ReflectionFresnelMin"))
		{
			material.SetFloat("_ReflectionFresnelMin", sColor.ReflectionFresnelMin);
		}	

		if (material.HasProperty("_RimLightIntensity"))
		{
			material.SetFloat("_RimLightIntensity", sColor.RimLightIntensity);
		}

		if (material.HasProperty("_RimLightPower"))
		{
			material.SetFloat("_RimLightPower", sColor.RimLightPower);
		}

		if (material.HasProperty("_SpecIntensity"))
		{
			material.SetFloat("_SpecIntensity", sColor.SpecIntensity);
		}

		if (material.HasProperty("_SpecPower"))
		{
			material.SetFloat("_SpecPower", sColor.SpecPower);
		}

		if (material.HasProperty("_ToneExponent"))
		{
			material.SetFloat("_ToneExponent", sColor.ToneExponent);
		}

		if (material.HasProperty("_ToneBrightness"))
		{
			material.SetFloat("_ToneBrightness", sColor.ToneBrightness);
		}

		if (material.HasProperty("_MidLightColor"))
		{
			// Color times float scales alpha as well, so diffuse (1, 0.5, 0, 1) gives (0.7, 0.35,
			// 0, 0.7).
			Color mcolor = diffuse * 0.7f;
			material.SetColor("_MidLightColor", mcolor);
		}
	}

	/// <summary>
	/// Same steps as ApplyProperty but reads the Second-prefixed fields, for the second body
	/// material.
	/// </summary>
	void ApplySecondProperty(Material material, S_Color sColor)
	{
		int color = sColor.SecondDiffuse;
		Color diffuse = new Color((color >> 16 & 0xff) / 255.0f, (color >> 8 & 0xff) / 255.0f, (color >> 0 & 0xff) / 255.0f);
		material.SetColor("_Color", diffuse);

		int light = sColor.SecondMinor;
		Color activatedColor = new Color((light >> 16 & 0xff) / 255.0f, (light >> 8 & 0xff) / 255.0f, (light >> 0 & 0xff) / 255.0f);
		material.SetColor("_MinorColor", activatedColor);

		if (material.HasProperty("_SpecularColor"))
		{
			material.SetColor("_SpecularColor", new Color(1f, 1f, 1f, 1f));
		}

		if (material.HasProperty("_ReflectionIntensity"))
		{
			material.SetFloat("_ReflectionIntensity", sColor.SecondReflectionIntensity);
		}

		if (material.HasProperty("_ReflectionFresnelPower"))
		{
			material.SetFloat("_ReflectionFresnelPower", sColor.SecondReflectionFresnelPower);
		}

		if (material.HasProperty("_ReflectionFresnelMin"))
		{
			material.SetFloat("_ReflectionFresnelMin", sColor.SecondReflectionFresnelMin);
		}	

		if (material.HasProperty("_RimLightIntensity"))
		{
			material.SetFloat("_RimLightIntensity", sColor.SecondRimLightIntensity);
		}

		if (material.HasProperty("_RimLightPower"))
		{
			material.SetFloat("_RimLightPower", sColor.SecondRimLightPower);
		}

		if (material.HasProperty("_SpecIntensity"))
		{
			material.SetFloat("_SpecIntensity", sColor.SecondSpecIntensity);
		}

		if (material.HasProperty("_SpecPower"))
		{
			material.SetFloat("_SpecPower", sColor.SecondSpecPower);
		}

		if (material.HasProperty("_ToneExponent"))
		{
			material.SetFloat("_ToneExponent", sColor.SecondToneExponent);
		}

		if (material.HasProperty("_ToneBrightness"))
		{
			material.SetFloat("_ToneBrightness", sColor.SecondToneBrightness);
		}

		if (material.HasProperty("_MidLightColor"))
		{
			Color mcolor = diffuse * 0.7f;
			material.SetColor("_MidLightColor", mcolor);
		}
	}

	/// <summary>
	/// The car's own colour table and index override the car type's defaults when present.
	/// </summary>
	public void SetColor(CarInfo carInfo)
	{
		S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);

		if (carType != null)
		{
			string colorTableName = carInfo.HasColorTable ? carInfo.ColorTable : carType.ColorTable;
			int colorIndex = carInfo.HasColorIndex ? carInfo.ColorIndex : carType.ColorIndex;

			// This first pass paints only the HDR copies, always from GetColorTable2; with RGBM
			// off, the plain copies on screen are painted by the pass below.
			S_Color sColor = GameData.Instance.GetColorTable2(colorTableName, colorIndex);
			if (sColor != null)
			{
				if (bodyMaterialHDR != null)
				{
					ApplyProperty(bodyMaterialHDR, sColor);
				}
				if (secondBodyMaterialHDR != null)
				{
					ApplySecondProperty(secondBodyMaterialHDR, sColor);
				}
				if (wcapMaterialHDR != null)
				{
					ApplyProperty(wcapMaterialHDR, sColor);
				}
			}


			// If this lookup returns null, the materials on screen are left as they are.
			S_Color sColor_ = bUseRGBM == false ? GameData.Instance.GetColorTable(colorTableName, colorIndex) : GameData.Instance.GetColorTable2(colorTableName, colorIndex);
			if (sColor_ != null)
			{
			if( bodyGO != null )
			{
				ApplyProperty(bodyGO.renderer.sharedMaterial, sColor_);
			}
			if( secondGO != null )
			{
				ApplySecondProperty(secondGO.renderer.sharedMaterial, sColor_);
			}

			if( tireWCapFLGO != null )
			{
				ApplyProperty(tireWCapFLGO.renderer.sharedMaterial, sColor_);
			}
			
			if( tireWCapFRGO != null )
			{
				ApplyProperty(tireWCapFRGO.renderer.sharedMaterial, sColor_);
			}
			
			if( tireWCapRLGO != null )
			{
				ApplyProperty(tireWCapRLGO.renderer.sharedMaterial, sColor_);
			}
			
			if( tireWCapRRGO != null )
			{
				ApplyProperty(tireWCapRRGO.renderer.sharedMaterial, sColor_);
			}
			
			for(int i=0; i<bodySharedGOs.Count; i++)
			{
				GameObject go = bodySharedGOs[i];
				ApplyProperty(go.renderer.sharedMaterial, sColor_);
			}
			}
		}


		// Reflection and specular keywords are refreshed even when the car type or colour lookup
		// yields null.
		UpdateReflection();
		UpdateSpecular();
	}

	/// <summary>
	/// Resets the character size to 0.01 before measuring, then shrinks it so the rendered width is
	/// at most 0.38: a width of 0.76 gives 0.01 × 0.38 / 0.76 = 0.005.
	/// </summary>
	public void SetNumPlateText(string text)
	{
		if( null != numplateFGO )
		{
			TextMesh tm = numplateFGO.GetComponent<TextMesh>();
			tm.characterSize = 0.01f;
			tm.text = text;
			if( 0.38f < tm.renderer.bounds.size.x )
				tm.characterSize = 0.01f * ( 0.38f/tm.renderer.bounds.size.x );
		}
		if( null != numplateRGO )
		{
			TextMesh tm = numplateRGO.GetComponent<TextMesh>();
			tm.characterSize = 0.01f;
			tm.text = text;
			if( 0.38f < tm.renderer.bounds.size.x )
				tm.characterSize = 0.01f * ( 0.38f/tm.renderer.bounds.size.x );

		}
	}

	public int GetDecalIndex()
	{
		return decalIndex;
	}

	/// <summary>
	/// Without a decal index nothing changes; otherwise decal and mask layers are built from the
	/// bind info, composited over a null body texture with white, and handed to ApplyDecalTexture,
	/// which takes ownership of the result.
	/// </summary>
	public void SetDecal(CarInfo carInfo)
	{
		if (carInfo.HasDecalIndex)
		{
			S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);

			Brivavel.CarDecalBuilder builder = new Brivavel.CarDecalBuilder();

			S_DecalBindInfo sDecalBindInfo = GameData.Instance.GetDecalBindInfo(carInfo.DecalIndex, carType.ModelHigh);
			if( sDecalBindInfo != null )
			{
				var decalList = builder.GetDecalList(sDecalBindInfo);
				var maskList = builder.GetMaskList(sDecalBindInfo);
				
				GameObject bodyGO = Utility.FindChildObjectByName(this.gameObject, "_body", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
				Texture2D body = null;
				Color bodyColor = Color.white;
				
				Texture decal = builder.BuildDecal(decalList, false, false);
				Texture mask = builder.BuildMask(maskList, false, false);
				Texture texture = builder.Build(body, bodyColor, decal, mask, false, false); // 마스크 uv 바뀐걸로 수정으로 인해 true -> false
				ApplyDecalTexture(texture);
				
				// Only the intermediate layers are destroyed here; the composite now belongs to
				// decalTexture.
				DestroyImmediate(decal);
				DestroyImmediate(mask);
			}

			// Updated even when no bind info is found for the index.
			decalIndex = carInfo.DecalIndex;
		}
	}

	/// <summary>
	/// Same build as above, with an explicit index; zero or less returns at once, and decalIndex
	/// changes only when bind info is found.
	/// </summary>
	public void SetDecal(CarInfo carInfo, int index)
	{
		if (index <= 0)
			return;

		S_Car carType = GameData.Instance.GetCarType(carInfo.Cartype);

		Brivavel.CarDecalBuilder builder = new Brivavel.CarDecalBuilder();

		S_DecalBindInfo sDecalBindInfo = GameData.Instance.GetDecalBindInfo(index, carType.ModelHigh);
		if( sDecalBindInfo != null )
		{
			var decalList = builder.GetDecalList(sDecalBindInfo);
			var maskList = builder.GetMaskList(sDecalBindInfo);
			
			GameObject bodyGO = Utility.FindChildObjectByName(this.gameObject, "_body", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
			Texture2D body = null;
			Color bodyColor = Color.white;
			
			Texture decal = builder.BuildDecal(decalList, false, false);
			Texture mask = builder.BuildMask(maskList, false, false);
			Texture texture = builder.Build(body, bodyColor, decal, mask, false, false); // 마스크 uv 바뀐걸로 수정으로 인해 true -> false
			ApplyDecalTexture(texture);
			
			DestroyImmediate(decal);
			DestroyImmediate(mask);
			
			decalIndex = carInfo.DecalIndex;
		}
	}

	/// <summary>
	/// Destroys the previous decal before adopting the new one, so a texture passed earlier must
	/// not be used afterwards; passing null only drops ownership and leaves existing _DecalTex
	/// bindings in place.
	/// </summary>
	public void ApplyDecalTexture(Texture mainTex)
	{
		if (decalTexture != null)
		{
			DestroyImmediate(decalTexture);
			decalTexture = null;
		}

		decalTexture = mainTex;

		if (mainTex != null)
		{
			if (bodyMaterial != null)
			{
				bodyMaterial.SetTexture("_DecalTex", decalTexture);
			}
			
			if (bodyMaterialHDR != null)
			{
				bodyMaterialHDR.SetTexture("_DecalTex", decalTexture);
			}
			
			
			// Also binds the texture on the shared material of the child found by a name search
			// for _body; a model with no such child makes the renderer access fail.
			GameObject bodyGO = Utility.FindChildObjectByName(this.gameObject, "_body", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
			bodyGO.renderer.sharedMaterial.SetTexture("_DecalTex", mainTex);
		}
	}

	/// <summary>
	/// Writes only the body copy matching bUseRGBM; the second body, part and caps keep their
	/// values, and the light colour and intensity share one vector.
	/// </summary>
	public void SetDirectionalLight(Vector3 direction, Color color, float intensity)
	{
		if (!bEnableCustomDirectionalLighting)
			return;
			
		if (!bUseRGBM)
		{
			if (bodyMaterial != null)
			{
				bodyMaterial.SetVector("_CustomDirectionalLightDir", direction);
				// The colour vector holds r, g, b and then intensity.
				bodyMaterial.SetVector("_CustomDirectionalLightColor", new Vector4(color.r, color.g, color.b, intensity));
			}
		}
		else
		{
			if (bodyMaterialHDR != null)
			{
				bodyMaterialHDR.SetVector("_CustomDirectionalLightDir", direction);
				bodyMaterialHDR.SetVector("_CustomDirectionalLightColor", new Vector4(color.r, color.g, color.b, intensity));
			}
		}
	}

}
