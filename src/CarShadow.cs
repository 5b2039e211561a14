/*
 * Captures the car from a ring of orthographic camera positions into 65 render textures once. Each
 * frame it then shows one of them on a 5 by 5 quad under the target, oriented by the light's
 * rotation. Update calls Validate, then BuildShadowTextures, which captures only on its first
 * effective call, then BuildShadowPlane, which creates or reuses the "ShadowPlane" child once.
 * Finally Update picks a texture index from the angle between the car's forward direction and the
 * flattened light direction. Indices past the last texture are folded back and paired with
 * horizontally flipped UVs. During capture, headlight billboard targets are hidden and are
 * restored one second later through Invoke. CarShadowBlur can blur each capture in two passes.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode()]
public class CarShadow : MonoBehaviour {
    private const float DefaultLightPitch = 40.0f;
    private const int DETAIL_LEVEL = 32 - 1;
    private const int SHADOW_TEXTURE_SIZE = 256;
    private const int POSITION_COUNT = 128;
    /// <summary>
    /// 128 / 2 + 1 = 65 textures, indexed 0 to 64.
    /// </summary>
    private const int TEXTURE_COUNT = POSITION_COUNT / 2 + 1;

    public Transform targetGO ;
	public GameObject DirectionalLight ;

    /// <summary>
    /// Once set, this stops BuildShadowTextures from ever capturing again for this component.
    /// </summary>
    bool hasBuiltShadowTextures ;
    float pitchInDegree ;
	
	/// <summary>
	/// ZOffset shifts the plane along the light's forward direction, and ZScale stretches the plane
	/// on its local z axis.
	/// </summary>
	public float ZOffset = 0.0f;
	public float ZScale = 1.4f ;
	public float AlphaMultiplier = 0.55f ;
	public Texture[] ShadowTextures;
	
	public bool UseBlur = true ;
	public bool Use16BitTexture = true ;
	
	private GameObject shadowPlaneGO ;
	private MeshRenderer shadowPlaneGORenderer ;
	private MeshFilter shadowPlaneGOMeshFilter ;
	private Transform shadowPlaneGOTransform ;
	/// <summary>
	/// This holds the reusable UV buffer that Update rewrites before assigning it to the plane
	/// mesh.
	/// </summary>
	private Vector2[] shadowPlaneUV = new Vector2[4];
	
	private Transform DirectionalLightTransform ;
    float inv360 = 1f / 360f;

    // Use this for initialization
    void Start() {
        if (targetGO == null)
        {
            targetGO = transform.GetChild(0).transform.Find("Car/Model/Eater");
        }
        if (DirectionalLight == null)
        {
            DirectionalLight = GameObject.Find("Directional light") ;
        }
    }

    void OnDestroy()
    {
        // Releases the captured textures when the component is destroyed.
        DestroyShadowTextures();
    }

    void DestroyShadowTextures()
    {
        // Destroys every non-null texture and clears its slot. The array itself is kept.
        if (null != ShadowTextures)
        {
            for (int i = 0; i < ShadowTextures.Length; i++)
            {
                if (null != ShadowTextures[i])
                {
                    GameObject.Destroy(ShadowTextures[i]);
                    ShadowTextures[i] = null;
                }
            }
        }
    }
    //静态方法计算向量2个夹角
    public static float AngleBetween(Vector3 v1, Vector3 v2, Vector3 n)
    {
        // Returns the signed angle from v1 to v2 around n, folded into [0, 360). For v1 = forward,
        // v2 = right and n = up, the cross product is up, the dot product is 0, and atan2(1, 0)
        // gives 90. With the vectors swapped it gives -90, which becomes 270.
        float angle = Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)),
                                          Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
        if (angle < 0.0f) angle += 360.0f;
        return angle;
    }
    

	// Update is called once per frame
	void Update () {
		// Validate requires both targetGO and DirectionalLight to be set.
		if(!Validate()){
			return ;
		}

		BuildShadowTextures();
		
		BuildShadowPlane();
		if(shadowPlaneGO!=null && ShadowTextures != null){
			Transform tf = shadowPlaneGOTransform;
			
			Quaternion carRotation = targetGO.rotation;
			Vector3 car2D = (carRotation * Vector3.forward).normalized;
			
			Vector3 lightDir = DirectionalLightRotation*Vector3.forward; 
			// The light direction is flattened onto the XZ plane. A light pointing straight down
			// normalizes to zero, and AngleBetween then yields atan2(0, 0) = 0.
			lightDir.y = 0;
			
			Vector3 lightDir2D = lightDir.normalized;
			
			float angle = AngleBetween(car2D, lightDir2D, Vector3.up);

            // Each index step covers 360 / 128 = 2.8125 degrees, rounded up. For example, 100
            // degrees gives ceil(35.56) = 36, and 0 degrees gives 0.
            int textureIndex = Mathf.CeilToInt(angle * inv360 * POSITION_COUNT);
			// Indices above 64 are folded back. For example, 200 degrees gives ceil(71.1) = 72,
			// which becomes 64 - (72 - 64) = 56 with u flipped. Angles just under 360 give 128,
			// which folds to 0, so the index stays within 0 to 64.
			if(textureIndex>TEXTURE_COUNT-1){
				textureIndex = (TEXTURE_COUNT-1) -(textureIndex - (TEXTURE_COUNT-1));
				shadowPlaneUV[0] = new Vector2(1,1);
				shadowPlaneUV[1] = new Vector2(0,1);
				shadowPlaneUV[2] = new Vector2(1,0);
				shadowPlaneUV[3] = new Vector2(0,0);
				
				// Mesh.uv takes the array by assignment, so the buffer is reassigned after its
				// elements change.
				shadowPlaneGOMeshFilter.sharedMesh.uv = shadowPlaneUV	;
			}
			else{
				shadowPlaneUV[0] = new Vector2(0,1);
				shadowPlaneUV[1] = new Vector2(1,1);
				shadowPlaneUV[2] = new Vector2(0,0);
				shadowPlaneUV[3] = new Vector2(1,0);
				
				shadowPlaneGOMeshFilter.sharedMesh.uv = shadowPlaneUV	;
			}
			// Using sharedMaterial avoids Unity creating a per-renderer material copy on each
			// access.
			shadowPlaneGORenderer.sharedMaterial.SetTexture("_MainTex", ShadowTextures[textureIndex]);

            float rotateAngle = (textureIndex*360.0f/POSITION_COUNT) - angle;

			// The plane takes the light's full rotation, including pitch. It sits ZOffset along
			// the light's forward direction from the target and is scaled by ZScale on local z.
			tf.rotation = DirectionalLightRotation;
			tf.position = targetGO.position + DirectionalLightRotation*new Vector3(0,0,ZOffset);
			tf.localScale = new Vector3(1,1, ZScale);
			
		}
	}

	/// <summary>
	/// Returns false, and Update does nothing, until both the target and the light object are set.
	/// </summary>
	bool Validate(){
		if(targetGO == null || DirectionalLight == null ){
			return false ;
		}
		return true;
	}
	
	/// <summary>
	/// This is a constant 40, so BuildShadowTextures' pitch comparison only differs while
	/// pitchInDegree still holds its initial 0.
	/// </summary>
	public float DirectionalLightPitch {
		get {
            return DefaultLightPitch ;
		}
	}
	
	/// <summary>
	/// The TrackDirectionalLight transform is cached the first time it is found. Until then the
	/// result is identity, which makes the light direction world forward.
	/// </summary>
	public Quaternion DirectionalLightRotation {
		get{
			if(DirectionalLightTransform == null && DirectionalLight!=null){
				TrackDirectionalLight tdl = DirectionalLight.GetComponent<TrackDirectionalLight>() ;
				if(tdl!=null){
					DirectionalLightTransform = tdl.transform ;
				}
			}
			if(DirectionalLightTransform!=null){
				
				return DirectionalLightTransform.rotation ;
			}
			return Quaternion.identity;
		}
	}
    private Shader _CarShadowShader;

    /// <summary>
    /// The shader is found by name on first use and cached afterwards.
    /// </summary>
    Shader CarShadowShader
    {
        get {
            if (null == _CarShadowShader)
            {
                _CarShadowShader = Shader.Find("DEngine Car2/CarShadowRenderer");
            }
            return _CarShadowShader;
        }
    }
    List<GameObject> _DisabledObjects;
    /// <summary>
    /// Deactivates each active targetGO of this object's CarLightBillboard components. Only those
    /// targets are recorded, so RestoreHeadlights reactivates only what this call turned off. The
    /// list is replaced on each call.
    /// </summary>
    void DisableHeadlights()
    {
        _DisabledObjects = new List<GameObject>();

        CarLightBillboard[] lightBillboards = gameObject.GetComponents<CarLightBillboard>();
        for (int i = 0; i < lightBillboards.Length; i++)
        {
            CarLightBillboard lightBillboard = lightBillboards[i];
            if (null != lightBillboard.targetGO)
            {
                // disable it
                if (lightBillboard.targetGO.activeSelf == true)
                {
                    lightBillboard.targetGO.SetActive(false);
                    _DisabledObjects.Add(lightBillboard.targetGO);
                }

            }
        }
    }

    /// <summary>
    /// This is reached through Invoke by its method name string, so renaming it breaks the delayed
    /// restore. The list is cleared afterwards.
    /// </summary>
    void RestoreHeadlights()
    {
        for (int i = 0, count = _DisabledObjects.Count; i < count; i++)
        {
            _DisabledObjects[i].SetActive(true);
        }
        _DisabledObjects = null;
    }

    void BuildShadowPlane()
    {
        // Once a plane exists, later calls return at once, so creation happens a single time.
        if (null != shadowPlaneGO)
        {
            return;
        }
        // Reuses an existing "ShadowPlane" child. In that case the cached renderer, filter and
        // transform are taken from that child.
        Transform tf = targetGO.FindChild("ShadowPlane");
        if (tf != null)
        {
            shadowPlaneGO = tf.gameObject;
            shadowPlaneGOMeshFilter = tf.GetComponent<MeshFilter>();
            shadowPlaneGORenderer = tf.GetComponent<MeshRenderer>();
            shadowPlaneGOTransform = tf;
            return;
        }

        shadowPlaneGO = new GameObject("ShadowPlane");
        shadowPlaneGO.hideFlags = HideFlags.DontSave;

        shadowPlaneGO.layer = LayerMask.NameToLayer("Default");
        shadowPlaneGO.transform.parent = targetGO;
        shadowPlaneGO.transform.position = transform.position;
        shadowPlaneGO.transform.rotation = transform.rotation;

        MeshRenderer mr = shadowPlaneGO.AddComponent<MeshRenderer>();
        // When Use16BitTexture is true, "Materials/CarShadow8bit" is loaded; otherwise
        // "Materials/CarShadow" is used.
        string mtlName = Use16BitTexture ? "Materials/CarShadow8bit" : "Materials/CarShadow";
        Material mtl = Resources.Load(mtlName, typeof(Material)) as Material;
        mr.material = new Material(mtl);
        mr.material.shader = Shader.Find(mr.material.shader.name);
        mr.receiveShadows = false;
        mr.castShadows = false;


        MeshFilter mf = shadowPlaneGO.AddComponent<MeshFilter>();


        float width = 5;
        float height = 5;
        Mesh mesh = new Mesh();

        Vector2 from = new Vector2(0, 0);
        // The quad is 5 by 5, centred on the parent's origin in XZ. Its vertex order is far-left,
        // far-right, near-left, near-right, matching the index order Update's UV sets rely on.
        mesh.vertices = new Vector3[]{
		   new Vector3(from.x - width * 0.5f,0, from.y + height * 0.5f) ,
		   new Vector3(from.x + width * 0.5f,0, from.y + height * 0.5f) ,
		   new Vector3(from.x - width * 0.5f,0, from.y - height * 0.5f) ,
		   new Vector3(from.x + width * 0.5f,0, from.y - height * 0.5f) ,
		 };
        mesh.normals = new Vector3[]{
		   Vector3.up ,
		   Vector3.up ,
		   Vector3.up ,
		   Vector3.up ,
		 };
        // These match Update's unflipped UV set, so indices 0 to 64 leave the mapping unchanged.
        mesh.uv = new Vector2[]{
		   new Vector2(0,1) ,
		   new Vector2(1,1) ,
		   new Vector2(0,0) ,
		   new Vector2(1,0) ,
		 };
        mesh.colors = new Color[]{
		   Color.white,
		   Color.white,
		   Color.white,
		   Color.white,
		};
        mesh.triangles = new int[]{
		0,1,2,
		2,1,3,
		};

        mf.sharedMesh = mesh;
        shadowPlaneGOMeshFilter = mf;
        shadowPlaneGORenderer = mr;

        shadowPlaneGOTransform = shadowPlaneGO.transform;

    }

    void BuildShadowTextures()
    {
        if (hasBuiltShadowTextures == true)
        {
            return;
        }
        bool shouldRebuild = false;

        // pitchInDegree starts at 0 and the pitch is fixed at 40. The first call differs by 40,
        // which is at least 0.1, so it builds.
        if (Mathf.Abs(DirectionalLightPitch - pitchInDegree) >= 0.1f)
        {
            shouldRebuild = true;
        }
        if (shouldRebuild == false)
        {
            return;
        }

        //build
        DestroyShadowTextures();

        ShadowTextures = new Texture[TEXTURE_COUNT];


        // An existing "ShadowCamera" child is reused if present; otherwise a new one is made.
        // Either way it is reset to this object's origin.
        Transform cameraTf = transform.FindChild("ShadowCamera");

        GameObject shadowCameraGO = cameraTf != null ? cameraTf.gameObject : new GameObject("ShadowCamera");
        shadowCameraGO.hideFlags = HideFlags.DontSave;
        Transform shadowCameraTransform = shadowCameraGO.transform;
        shadowCameraTransform.parent = transform;
        shadowCameraTransform.localPosition = new Vector3(0, 0, 0);
        shadowCameraTransform.localRotation = Quaternion.identity;
        shadowCameraTransform.localScale = new Vector3(1, 1, 1);

        Camera shadowCamera = shadowCameraGO.AddComponent<Camera>();
        shadowCamera.clearFlags = CameraClearFlags.Color;
        // Clearing to fully transparent black gives empty pixels zero alpha.
        shadowCamera.backgroundColor = new Color(0, 0, 0, 0);
        shadowCamera.orthographic = true;
        // An orthographic size of 2.5 is half the view height, so the square capture covers 5 by 5
        // units, the same size as the shadow plane.
        shadowCamera.orthographicSize = 1000.0f / 400.0f;
        shadowCamera.cullingMask = 1 << LayerMask.NameToLayer("Car");


        // The camera aims at the local position of the target's grandparent, so the target must
        // have at least two ancestors.
        Transform targetTf = targetGO.parent.parent;
        float lightPerspective = 2.7f * 2.0f;

        pitchInDegree = DirectionalLightPitch;
        // With pitch 40 and distance 5.4, the camera height is about 0.643 × 5.4 ≈ 3.47 and the
        // horizontal radius is about 0.766 × 5.4 ≈ 4.14.
        float cameraHeight = Mathf.Sin(pitchInDegree * Mathf.Deg2Rad) * lightPerspective;
        float rayLength = Mathf.Cos(pitchInDegree * Mathf.Deg2Rad) * lightPerspective;

        //hide headlights
        DisableHeadlights();

        // One blur helper is shared by all captures, so its material is loaded only once.
        CarShadowBlur blurer = UseBlur ? new CarShadowBlur() : null;

        for (int i = 0; i < TEXTURE_COUNT; i++)
        {
            RenderTexture shadowTexture = new RenderTexture(SHADOW_TEXTURE_SIZE, SHADOW_TEXTURE_SIZE, 0);
            shadowTexture.hideFlags = HideFlags.DontSave;

            // theta steps by 2π / 64 from 2π down to 0. For i = 0 the camera sits at (0, 3.47,
            // -4.14). For i = 16, theta is 1.5π and the camera sits at (-4.14, 3.47, 0).
            float theta = (1.0f - ((float)i / (POSITION_COUNT * 0.5f))) * Mathf.PI * 2.0f;
            float dirX = Mathf.Sin(theta) * rayLength;
            float dirZ = -Mathf.Cos(theta) * rayLength;
            shadowCameraTransform.localPosition = new Vector3(dirX, cameraHeight, dirZ);
            shadowCameraTransform.localRotation = Quaternion.LookRotation(targetTf.localPosition - shadowCameraTransform.localPosition);

            shadowCamera.targetTexture = shadowTexture;
            // With an empty replacement tag, every object in the culling mask is drawn with the
            // car shadow shader.
            shadowCamera.RenderWithShader(CarShadowShader, string.Empty);

            ShadowTextures[i] = shadowTexture;

            if (UseBlur)
            {
                Texture noBlur = ShadowTextures[i];
                // The blurred texture replaces the raw capture, which is destroyed at once.
                ShadowTextures[i] = blurer.Build(noBlur, SHADOW_TEXTURE_SIZE, SHADOW_TEXTURE_SIZE, Color.clear, Use16BitTexture);
                Object.DestroyImmediate(noBlur);
            }
        }
        //render a empty RT into targetTexture
        RenderTexture emptyRT = new RenderTexture(SHADOW_TEXTURE_SIZE, SHADOW_TEXTURE_SIZE, 0);
        emptyRT.hideFlags = HideFlags.DontSave;
        // This leaves the camera rendering into a throwaway texture rather than the last shadow
        // texture before the camera is destroyed.
        shadowCamera.targetTexture = emptyRT;
        shadowCamera.RenderWithShader(CarShadowShader, string.Empty);
        Object.DestroyImmediate(emptyRT);

        //restore headlights so that lightProjection is visible again
        Invoke("RestoreHeadlights", 1.0f);

        if (shadowCameraGO != null)
        {
            // Application.isEditor is also true in play mode inside the editor, so there the
            // camera is removed immediately. In builds, removal is deferred to the end of the
            // frame.
            if (Application.isEditor)
            {
                GameObject.DestroyImmediate(shadowCameraGO);
            }
            else
            {
                GameObject.Destroy(shadowCameraGO);
            }
            shadowCameraGO = null;
        }

        hasBuiltShadowTextures = true;
    }
}

/// <summary>
/// Blurs a texture in two passes of one material. Pass 0 blurs horizontally into an ARGB32 target.
/// Pass 1 then blurs vertically into ARGB32, or pass 2 into RGB565, which stores no alpha. The
/// final render texture is returned, and the caller owns it.
/// </summary>
public class CarShadowBlur
{
    Material _blurMaterial;

    public Texture Build(Texture source, int imgWidth, int imgHeight, Color ClearColor, bool bUse16BitRT)
    {
        // The active render target is saved here and restored before returning.
        RenderTexture lastRT = RenderTexture.active;
        RenderTexture temp1 = null;
        //pass1: horizontal blur
        temp1 = new RenderTexture(imgWidth, imgHeight, 0, RenderTextureFormat.ARGB32);
        temp1.isPowerOfTwo = true;
        temp1.hideFlags = HideFlags.DontSave;


        Graphics.SetRenderTarget(temp1);
        GL.Clear(true, true, ClearColor);

        GL.PushMatrix();
        GL.Viewport(new Rect(0, 0, imgWidth, imgHeight));
        GL.LoadPixelMatrix(0, imgWidth, 0, imgHeight);

        BlurMaterial.SetPass(0); //horizontal
        BlurMaterial.SetTexture("_MainTex", source);
        // CanvasSize passes the pixel dimensions to the shader for each pass.
        BlurMaterial.SetVector("CanvasSize", new Vector4(imgWidth, imgHeight, 0, 0));

        Graphics.Blit(null/*Texture*/, temp1, BlurMaterial, 0/*shader pass*/);

        RenderTexture temp2 = null;
        if (bUse16BitRT == false)
        {
            temp2 = new RenderTexture(imgWidth, imgHeight, 0, RenderTextureFormat.ARGB32);
            temp2.isPowerOfTwo = true;
            temp2.hideFlags = HideFlags.DontSave;
            Graphics.SetRenderTarget(temp2);
            GL.Clear(true, true, ClearColor);

            BlurMaterial.SetPass(1); //vertical
            BlurMaterial.SetTexture("_MainTex", temp1);
            BlurMaterial.SetVector("CanvasSize", new Vector4(imgWidth, imgHeight, 0, 0));
        }

        else
        {
            temp2 = new RenderTexture(imgWidth, imgHeight, 0, RenderTextureFormat.RGB565);
            temp2.isPowerOfTwo = true;
            temp2.hideFlags = HideFlags.DontSave;
            Graphics.SetRenderTarget(temp2);
            GL.Clear(true, true, ClearColor);

            BlurMaterial.SetPass(2); //vertical
            BlurMaterial.SetTexture("_MainTex", temp1);
            BlurMaterial.SetVector("CanvasSize", new Vector4(imgWidth, imgHeight, 0, 0));
        }

        Graphics.Blit(null/*Texture*/, temp2, BlurMaterial, bUse16BitRT ? 2 : 1/*passNum*/);

        GL.PopMatrix();

        // Only the intermediate texture is destroyed. temp2 goes to the caller, which in CarShadow
        // keeps it in ShadowTextures until DestroyShadowTextures.
        Object.DestroyImmediate(temp1);
        Graphics.SetRenderTarget(null);
        RenderTexture.active = lastRT;
        return temp2;
    }

    /// <summary>
    /// A copy of the resource material is instantiated on first use, one per CarShadowBlur
    /// instance.
    /// </summary>
    Material BlurMaterial
    {
        get {
            if (null == _blurMaterial)
            {
                _blurMaterial = Object.Instantiate(Resources.Load("Shaders/Custom/Effect/ImageBlurMaterial")) as Material;
            }
            return _blurMaterial;
        }
    }
}
