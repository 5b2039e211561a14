// Stand-in for the Unity engine (UnityEngine): colliders, rigid bodies, layers and ray casts against box and sphere colliders (no simulation)
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// The world box around the collider.
		public Bounds bounds { get { return WorldBounds(); } }
		internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }
		/// Distance along the ray to the collider's surface and the normal there, or false when missed.
		internal virtual bool Cast(Ray ray, out float distance, out Vector3 normal) { distance = 0f; normal = Vector3.zero; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		internal override Bounds WorldBounds()
		{
			var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
			for (int i = 0; i < 8; i++)
				b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
			return b;
		}
		/// Slab test in the box's own space; the distance is measured back in world space.
		internal override bool Cast(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Vector3 o = transform.InverseTransformPoint(ray.origin), e = transform.InverseTransformPoint(ray.origin + ray.direction) - o;
			Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity, sign = 0f;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(e[i]) < 1e-8f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
				float t1 = (min[i] - o[i]) / e[i], t2 = (max[i] - o[i]) / e[i], s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			if (tmax < 0f || axis < 0) return false;
			distance = Vector3.Distance(ray.origin, transform.TransformPoint(o + e * Mathf.Max(tmin, 0f)));
			Vector3 ln = Vector3.zero; ln[axis] = sign;
			normal = transform.TransformDirection(ln).normalized;
			return true;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		float WorldRadius { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); } }
		internal override Bounds WorldBounds() { return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius)); }
		internal override bool Cast(Ray ray, out float distance, out Vector3 normal)
		{
			distance = 0f; normal = Vector3.zero;
			Vector3 c = transform.TransformPoint(center), oc = ray.origin - c;
			float r = WorldRadius, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
			if (disc < 0f) return false;
			float t = -b - Mathf.Sqrt(disc);
			if (t < 0f) t = -b + Mathf.Sqrt(disc);
			if (t < 0f) return false;
			distance = q <= 0f ? 0f : t;
			normal = (ray.GetPoint(distance) - c).normalized;
			return true;
		}
	}

	/// Ray casts pass through it: meshes are not tested.
	public class MeshCollider : Collider { }

	/// Keeps its values; nothing is simulated.
	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool freezeRotation { get; set; }
	}

	/// The layer table: the engine's built-in layers, then each other name asked for takes the next free user layer (8 to 31).
	public struct LayerMask
	{
		static readonly string[] s_names = new string[32];
		static LayerMask()
		{
			s_names[0] = "Default"; s_names[1] = "TransparentFX"; s_names[2] = "Ignore Raycast"; s_names[4] = "Water"; s_names[5] = "UI";
		}
		int m_mask;
		public int value { get { return m_mask; } set { m_mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_mask; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { m_mask = intVal }; }
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_names)
			{
				int i = Array.IndexOf(s_names, layerName);
				if (i >= 0) return i;
				for (i = 8; i < 32; i++) if (s_names[i] == null) { s_names[i] = layerName; return i; }
			}
			return -1;
		}
	}

	public static class Physics
	{
		/// The nearest hit of the ray within distance on an enabled box or sphere collider of an active object in the mask.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			bool hit = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				var c = (Collider)o;
				float d; Vector3 n;
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0 || !c.Cast(ray, out d, out n) || d > distance) continue;
				if (hit && d >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, m_collider = c };
				hit = true;
			}
			return hit;
		}
		public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
	}
}
