/*
 * Snaps a point onto an offset position beside a stored pose when it lies horizontally within 2
 * units of it. Weld computes the target from Poisiton plus offset along the rotated X axis, and
 * Check compares squared XZ distance against 2 squared, so no square root is needed. A snapped
 * point keeps its own Y value; a point farther away is returned unchanged. Example: with identity
 * rotation and offset 3, the target is Poisiton + (3, 0, 0).
 */
using UnityEngine;

namespace Brivavel
{
/// <summary>
/// TrackWeldingPoint
/// </summary>
public class TrackWeldingPoint
{
	public float Distance;
	public Vector3 Poisiton;
	public Quaternion Rotation;

	#region Weld
	
	public bool Check(Vector3 P, Vector3 WeldPos)
	{
		float EPSilon = 2.0f;
		
		if((WeldPos.x - P.x) * (WeldPos.x - P.x) + (WeldPos.z - P.z) * (WeldPos.z - P.z) < EPSilon * EPSilon)
		{	
			return true;
		}
		
		return false;
	}
	public Vector3 Weld(Vector3 P, float offset)
	{
		Vector3 WeldPos = Poisiton + Rotation * (offset * new Vector3(1.0f, 0.0f, 0.0f));
		
		if(Check(P, WeldPos))
		{
			return new Vector3(WeldPos.x, P.y, WeldPos.z);		// À•W‚ð•â³‚·‚é
		}
		
		return P;
	}
	#endregion
}
}
