/*
 * Animates one pooled 2D sprite: it blends color and scale over its life, moves under gravity,
 * then switches itself off and returns to its emitter. SetParticle binds the emitter and the
 * sprite once. ResetParticle runs before each reuse and restores neutral values, so any custom
 * colors, scales or motion must be set after it. Update does all the per-frame work while isAlive
 * is set.
 */
using UnityEngine;

public class Particle2D : MonoBehaviour
{
	[SerializeField] private UISprite particleSprite;

	[HideInInspector] public Color startColor;
	[HideInInspector] public Color middleColor;
	[HideInInspector] public Color endColor;
	
	[HideInInspector] public Vector2 startScale;
	[HideInInspector] public Vector2 middleScale;
	[HideInInspector] public Vector2 endScale;

	[HideInInspector] public Vector2 gravity;
	[HideInInspector] public Vector2 acceleration;
	[HideInInspector] public Vector2 velocity;

	private bool useMiddleTime;

	private Particle2DEmitter emitter;

	private float lifeTime;
	private float currentLife;
	private float middleStartTime;
	private float endStartTime;
	private bool isAlive;

	public void SetParticle(Particle2DEmitter _emitter, string spriteName)
	{
		emitter = _emitter;
		particleSprite.spriteName = spriteName;
		particleSprite.MakePixelPerfect();

	}

	public void ResetParticle(float _lifeTime)
	{
		// Zero phase times select the two-stage start-to-end blend in Update.
		ResetParticle(_lifeTime, 0, 0);
	}

	public void ResetParticle(float _lifeTime, float _middleStartTime, float _endStartTime)
	{
		lifeTime = _lifeTime;
		currentLife = lifeTime;
		middleStartTime = _middleStartTime;
		endStartTime = _endStartTime;
		isAlive = true;

		startColor = Color.white;
		middleColor = Color.white;
		endColor = Color.white;
		startScale = Vector3.one;
		middleScale = Vector3.one;
		endScale = Vector3.one;
		gravity = Vector2.zero;
		acceleration = Vector2.zero;
		velocity = Vector2.zero;

		useMiddleTime = middleStartTime > 0 && endStartTime > middleStartTime;
	}

	protected virtual void Update()
	{
		if (isAlive == false)
			return;

		float deltaTime = Time.deltaTime;

		currentLife -= deltaTime;


		// Once the remaining life reaches zero, the particle ends on that frame with no final
		// color or scale update.
		if (currentLife <= 0)
		{
			ParticleEnd();
			return;
		}

		// Phase times count from spawn while currentLife counts down, so phases are judged on the
		// time lived: before middleStartTime is the first stretch, from endStartTime on the last.
		if (middleStartTime > 0 && endStartTime > 0)
		{
			// Example with lifeTime 2, middle 0.5 and end 1.5: at elapsed 0.25, t is 0.5 toward
			// middleColor. At elapsed 1 the middle values hold. At elapsed 1.75, t is 0.5 toward
			// endColor.
			float elapsed = lifeTime - currentLife;
			// start ~ middle
			if (elapsed < middleStartTime)
			{
				// t rises from 0 to 1, so this moves from startColor toward middleColor.
				float t = elapsed / middleStartTime;
				particleSprite.color = Lerp(startColor, middleColor, t);
				transform.localScale = Lerp(startScale, middleScale, t);
			}
			// middle ~= end
			else if (elapsed < endStartTime)
			{
				particleSprite.color = middleColor;
				transform.localScale = middleScale;
			}
			// end start ~
			else
			{
				float t = (elapsed - endStartTime) / (lifeTime - endStartTime);
				particleSprite.color = Lerp(middleColor, endColor, t);
				transform.localScale = Lerp(middleScale, endScale, t);
			}
		}
		else
		{
			// This is the fraction of life already spent: lifeTime 2 with 1.5 left gives t 0.25.
			float t = (lifeTime - currentLife) / lifeTime;
			particleSprite.color = Lerp(startColor, endColor, t);
			transform.localScale = Lerp(startScale, endScale, t);
		}
		
		// Each frame, gravity builds into acceleration and acceleration into velocity. Velocity is
		// then added to the position unscaled, so it acts as a per-frame offset in local units.
		acceleration += gravity * deltaTime;
		velocity += acceleration * deltaTime;

		transform.localPosition = new Vector3(transform.localPosition.x + velocity.x, transform.localPosition.y + velocity.y, transform.localPosition.z);
	}

	private Color Lerp(Color startColor, Color endColor, float t)
	{
		Color color;
		// Mathf.Lerp clamps t to 0..1, so a t past 1 holds the target value.
		color.r = Mathf.Lerp(startColor.r, endColor.r, t);
		color.g = Mathf.Lerp(startColor.g, endColor.g, t);
		color.b = Mathf.Lerp(startColor.b, endColor.b, t);
		color.a = Mathf.Lerp(startColor.a, endColor.a, t);
		return color;
	}

	private Vector3 Lerp(Vector3 startVector, Vector3 endVector, float t)
	{
		Vector3 vector;
		vector.x = Mathf.Lerp(startVector.x, endVector.x, t);
		vector.y = Mathf.Lerp(startVector.y, endVector.y, t);
		vector.z = Mathf.Lerp(startVector.z, endVector.z, t);
		
		return vector;
	}

	protected virtual void ParticleEnd()
	{
		// Deactivating stops Update. The emitter then puts the particle back on its free list for
		// reuse.
		isAlive = false;

		gameObject.SetActive(false);

		if (emitter != null)
			emitter.ParticleEnd(this);
	}
}
