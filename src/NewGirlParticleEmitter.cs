/*
 * Gives each particle a random colour and size, a random direction, a starting point 150 units out
 * along that direction, and velocity and acceleration along the same direction.
 */
using UnityEngine;

public class NewGirlParticleEmitter : Particle2DEmitter {
	
	#region protected: ------------------------------------------------
	protected override void SetParticle(Particle2D particle)
    {
        particle.ResetParticle(3);
		
		Color color = Color.white;
		
		color.r = Random.Range( 0, 256 ) / 255.0f;
		color.g = Random.Range( 0, 256 ) / 255.0f;
		color.b = Random.Range( 0, 256 ) / 255.0f;
		
		particle.startColor = particle.endColor = color;
		
		// Scale ranges from 0.1 to 1.0 in steps of 0.1.
		float scale = Random.Range( 1, 11) / 10.0f;
		
		particle.startScale = particle.endScale = new Vector3( scale, scale, 1.0f );
		
		// Integer division keeps each component a whole number from -10 to 10. If both are 0,
		// Normalize leaves a zero vector, and the particle stays at the centre without moving.
		Vector2 vNorm = new Vector3( Random.Range( -100, 101) / 10, Random.Range( -100, 101) / 10 );
		vNorm.Normalize();
		
		// Integer division gives an acceleration of 1 to 9 and a velocity of 0 to 9.
		float accelMag = Random.Range( 10, 100) / 10;
		float velMag = Random.Range( 0, 100) / 10;
		
		particle.acceleration = new Vector2( vNorm.x * accelMag, vNorm.y * accelMag );
		particle.velocity = new Vector2( vNorm.x * velMag, vNorm.y * velMag );
		particle.transform.localPosition = new Vector3( vNorm.x * 150.0f, vNorm.y * 150.0f );
    }
	#endregion
}
