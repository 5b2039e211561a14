/*
 * Editor-time tool that writes the six faces of the assigned cubemap as PNG files into the
 * project's Assets folder when the save flag is ticked in the inspector. It reuses one Texture2D
 * sized to a cubemap face for all six encodes and destroys it afterwards; the flag is cleared
 * first, so each tick saves once.
 */
using UnityEngine;
using System.IO;

/// <summary>
/// Makes Update run in the editor, so toggling the flags works without entering play mode.
/// </summary>
[ExecuteInEditMode]
public class CubemapGenerator : MonoBehaviour {
	
	
	public bool bake;
	public bool save;
	
	public Camera cam;
	public Cubemap cubemap;
	
	void Start () {
		
	}
	
	void Update () {
		if(bake)
		{
			bake = false;
		}
		
		if(save)
		{
			save = false;
			// name is the GameObject's name; it ends up as "CUBEMAP", which prefixes every file,
			// for example CUBEMAP_PositiveX.png.
			name = cubemap.name;
			name = "CUBEMAP";
			
			int w = cubemap.width;
			int h = cubemap.height;
			
			Texture2D tex = new Texture2D(w, h, TextureFormat.ARGB32, false);
			tex.SetPixels(cubemap.GetPixels(CubemapFace.PositiveX));
			byte[] png = tex.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + name + "_PositiveX.png", png);
			
			
			tex.SetPixels(cubemap.GetPixels(CubemapFace.NegativeX));
			png = tex.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + name + "_NegativeX.png", png);
			
			
			
			tex.SetPixels(cubemap.GetPixels(CubemapFace.PositiveY));
			png = tex.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + name + "_PositiveY.png", png);
			
			
			tex.SetPixels(cubemap.GetPixels(CubemapFace.NegativeY));
			png = tex.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + name + "_NegativeY.png", png);
			
			
			
			tex.SetPixels(cubemap.GetPixels(CubemapFace.PositiveZ));
			png = tex.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + name + "_PositiveZ.png", png);
			
			
			tex.SetPixels(cubemap.GetPixels(CubemapFace.NegativeZ));
			png = tex.EncodeToPNG();
			File.WriteAllBytes(Application.dataPath + "/" + name + "_NegativeZ.png", png);
			
			
			DestroyImmediate(tex);
		}
	}
	
	
}
