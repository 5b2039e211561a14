/*
 * Test harness that, on Start, spawns the girl prefab, builds a composite of it with
 * GirlImageBuilder and shows the result on the child UITexture at imgWidth by imgHeight. The
 * builder is created once and reused, so a background set by an earlier Build stays when
 * background is later null.
 */
using UnityEngine;


public class GirlImageBuilderTEST : MonoBehaviour
{
	Brivavel.GirlImageBuilder builder;
	public UnityEngine.Object GirlPrefab;
	public Texture background;
	public Texture mask;
	
	public int imgWidth = 256;
	public int imgHeight = 256;
	
	public int offsetX = 50;
	public int offsetY = -200;
	
	public Color ClearColor = new Color(1, 1, 1, 0);
	
	void Start()
	{
		Build();
	}
	
	void Update()
	{
		
	}
	
	void Build()
	{
		if(builder == null)
		{
			builder = new Brivavel.GirlImageBuilder();
		}
		
		if(background != null)
		{
			builder.SetBackground(background, new Vector2(0, 200), new Vector2(1, 1));
		}
		
		// A null mask clears any mask set by earlier calls.
		builder.SetMask(mask);
			
				
		GameObject go = GameObject.Instantiate(GirlPrefab) as GameObject;
		
		UIGirl newGirl = go.GetComponent<UIGirl>();
		
		Texture tex = builder.Build(newGirl, imgWidth, imgHeight, new Vector2(offsetX, offsetY), ClearColor);
			
		UITexture uiTex = GetComponentInChildren<UITexture>();
		
		// Any texture already on the UITexture is discarded and destroyed before the new composite
		// replaces it.
		if(uiTex.mainTexture != null)
		{
			Texture texture = uiTex.mainTexture;
            RenderTexture texture2 = texture as RenderTexture;

            if (texture2 != null)
            {
                texture2.DiscardContents();
            }
			
			GameObject.Destroy(texture);
			uiTex.mainTexture = null;
		}
		
			
		uiTex.mainTexture = tex;
			
		uiTex.width = imgWidth;
		uiTex.height = imgHeight;
	}
}
