using UnityEngine;

/// <summary>
/// Binds effect textures to the shader slots that post processes read.
/// </summary>
public class FXTextureAssigner
{
	/// <summary>
	/// One effect texture and the slot it goes to; an empty slot means the texture's default.
	/// </summary>
	[System.Serializable]
	public class RenderTextureAssignment
	{
		public FXTexture Texture;
		public string MaterialSlot;

		/// <summary>
		/// Binds the texture globally, and on the target's renderer material where it has one.
		/// </summary>
		public void Apply(GameObject target)
		{
			if (Texture == null)
				return;

			string slot = string.IsNullOrEmpty(MaterialSlot) ? Texture.DefaultMaterialSlot : MaterialSlot;
			Shader.SetGlobalTexture(slot, Texture.RenderTexture);

			Renderer r = (target != null) ? target.GetComponent<Renderer>() : null;
			if (r != null && r.sharedMaterial != null)
				r.sharedMaterial.SetTexture(slot, Texture.RenderTexture);
		}
	}
}
