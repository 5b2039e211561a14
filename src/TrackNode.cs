/*
 * Groups the renderers of one track section so they can be batched once and then shown or hidden
 * together. Build optionally combines child meshes, either through Unity static batching or
 * through a DrawCallMinimizer given ApplyExclusionRule. It then caches the renderers enabled at
 * that moment, and SetEnabled switches only those cached renderers.
 */
using System.Collections.Generic;
using UnityEngine;
using Brivavel;

public class TrackNode : MonoBehaviour
{
	public int distanceIndex;
	public float startDistance;
	public float endDistance;
	
	public Bounds bounds;

	Renderer[] renderers;
	bool isEnabled = true;

	public bool useManualCombine = true;

	public TrackNode()
	{}

	public void Build(bool staticBatch = true)
	{
		if(staticBatch)
			BuildImplementation();

		// Renderers on inactive children are included, but disabled ones are left out, so
		// SetEnabled never turns those on.
		Renderer[] all = GetComponentsInChildren<Renderer>(true);

		List<Renderer> temp = new List<Renderer>();
		foreach (var renderer in all)
		{
			if(!renderer.enabled)
				continue;

			temp.Add(renderer);
		}

		renderers = temp.ToArray();

		foreach (var r in renderers)
			r.enabled = isEnabled;
	}

	void BuildImplementation()
	{
		if(!useManualCombine)
		{
			StaticBatchingUtility.Combine(gameObject);
			return;
		}

		DrawCallMinimizer minimizer = new DrawCallMinimizer();

		// The exclusion rule is registered before Build so the minimizer has it when it runs.
		minimizer.ApplyExclusionRuleDelegate += ApplyExclusionRule;
		minimizer.Build(gameObject);

		if (ResourceManager.Instance != null && ResourceManager.IsLoadFromBundle)
		{
			Utility.ReassignShader(gameObject);
		}
	}

	public void SetEnabled(bool enabled)
	{
		// Repeating the current state is skipped; the flag still updates before Build runs, and
		// Build applies it once renderers exist.
		if (enabled == isEnabled)
			return;

		isEnabled = enabled;

		if (renderers == null)
			return;

		foreach (var r in renderers)
		{
			if (r == null)
				continue;
			r.enabled = isEnabled;
		}
	}

	/// <summary>
	/// Returns true when the object carries any one of six component types, such as light sources,
	/// animators or particle systems.
	/// </summary>
	bool ApplyExclusionRule(GameObject GO)
	{
		if (GO.GetComponent<TrackLightReflection>() != null)
			return true;
		
		if (GO.GetComponent<TrackDirectionalLightSource>() != null)
			return true;
		
		if (GO.GetComponent<DrawCallMinimizeExceptionRule>() != null)
			return true;
		
		if (GO.GetComponent<AnimateSpriteSheet>() != null)
			return true;
		
		if (GO.GetComponent<ParticleSystem>() != null)
			return true;
		
		if (GO.GetComponent<Animator>() != null)
			return true;

		return false;
	}
}
