using UnityEngine;

///<summary>
/// Camera component for the mirror effect. Should be attached to a Camera object.
///</summary>
public class MirrorCamera : MonoBehaviour {
	private void OnPreCull() {
		Camera cam = GetComponent<Camera>();
		if(cam == null)
		{
			return;
		}
		
		// The matrices are reset every frame before flipping, otherwise the flip would build up
		// each frame.
		cam.ResetWorldToCameraMatrix();
		cam.ResetProjectionMatrix();
		// Mirror camera is pointing backwards along x axis
		Matrix4x4 FlipMatrix = Matrix4x4.Scale(new Vector3(-1f, 1f,1f));
		// Mirroring the X axis reverses triangle winding, so back-facing is swapped for this
		// camera's render only.
		cam.projectionMatrix *= FlipMatrix;
	}

	private void OnPreRender() {
		GL.SetRevertBackfacing(true);
	}

	/// <summary>
	/// This restores normal culling so cameras rendered later are not affected.
	/// </summary>
	private void OnPostRender() {
		GL.SetRevertBackfacing(false);
	}


}
