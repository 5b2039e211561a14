/*
 * Renders the camera into this texture, with shadows turned off unless CaptureShadows is set.
 */
using UnityEngine;

public class FXScreenBufferTexture : FXTexture
{
	public override string DefaultMaterialSlot { get { return "_FXScreenTexture"; } }

	public bool CaptureShadows = false;

	public override void Render(Camera renderCamera)
	{
		float oldShadowDistance = QualitySettings.shadowDistance;
		if (!CaptureShadows)
			QualitySettings.shadowDistance = 0.0f;

		RenderTexture.DiscardContents();
		
		base.Render(renderCamera);

		// The saved shadow distance is restored, so the change lasts only for this render.
		QualitySettings.shadowDistance = oldShadowDistance;
	}
}
