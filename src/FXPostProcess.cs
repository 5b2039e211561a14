using UnityEngine;

/// <summary>
/// Full-screen post process of a camera: the frame is drawn through Material.
/// </summary>
public class FXPostProcess : MonoBehaviour
{
	public Material Material;

	void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		if (Material == null)
			Graphics.Blit(source, destination);
		else
			Graphics.Blit(source, destination, Material);
	}
}
