/*
 * Keeps a UITexture drawing through a costume material whose _DFTex is an offset field built on
 * the CPU from maskTexture. Update repeats setup only until a mask is present and setup succeeds.
 * Setup discards the previous field texture, builds a new one, and then creates or reuses the
 * material and binds it. OnDestroy frees the field texture and the material.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(UITexture))]
public class UICostume : MonoBehaviour
{
	private static Material distortionMaterial = null;
	public Texture2D maskTexture;
	public Texture distortionTexture;
	public Material renderMaterial;
	
	private UITexture uiTexture;
	private bool bInitialized = false;

	void Start()
	{
		uiTexture = GetComponent<UITexture>();
	}

	void OnDestroy()
	{
		ClearDistortionField();

		if (renderMaterial != null)
		{
			// Destroys whatever material is referenced, whether InitializeMaterial created it or
			// it was assigned in the Inspector.
			DestroyImmediate(renderMaterial);
			renderMaterial = null;
		}
	}

	void Update()
	{
		// Passes the field itself, so after the first successful setup the early return in
		// SetMaskTexture skips all further work.
		SetMaskTexture(maskTexture);
	}

	void SetMaskTexture(Texture2D mask)
	{
		if (maskTexture == mask && bInitialized)
			return;

		if (mask == null)
			return;

		// The field is built before the material so that _DFTex receives the new texture.
		InitializeDistortionField();
		InitializeMaterial();

		maskTexture = mask;
		bInitialized = true;
	}

	void InitializeDistortionField_GPU()
	{
		ClearDistortionField();

		RenderTexture tex = new RenderTexture(maskTexture.width, maskTexture.height, 0, RenderTextureFormat.ARGB32);
		tex.hideFlags = HideFlags.DontSave;
		tex.antiAliasing = 4;

		if (distortionMaterial == null)
		{
			Shader shader = Shader.Find("Effect/DistortionFieldGen");

			distortionMaterial = new Material(shader);
			distortionMaterial.hideFlags = HideFlags.DontSave;
		}

		if (distortionMaterial != null)
		{
			RenderTexture.active = null;

			distortionMaterial.SetVector("CanvasSize", new Vector4(maskTexture.width, tex.height, 0f, 0f));
			distortionMaterial.SetFloat("UnitOffset", 1f);

			distortionMaterial.SetPass(0);
			distortionMaterial.SetTexture("_MainTex", maskTexture);
			Graphics.Blit(null, tex, distortionMaterial, 0);
		}

		distortionTexture = tex;
	}

	void InitializeDistortionField()
	{
		ClearDistortionField();

		Texture2D tex = new Texture2D(maskTexture.width, maskTexture.height, TextureFormat.ARGB32, false);
		tex.hideFlags = HideFlags.DontSave;

		// GetPixels32 requires the mask texture to be readable.
		Color32[] pixels = maskTexture.GetPixels32();
		DistortionFieldGenerator gen = new DistortionFieldGenerator(pixels, maskTexture.width, maskTexture.height, 1f);

		Color32[] target = gen.Generate();

		tex.SetPixels32(target);
		// Uploads without mipmaps and frees the CPU copy, so the field texture can't be read back
		// afterwards.
		tex.Apply(false, true);

		distortionTexture = tex;
	}

	void InitializeMaterial()
	{
		if (renderMaterial == null)
		{
			Shader shader = Shader.Find("Effect/DistortedCostume");

			renderMaterial = new Material(shader);
			renderMaterial.hideFlags = HideFlags.DontSave;
		}

		// uiTexture comes from Start, which Unity runs before the first Update.
		renderMaterial.SetTexture("_DFTex", distortionTexture);
		uiTexture.material = renderMaterial;
	}

	void ClearDistortionField()
	{
		// Destroys whatever texture is held here, including one assigned in the Inspector.
		if (distortionTexture != null)
		{
			DestroyImmediate(distortionTexture);
			distortionTexture = null;
		}
	}
}
