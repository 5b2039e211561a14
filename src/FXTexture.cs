using UnityEngine;

/// <summary>
/// A texture an effect camera draws into, bound to a material slot of the effect shaders.
/// </summary>
public abstract class FXTexture : MonoBehaviour
{
	public abstract string DefaultMaterialSlot { get; }

	public int Width = 512;
	public int Height = 512;

	private RenderTexture renderTexture;

	/// <summary>
	/// Made on first use at Width by Height with a depth buffer.
	/// </summary>
	public RenderTexture RenderTexture
	{
		get
		{
			if (renderTexture == null)
			{
				renderTexture = new RenderTexture(Width, Height, 16);
				renderTexture.Create();
			}
			return renderTexture;
		}
	}

	/// <summary>
	/// Draws the camera's view into RenderTexture, leaving the camera's own target as it was.
	/// </summary>
	public virtual void Render(Camera renderCamera)
	{
		RenderTexture oldTarget = renderCamera.targetTexture;
		renderCamera.targetTexture = RenderTexture;
		renderCamera.Render();
		renderCamera.targetTexture = oldTarget;
	}

	void OnDestroy()
	{
		if (renderTexture != null)
		{
			renderTexture.Release();
			renderTexture = null;
		}
	}
}
