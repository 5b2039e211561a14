// Stand-in for the Unity engine (UnityEngine): ParticleSystem, keeping its settings and play state (no particles are made)
namespace UnityEngine
{
	[RequireComponent(typeof(ParticleSystemRenderer))]
	public sealed class ParticleSystem : Component
	{
		public float duration { get; set; } = 5f;
		public float startLifetime { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public bool enableEmission { get; set; } = true;
		public bool isPlaying { get; private set; }

		/// Play and Stop act on the systems below this one too, as the engine's do by default.
		public void Play() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = true; }
		public void Stop() { foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) p.isPlaying = false; }
		public void Clear() { }
	}
}
