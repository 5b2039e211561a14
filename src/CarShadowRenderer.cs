/*
 * Captures 32 render textures of Car from the Camera child circling at a fixed height. Each frame
 * it puts one of them on Plane's material, chosen from the angle between Car's forward direction
 * and the flattened light direction. Start fills Car, Plane and Camera from children of those
 * names and finds the light object by name. Update calls Validate, then Build, then selects the
 * texture. Because the pitch is fixed, Build captures only on its first call. Camera settings come
 * from the existing Camera component; there is no blur, mirroring or plane positioning.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class CarShadowRenderer : MonoBehaviour {
    private const int DETAIL_LEVEL = 7 ;
	private const int SHADOW_TEXTURE_SIZE = 256 ;			
	private const float DefaultLightPitch = 40.0f ;
	
	public Transform Car ; 
	public Camera Camera ;
	public GameObject Plane ;
	public GameObject DirectionalLight ;		
		
			
    private Shader _CarShadowShader;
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
    
    bool hasBuilt ;
    float pitchInDegree ;
    
    public Texture[] ShadowTextures ;
	
	// Use this for initialization
	void Start () {
		// Resetting the flag here makes the first Update after Start build.
		hasBuilt = false;
		if(DirectionalLight == null){
			DirectionalLight = GameObject.Find("Directional light") ;
		}
		// Children named "Car", "Plane" and "Camera" override inspector values only when found.
		// The light is looked up only when it is unset.
		Transform carTf = transform.FindChild("Car");
		if(carTf!=null){
			Car = carTf;			
		}
		
		Transform pl = transform.FindChild("Plane") ;
		if(pl != null){
			Plane = pl.gameObject ;
		}
		Transform camera = transform.FindChild("Camera");
		if(camera!=null){
			Camera = camera.gameObject.camera ;
		}
	}
	
	public static float AngleBetween(Vector3 v1, Vector3 v2, Vector3 n)
	{
	  // Returns the signed angle from v1 to v2 around n, folded into [0, 360).
	  float angle = Mathf.Atan2(Vector3.Dot(n, Vector3.Cross(v1, v2)),
	                                    Vector3.Dot(v1, v2)) * Mathf.Rad2Deg;
	  if (angle < 0.0f) angle += 360.0f;
	  return angle;
	}
	
	
	
	// Update is called once per frame
	void Update () {
		if(!Validate()){
			return ;
		}
		Build();
		if(Plane!= null && ShadowTextures!=null){
            int indexCount = ShadowTextures.Length;


            Vector3 carForward = (Car.rotation * Vector3.forward).normalized;
            Vector3 lightDir = DirectionalLightRotation * Vector3.forward;
            lightDir.y = 0;
            Vector3 lightDir2 = lightDir.normalized;
            float angle = AngleBetween(carForward, lightDir2, Vector3.up);

            // The +90 shifts the choice by a quarter turn, which is 8 of the 32 textures. For
            // example, 0 degrees gives floor(8) = 8, and 300 degrees gives floor(34.67) = 34,
            // which wraps to 2.
            int textureIndex = (Mathf.FloorToInt((angle + 90) / 360.0f * indexCount)) % ShadowTextures.Length;
			MeshRenderer mrenderer = Plane.GetComponent<MeshRenderer>();
			// Using sharedMaterial avoids Unity creating a per-renderer material copy on each
			// access.
			mrenderer.sharedMaterial.SetTexture("_MainTex", ShadowTextures[textureIndex]);
		}
	}
	void OnDestroy(){
		if(ShadowTextures == null){
			return ;
		}
		for (int i = 0; i < ShadowTextures.Length; i++)
		{
			if (ShadowTextures[i] != null)
			{
				GameObject.Destroy(ShadowTextures[i]);
				ShadowTextures[i] = null;
			}
		}
	}
	/// <summary>
	/// Returns false, and Update does nothing, until Car, Camera and Plane are all set.
	/// </summary>
	bool Validate(){
        if (Car == null || Camera == null || Plane == null )
        {
			return false ;
		}
		return true;
	}
	
    public float DirectionalLightPitch {
        get {
            return DefaultLightPitch ;
        }
    }

    /// <summary>
    /// Unlike CarShadow, the component lookup is repeated on every read rather than cached. It
    /// falls back to identity.
    /// </summary>
    public Quaternion DirectionalLightRotation
    {
        get
        {

            if (DirectionalLight != null)
            {

                TrackDirectionalLight tdl = DirectionalLight.GetComponent<TrackDirectionalLight>();
                if (tdl != null)
                {

                    return tdl.transform.rotation;
                }
            }

            return Quaternion.identity;
        }
    }

	void Build(){
        bool shouldRebuild = false;

        // pitchInDegree starts at 0 and the pitch is fixed at 40, so only the first call passes
        // this check.
        if (Mathf.Abs(DirectionalLightPitch - pitchInDegree) >= 0.1f)
        {
            shouldRebuild = true;
        }
        if (hasBuilt == true && shouldRebuild == false)
        {
            return;
        }

        if (ShadowTextures != null)
        {
            for (int i = 0; i < ShadowTextures.Length; i++)
            {
                if (ShadowTextures[i] != null)
                {
                    GameObject.Destroy(ShadowTextures[i]);
                    ShadowTextures[i] = null;
                }
            }
        }
        
        int indexCount = 32;
        ShadowTextures = new Texture[indexCount];


        float lightPerspective = 2.7f * 2.0f;

        pitchInDegree = DirectionalLightPitch;
        // As in CarShadow, the camera height is about 3.47 and the radius about 4.14 for pitch 40
        // and distance 5.4.
        float cameraHeight = Mathf.Sin(pitchInDegree * Mathf.Deg2Rad) * lightPerspective;
        float rayLength = Mathf.Cos(pitchInDegree * Mathf.Deg2Rad) * lightPerspective;

        for (int i = 0; i < indexCount; i++)
        {
            RenderTexture shadowTexture = new RenderTexture(SHADOW_TEXTURE_SIZE, SHADOW_TEXTURE_SIZE, 0);
            shadowTexture.hideFlags = HideFlags.HideAndDontSave;

            // theta advances 2π / 32 per texture. For i = 8, theta is π/2 and the camera sits at
            // (4.14, 3.47, 0). Unlike CarShadow, z here is +cos.
            float theta = ((float)i / (float)indexCount) * Mathf.PI * 2.0f;
            float dirX = Mathf.Sin(theta) * rayLength;
            float dirZ = Mathf.Cos(theta) * rayLength;
            Transform cameraTF = Camera.transform;
            cameraTF.localPosition = new Vector3(dirX, cameraHeight, dirZ);
            // When Car and Camera are both children of this object, as Start's lookups make them,
            // both local positions share one space.
            cameraTF.localRotation = Quaternion.LookRotation(Car.localPosition - cameraTF.localPosition);

            // After the loop, the camera's target stays set to the last texture.
            Camera.targetTexture = shadowTexture;
            Camera.RenderWithShader(CarShadowShader, string.Empty);



            ShadowTextures[i] = shadowTexture;
        }


        hasBuilt = true;
	}
}
