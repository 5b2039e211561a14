// Stand-in for the Unity engine (UnityEngine): Camera, with real projection between world, viewport and screen
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public sealed class Camera : Behaviour
	{
		Matrix4x4? m_projection;

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public RenderTexture targetTexture { get; set; }
		/// Normalized part of the screen (or target texture) this camera draws into.
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
		public Rect pixelRect { get { Rect r = rect; float w = TargetWidth, h = TargetHeight; return new Rect(r.x * w, r.y * h, r.width * w, r.height * h); } }
		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }
		public float aspect { get { Rect p = pixelRect; return p.height == 0f ? 1f : p.width / p.height; } }

		/// World to camera space: the camera looks down its negative z there, as in the engine.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}
		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
		public Matrix4x4 projectionMatrix
		{
			get { return m_projection ?? (orthographic ? Ortho() : Perspective()); }
			set { m_projection = value; }
		}
		public void ResetProjectionMatrix() { m_projection = null; }
		/// <summary>
		/// Has nothing to undo, since worldToCameraMatrix here has no setter and is always built
		/// from the transform, unlike Unity's.
		/// </summary>
		public void ResetWorldToCameraMatrix() { }
		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		/// <summary>
		/// Ignores both buffers, unlike Unity, which makes the camera render into them.
		/// </summary>
		public void SetTargetBuffers(RenderBuffer colorBuffer, RenderBuffer depthBuffer) { }

		Matrix4x4 Perspective()
		{
			float f = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f), n = nearClipPlane, fa = farClipPlane;
			var m = new Matrix4x4();
			m.m00 = f / aspect; m.m11 = f;
			m.m22 = -(fa + n) / (fa - n); m.m23 = -2f * fa * n / (fa - n);
			m.m32 = -1f;
			return m;
		}
		Matrix4x4 Ortho()
		{
			float h = orthographicSize, w = h * aspect, n = nearClipPlane, fa = farClipPlane;
			var m = new Matrix4x4();
			m.m00 = 1f / w; m.m11 = 1f / h;
			m.m22 = -2f / (fa - n); m.m23 = -(fa + n) / (fa - n);
			m.m33 = 1f;
			return m;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 v = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 c = projectionMatrix * new Vector4(v.x, v.y, v.z, 1f);
			float w = c.w == 0f ? 1f : c.w;
			return new Vector3((c.x / w + 1f) * 0.5f, (c.y / w + 1f) * 0.5f, -v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ViewportToScreenPoint(Vector3 p) { Rect r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToViewportPoint(Vector3 p)
		{
			Rect r = pixelRect;
			return new Vector3(r.width == 0f ? 0f : (p.x - r.x) / r.width, r.height == 0f ? 0f : (p.y - r.y) / r.height, p.z);
		}
		/// The world point at distance p.z in front of the camera under viewport point (p.x, p.y).
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			Vector3 a = Unproject(inv, p.x * 2f - 1f, p.y * 2f - 1f, -1f), b = Unproject(inv, p.x * 2f - 1f, p.y * 2f - 1f, 1f);
			float t = Mathf.Approximately(a.z, b.z) ? 0f : (-p.z - a.z) / (b.z - a.z);
			return cameraToWorldMatrix.MultiplyPoint(a + (b - a) * t);
		}
		static Vector3 Unproject(Matrix4x4 inv, float x, float y, float z)
		{
			Vector4 v = inv * new Vector4(x, y, z, 1f);
			float w = v.w == 0f ? 1f : v.w;
			return new Vector3(v.x / w, v.y / w, v.z / w);
		}
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }
		public Ray ViewportPointToRay(Vector3 p)
		{
			Vector3 a = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), b = ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane + 1f));
			return new Ray(a, b - a);
		}

		/// Rendering draws nothing; a camera that clears to a colour leaves its target filled with it.
		public void Render()
		{
			if (targetTexture != null && clearFlags == CameraClearFlags.SolidColor) targetTexture.Fill(backgroundColor);
		}
		/// <summary>
		/// The shader and tag are ignored; this only does what Render does.
		/// </summary>
		public void RenderWithShader(Shader shader, string replacementTag) { Render(); }
		/// <summary>
		/// Renders nothing and always returns true, unlike Unity, which renders the chosen faces
		/// into the cubemap.
		/// </summary>
		public bool RenderToCubemap(RenderTexture cubemap, int faceMask) { return true; }
		/// <summary>
		/// Does nothing, so later renders use no replacement shader, unlike Unity.
		/// </summary>
		public void SetReplacementShader(Shader shader, string replacementTag) { }
		public void ResetReplacementShader() { }

		/// Enabled cameras on active objects, lowest depth first.
		public static Camera[] allCameras
		{
			get
			{
				var l = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					var c = (Camera)o;
					if (c.enabled && c.gameObject.activeInHierarchy) l.Add(c);
				}
				l.Sort((a, b) => a.depth.CompareTo(b.depth));
				return l.ToArray();
			}
		}
		/// The first enabled camera tagged "MainCamera".
		public static Camera main
		{
			get { foreach (Camera c in allCameras) if (c.gameObject.CompareTag("MainCamera")) return c; return null; }
		}
	}

	public struct RenderBuffer { }

	/// The one display: the screen.
	public sealed class Display
	{
		public static Display main { get; } = new Display();
		public RenderBuffer colorBuffer { get { return new RenderBuffer(); } }
		public RenderBuffer depthBuffer { get { return new RenderBuffer(); } }
	}

	public static class GeometryUtility
	{
		/// The six planes (left, right, bottom, top, near, far) bounding what the camera sees, normals inward.
		public static Plane[] CalculateFrustumPlanes(Camera camera) { return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix); }
		static Plane[] CalculateFrustumPlanes(Matrix4x4 m)
		{
			var planes = new Plane[6];
			for (int i = 0; i < 6; i++)
			{
				int row = i / 2; float s = i % 2 == 0 ? 1f : -1f;
				var n = new Vector3(m[3, 0] + s * m[row, 0], m[3, 1] + s * m[row, 1], m[3, 2] + s * m[row, 2]);
				float d = m[3, 3] + s * m[row, 3], len = n.magnitude;
				planes[i] = new Plane(n, len == 0f ? d : d / len);
			}
			return planes;
		}
		/// Whether the box is inside or crosses every plane.
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane p in planes)
			{
				Vector3 n = p.normal, e = bounds.extents;
				float r = e.x * Mathf.Abs(n.x) + e.y * Mathf.Abs(n.y) + e.z * Mathf.Abs(n.z);
				if (Vector3.Dot(n, bounds.center) + p.distance + r < 0f) return false;
			}
			return true;
		}
	}
}
