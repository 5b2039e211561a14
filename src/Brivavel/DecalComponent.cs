/*
 * Holds one decal layer's placement, scale, rotation, uv, tint and draw order, and loads its
 * texture through the resource manager whenever the path is set.
 */
using UnityEngine;

using Google.ProtocolBuffers;

namespace Brivavel
{
	public class DecalComponent 
	{
		public string texturePath = null;
		public Texture2D texture = null;
		public Vector2 position;
		public Vector2 scaling;
		public float rotation;
		public Vector2 uv;
		public Color color;
		public int order;
		
		public void SetTexturePath(string path)
		{
			texturePath = path;
			texture = ResourceManager.Instance.Load(path, null) as Texture2D;
		}
	}
}
