/*
 * Lays a pattern texture over a UITexture through a material using the Transparent Colored Pattern
 * shader. The pattern is masked by maskTexture, tinted by baseColor, and blended by multiply or
 * add. Each SetData stores its inputs and calls Refresh, which pushes them into the material and
 * makes the widget redraw. It also runs in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PatternTexture : MonoBehaviour 
{
	public UITexture baseTexture;
	public Texture maskTexture;
	public Texture patternTexture;
	public Material material;
	public bool	useAdditive = false;

	[SerializeField] private string testPatternName;
	[SerializeField] private int testPatternColor;

	public Color baseColor = Color.white;
	
	public void SetData(GirlItemInfo girlItemInfo)
	{
		
		if (girlItemInfo == null || girlItemInfo.HasPatternName == false)
		{
			Refresh();
			return;
		}

		var girlPatternTexture = ResourceManager.Instance.Load("Image/PatternTex/" + girlItemInfo.PatternName, typeof(Texture)) as Texture;
		// A pattern name containing _add in any case, such as Stripe_ADD, selects additive
		// blending. Without a pattern color the tint is white.
		var girlUseAdditive = girlItemInfo.PatternName.ToLower().Contains("_add");
		var girlBaseColor = (girlItemInfo.HasPatternColor) ? CommonFunction.Int32RGBToColor(girlItemInfo.PatternColor) : Color.white;
		SetData(girlPatternTexture, girlBaseColor, girlUseAdditive);
	}

	public void SetData(Texture _patternTexture, Color _baseColor, bool _useAdditive)
	{
		patternTexture = _patternTexture;
		baseColor = _baseColor;
		useAdditive = _useAdditive;
		
		Refresh();
	}

	void Awake()
	{
		Refresh();
	}

	void OnDestroy()
	{
        if (material != null)
        {
            DestroyImmediate(material);
            material = null;
        }
	}

	void InitMaterial()
	{
		Shader shader = Shader.Find("Unlit/Transparent Colored Pattern");
		material = new Material(shader);
		baseTexture.material = material;
	}

	void UpdateTexture()
	{
		if (baseTexture.panel != null)
		{
			// Removing the widget from its panel and marking it changed makes NGUI rebuild its
			// drawing with the updated material.
			baseTexture.panel.RemoveWidget(baseTexture);
			baseTexture.panel = null;
		}
		baseTexture.MarkAsChanged();
	}

	[ContextMenu("Refresh")]
	void Refresh()
	{
		if (baseTexture == null || maskTexture == null)
			return;

		if (material == null)
			InitMaterial();

        material.SetTexture("_MainTex", baseTexture.mainTexture);
		material.SetTexture("_MaskTex", maskTexture);
		material.SetVector("_MultiplyColor", baseColor);
		
		// Exactly one of the two blend factors is 1 at any time.
		material.SetFloat("_BlendingMultiply", (useAdditive) ? 0 : 1);
		material.SetFloat("_BlendingAdd", (useAdditive) ? 1 : 0);

		if (patternTexture != null)
		{
			material.SetTexture("_PatternTex", patternTexture);
			// The scale is base size over pattern size, so a 256x128 base with a 64x64 pattern
			// repeats it 4 times across and 2 times down. A null pattern leaves the material's
			// previous one in place.
			material.SetTextureScale("_PatternTex", new Vector2((float)baseTexture.mainTexture.width / (float)patternTexture.width, (float)baseTexture.mainTexture.height / (float)patternTexture.height));
		}
		
		UpdateTexture();
	}

	[ContextMenu("test")]
	public void Test()
	{
		SetData(GirlItemInfo.CreateBuilder().SetPatternName(testPatternName).SetPatternColor(testPatternColor).Build());
	}
}
