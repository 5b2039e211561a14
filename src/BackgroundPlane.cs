using UnityEngine;

/// <summary>
/// A quad behind a camera's subject painted with a four-corner gradient.
/// </summary>
public class BackgroundPlane : MonoBehaviour
{
	public Color topLeftColor = Color.white;
	public Color topRightColor = Color.white;
	public Color btmLeftColor = Color.white;
	public Color btmRightColor = Color.white;

	private Mesh mesh;

	void Start()
	{
		setMeshColors();
	}

	/// <summary>
	/// Writes the corner colours into the quad's vertices: bottom left, bottom right, top left,
	/// top right.
	/// </summary>
	public void setMeshColors()
	{
		if (mesh == null)
		{
			MeshFilter filter = GetComponentInChildren<MeshFilter>();
			if (filter == null)
				return;
			mesh = filter.mesh;
			if (mesh.vertices.Length != 4)
			{
				mesh.vertices = new Vector3[] { new Vector3(-1f, -1f, 0f), new Vector3(1f, -1f, 0f), new Vector3(-1f, 1f, 0f), new Vector3(1f, 1f, 0f) };
				mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
			}
		}
		mesh.colors = new Color[] { btmLeftColor, btmRightColor, topLeftColor, topRightColor };
	}
}
