/*
 * Recolours and resizes a two-part particle effect; Start reassigns shaders via Utility, and both
 * setters need particleSystem to hold at least two entries.
 */
using UnityEngine;

public class BossEffect : MonoBehaviour {
	public ParticleSystem [] particleSystem;

	void Start() {
		Utility.ReassignShader(gameObject);
	}

	public void SetColor(Color color1, Color color2) {
		// Writes the shared material, so every renderer sharing it changes too.
		particleSystem[0].renderer.sharedMaterial.SetColor("_TintColor", color1);
		particleSystem[1].renderer.sharedMaterial.SetColor("_TintColor", color2);
	}

	public void SetSize(float size1, float size2) {
		particleSystem[0].startSize = size1;
		particleSystem[1].startSize = size2;
	}

}
