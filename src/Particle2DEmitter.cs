/*
 * Runs a fixed pool of Particle2D objects and emits them at a steady rate. SetEmitter builds the
 * pool, and Play and Pause start and stop the emit coroutine. A subclass's SetParticle configures
 * each particle as it goes out, and ParticleEnd puts finished ones back. endParticleList holds the
 * particles that are free to emit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class Particle2DEmitter : MonoBehaviour
{
	private float emitRate;
	private float emitRadius;

	List<Particle2D> totalParticleList = new List<Particle2D>();
	List<Particle2D> endParticleList = new List<Particle2D>();

	public void SetEmitter(int maxParticle, float _emitRate, float _emitRadius, int depth, string texturePathAndName)
	{
		// Any earlier pool is destroyed first, so calling this again rebuilds the pool with the
		// new settings.
		DestroyDynamicObject();
		emitRate = _emitRate;
		emitRadius = _emitRadius;

		for (int i = 0; i < maxParticle; i++)
		{
			GameObject particleObject = GameObjectBrivavel.Instantiate(ResourceManager.Instance.Load("Prefabs/UI/Particle2D")) as GameObject;
			particleObject.transform.parent = gameObject.transform;
			particleObject.transform.localScale = Vector3.one;
			particleObject.transform.localPosition = Vector3.zero;
			particleObject.SetActive(false);

			Particle2D particle = particleObject.GetComponent<Particle2D>();
			particle.GetComponent<UISprite>().depth = depth;
			particle.SetParticle(this, texturePathAndName);

			totalParticleList.Add(particle);
			endParticleList.Add(particle);
		}
	}

	public void Pause()
	{
		StopCoroutine("EmitParticle");
	}

	public void Play()
	{
		StartCoroutine("EmitParticle");
	}

	IEnumerator EmitParticle()
	{
		float elapsedTime = 0;
		float timePerOneParticle = 1 / emitRate;

		while (true)
		{
			elapsedTime += Time.deltaTime;

			// Counts the whole particles due since the last emit, capped by the number of free
			// ones. At a rate of 20 each particle takes 0.05 s, so a 0.12 s frame emits 2 and
			// carries 0.02 s forward. With no free particles the time keeps building and comes out
			// later as a burst.
			int numParticle = Mathf.Min((int)(elapsedTime / timePerOneParticle), endParticleList.Count);
			elapsedTime -= numParticle * timePerOneParticle;

			for (int i = 0; i < numParticle; ++i)
			{
				Particle2D particle = endParticleList[0];
				endParticleList.RemoveAt(0);

				SetParticle(particle);
				particle.gameObject.SetActive(true);
			}
			yield return null;
		}
	}

	protected abstract void SetParticle(Particle2D particle);

	public virtual void ParticleEnd(Particle2D particle)
	{
		endParticleList.Add(particle);
	}

    void DestroyDynamicObject()
    {
        for (int i = 0; i < totalParticleList.Count; ++i)
            Object.Destroy(totalParticleList[i].gameObject);

        totalParticleList.Clear();
        endParticleList.Clear();
    }

    void Destroy()
    {
        StopCoroutine("EmitParticle");
        DestroyDynamicObject();
    }
}
