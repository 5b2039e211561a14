/*
 * Plain data holder for a track's lighting, fog and skybox settings; only the car specular colour,
 * the two reflection multipliers, CarSpecular and FogMode have non-default initial values.
 */
using UnityEngine;

namespace Brivavel
{
	/// <summary>
	/// TrackLighting
	/// </summary>
	public class TrackLighting
	{
		public Color AmbientColor;
		public Color DirectionalColor;
		public Color CarSpecularColor = Color.white;
		public float DirectionalIntensity;
		public float DirectionalPitch;
		public Color CarDirectionalColor;
		public float CarDirectionalIntensity;
		public float CarReflectionMultiplier = 1.0f;
		public float SkyReflectionMultiplier = 0.85f;
		public bool CarSpecular = true;
		
		// fog
		public bool Fog;
		public Color FogColor;
		public FogMode FogMode = FogMode.Linear;
		public bool OverwriteFogDetails;
		public float FogDensity;
		public float FogStart;
		public float FogEnd;

		// skybox
		public Color SkyboxColor;
		/// <summary>
		/// Stored as a string name rather than a loaded Material.
		/// </summary>
		public string SkyboxMaterial;
	}
}
