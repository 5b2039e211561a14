/*
 * Passes a spot light cone's world position, direction, scale-based parameters and falloff terms
 * to this object's material every frame, where a shader uses them. Start takes the renderer's own
 * material instance, so these values reach only this cone.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LightCone : MonoBehaviour
{
	//---------------------------------------------------------------------------------
	// Inspector properties
	//---------------------------------------------------------------------------------

	public float SpotFieldFOV = 90.0f;
	public float SpotFalloff = 0.0f;
	
	//---------------------------------------------------------------------------------
	// Internal properties
	//---------------------------------------------------------------------------------
	Material	material = null;
	Shader		shader = null;
	
	//---------------------------------------------------------------------------------
	// MonoBehavior Functions 
	//---------------------------------------------------------------------------------
	
	void	Start()
	{
		material = renderer.material;
	}
	
	//---------------------------------------------------------------------------------
	Vector3 GetFalloffBiasScaleAndHotSpotMultiplier()
	{
		// With SpotFieldFOV 90, the half angle is 0.785 rad and its cosine is 0.707, so x = -0.707
		// and y = 1/0.293 ≈ 3.41.
		float	HalfFieldRadians = SpotFieldFOV * Mathf.Deg2Rad * 0.5f;
		// SpotFalloff is compared in radians and capped at 95% of the full field; for 90 degrees,
		// the cap is about 1.49 rad.
		float 	MaxFalloffAngle = SpotFieldFOV  * Mathf.Deg2Rad * 0.95f;
		
		float	FalloffAngle = SpotFalloff;
		if(FalloffAngle > MaxFalloffAngle)
			FalloffAngle = MaxFalloffAngle;

		Vector3 res = new Vector3();
		res.x = -Mathf.Cos(HalfFieldRadians);
		res.y = 1.0f / (1.0f - Mathf.Cos(HalfFieldRadians));
		// A falloff of 0 gives z = 1; a falloff of 1 rad gives 1 - cos(0.5) = 0.122, times 3.41 =
		// 0.418, so z ≈ 1.72.
		res.z = 1.0f / (1.0f - (1.0f - Mathf.Cos(FalloffAngle * 0.5f)) * res.y);
		
		return res;
	}
	
	//---------------------------------------------------------------------------------
	void	Update()
	{
		// transmit light data to shader
		Vector3		Origin = transform.position;
		Quaternion	Orientation = transform.rotation;
		Vector3		Direction = Vector3.Normalize(Orientation * Vector3.forward);
		material.SetVector("_WorldOrigin", new Vector4(Origin.x, Origin.y, Origin.z, 0.0f));
		material.SetVector("_WorldDirection", new Vector4(Direction.x, Direction.y, Direction.z, 0.0f));
		
		// k is scale.z times 0.05, so a z scale of 20 gives k = 1.
		float k = transform.localScale.z * 0.01f * 5.0f; // Compensate for the local scale of the object
		// The third term is the reciprocal of k squared.
		material.SetVector("_ConeParameters", new Vector4(k, k * k, 1.0f / (k * k), 0.0f));
		material.SetVector("_SpotFalloff", GetFalloffBiasScaleAndHotSpotMultiplier());
	}
}
