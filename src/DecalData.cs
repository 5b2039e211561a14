using UnityEngine;

public class DecalData {

	public string textureName;
	public Vector3 position;
	/// <summary>
	/// Euler angles in degrees; TextureMaker turns them into the decal's rotation.
	/// </summary>
	public Vector3 rotation;
	public Vector3 scale;
	
	public DecalData(){}
	public DecalData(string textureName, Vector3 position, Vector3 rotation, Vector3 scale)
	{
		this.textureName = textureName;
		this.position = position;
		this.rotation = rotation;
		this.scale = scale;
	}
}
