/*
 * Builds one mesh of four flat textured quads when Start runs. The mesh sits under the target
 * transform on the "LightBuffer" layer. Two long quads reach forward from the "headlight_l" and
 * "headlight_r" children, and two small quads lie behind at fixed local positions. If either
 * headlight lookup returns null, nothing is created. Each quad is appended the same way: four
 * vertices, four up normals, four UVs taken from a region of the material's texture, and six
 * indices offset by the vertex count before the quad was added.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class CarProjectionLight : MonoBehaviour {
    /// <summary>
    /// When left unassigned, Start looks this up under the first child at the path
    /// "Car/Model/Eater". It becomes the parent of the generated object.
    /// </summary>
    public Transform targetGO ;
    public GameObject lightProjectionGO = null ;

    /// <summary>
    /// Headlight quads span 12 units across x and 15 along z. The back quads use the 1 by 1 values
    /// below.
    /// </summary>
    float lightWidth = 12.0f ;
    float lightLength = 15.0f ;
    float backlightWidth = 1.0f ;
    float backlightLength = 1.0f ;
	// Use this for initialization
	void Start () {
		if (targetGO == null){
			targetGO = transform.GetChild(0).transform.Find ("Car/Model/Eater");
		}
        
        // This runs only from Start, so the mesh stays fixed afterwards. Later headlight movement
        // does not reshape it.
        BuildCarLightPolygons();
	}

	private void BuildCarLightPolygons() {
		GameObject lightL =  Utility.FindChildObjectByName(this.gameObject, "headlight_l", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
		GameObject lightR =  Utility.FindChildObjectByName(this.gameObject, "headlight_r", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
		if(lightL == null || lightR ==null ){
			return ;
		}
		
		lightProjectionGO = new GameObject("LightProjection");
		// DontSave keeps the generated object out of saved scenes. Start also runs in the editor
		// under ExecuteInEditMode.
		lightProjectionGO.hideFlags = HideFlags.DontSave ;
		lightProjectionGO.layer = LayerMask.NameToLayer("LightBuffer");
		lightProjectionGO.transform.parent = targetGO;
		// The parent is set first, then the world pose is copied from this object, so the
		// projection starts aligned with this component's transform.
		lightProjectionGO.transform.position = transform.position;
		lightProjectionGO.transform.rotation = transform.rotation;

		MeshRenderer mr = lightProjectionGO.AddComponent<MeshRenderer>();
		string mtlName = "Materials/CarLightProjection";
		Material mtl = Resources.Load(mtlName, typeof(Material)) as Material ;
		// Copying the loaded material means later changes to the renderer's material leave the
		// resource asset untouched.
		mr.material = new Material(mtl);
		mr.material.shader = Shader.Find(mr.material.shader.name);
		mr.receiveShadows = false; 
		mr.castShadows = false;
		
		
		MeshFilter mf = lightProjectionGO.AddComponent<MeshFilter>();
		Mesh mesh = new Mesh();
		
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> listIndex = new List<int>();

		float off = 0.5f;
		// vi is the index of this quad's first vertex, and the triangle indices below are relative
		// to it.
		int vi = vertices.Count ;
		Vector3 from = lightL.transform.localPosition;
		// Height is dropped, then the point is lowered 0.1 and pushed 0.5 forward. For example, a
		// headlight at (0.7, 0.6, 2.0) gives a near edge centred at (0.7, -0.1, 2.5).
		from.y = 0;
		from = from + new Vector3(0,-0.1f,off) ;
		// Vertex order is near-left, near-right, far-left, far-right. With width 12 and length 15,
		// x spans from.x-6 to from.x+6 and z spans from.z to from.z+15.
		vertices.AddRange(
			new Vector3[]{
				from + new Vector3(-lightWidth*0.5f,0, 0),
				from + new Vector3(lightWidth*0.5f ,0, 0),
				from + new Vector3(-lightWidth*0.5f,0, lightLength),
				from + new Vector3(lightWidth*0.5f ,0, lightLength),
			});
		for(int i=0;i<4;i++){
			normals.Add(Vector3.up);
		}
		// These UVs use the upper half of the texture. u runs from 1 at the near edge to 0 at the
		// far edge, and v runs from 0.5 on the left to 1 on the right.
		uvs.AddRange(new Vector2[]{
			new Vector2(1,0.5f),
			new Vector2(1,1),
			new Vector2(0,0.5f),
			new Vector2(0,1),
		});
		// The triangles (0,1,2) and (2,1,3) split the quad along its near-right to far-left
		// diagonal.
		listIndex.AddRange (new int[]{
			vi,vi + 1,vi + 2,vi + 2,vi + 1,vi + 3,
		});


		vi = vertices.Count ;
		from = lightR.transform.localPosition;
		from.y = 0;	 
		from = from + new Vector3(0,-0.1f,off) ;
		vertices.AddRange(
			new Vector3[]{
				from + new Vector3(-lightWidth*0.5f,0, 0),
				from + new Vector3(lightWidth*0.5f ,0, 0),
				from + new Vector3(-lightWidth*0.5f,0, lightLength),
				from + new Vector3(lightWidth*0.5f ,0, lightLength),
			});
		for(int i=0;i<4;i++){
			normals.Add(Vector3.up);
		}
		uvs.AddRange(new Vector2[]{
			new Vector2(1,0.5f),
			new Vector2(1,1),
			new Vector2(0,0.5f),
			new Vector2(0,1),
		});
		listIndex.AddRange (new int[]{
			vi,vi + 1,vi + 2,vi + 2,vi + 1,vi + 3, 			
		});

		float backOff = 0.05f ;

		vi = vertices.Count ;
		// The back quads use fixed local points rather than a child lookup. Because y is zeroed
		// next, only x = -0.6 or 0.6 and z = -1.993 matter.
		from = new Vector3(-0.6f, 0.716f ,-1.993f);
		from.y = 0;	 
		from = from + new Vector3(0,-0.1f,backOff) ;
		// The back quads extend backwards, so z spans from.z to from.z-1.
		vertices.AddRange(
			new Vector3[]{
				from + new Vector3(-backlightWidth*0.5f,0, 0),
				from + new Vector3(backlightWidth*0.5f ,0, 0),
				from + new Vector3(-backlightWidth*0.5f,0, -backlightLength),
				from + new Vector3(backlightWidth*0.5f ,0, -backlightLength),
			});
		for(int i=0;i<4;i++){
			normals.Add(Vector3.up);
		}
		// The left back quad uses the lower-left quarter of the texture (u 0 to 0.5, v 0 to 0.5).
		uvs.AddRange(new Vector2[]{
			new Vector2(0.5f,0),
			new Vector2(0.5f,0.5f),
			new Vector2(0,0),
			new Vector2(0,0.5f),
		});
		listIndex.AddRange (new int[]{
			vi,vi + 1,vi + 2,vi + 2,vi + 1,vi + 3, 			
		});


		vi = vertices.Count ;
		from = new Vector3(0.6f, 0.716f ,-1.993f);
		from.y = 0;	 
		from = from + new Vector3(0,-0.1f,backOff) ;
		vertices.AddRange(
			new Vector3[]{
				from + new Vector3(-backlightWidth*0.5f,0, 0),
				from + new Vector3(backlightWidth*0.5f ,0, 0),
				from + new Vector3(-backlightWidth*0.5f,0, -backlightLength),
				from + new Vector3(backlightWidth*0.5f ,0, -backlightLength),
			});
		for(int i=0;i<4;i++){
			normals.Add(Vector3.up);
		}
		// This is the same quarter as the left back quad, but v is swapped within each row, so the
		// right quad's image is mirrored across its width.
		uvs.AddRange(new Vector2[]{
			new Vector2(0.5f,0.5f),
			new Vector2(0.5f,0),
			new Vector2(0,0.5f),
			new Vector2(0,0),
		});
		listIndex.AddRange (new int[]{
			vi,vi + 1,vi + 2,vi + 2,vi + 1,vi + 3, 			
		});

		// There are 16 vertices, normals and UVs and 24 indices. The bounds are recalculated after
		// all arrays are set.
		mesh.vertices = vertices.ToArray();
		mesh.triangles = listIndex.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = uvs.ToArray();
		mesh.RecalculateBounds();

		mf.sharedMesh = mesh;
		
	}
	
}
