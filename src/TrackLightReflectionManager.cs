/*
 * Draws one camera-facing reflection quad for each visible light source, rebuilding a single mesh
 * every frame. Initialize must run first: it clears any earlier mesh and material, gathers the
 * TrackLightReflection components under a root sorted by Distance, finds the main camera, and
 * attaches a renderer with its own material copy. Update then keeps the sources that are on screen
 * and no more than 150 units deep, and writes their quads into that mesh.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackLightReflectionManager : MonoBehaviour {
    public float ReflectionWidth = 2.0f;
    public float ReflectionLength = 10.0f;
    /// <summary>
    /// Filled on first use by Instance from the object named LightReflectionManager; Instance
    /// returns null while no such object exists.
    /// </summary>
    private static TrackLightReflectionManager instance;
    private List<TrackLightReflection> reflectionSources;


    public Camera mainCamera;
    /// <summary>
    /// Starts with room for 256 visible sources and grows when more are visible in one frame.
    /// </summary>
    private int[] visibleSourceIndices = new int[256];

    public Mesh reflectionMesh;
    public Material reflectionMaterial;
    
    public static TrackLightReflectionManager Instance {
        get {
            if (instance == null) {            
                if (GameObject.Find("LightReflectionManager")) {
                    instance = GameObject.Find("LightReflectionManager").GetComponent<TrackLightReflectionManager>();
                } else {
                    return null;
                }
            }
            
            return instance;
        }
    }

    private void Start() {
        gameObject.layer = LayerMask.NameToLayer("LightBuffer");
    }

    /// <summary>
    /// Initialize this instance with root.
    /// </summary>
    /// <param name="root">Root.</param>
    public void Initialize(GameObject root) {
        Clear();
           
        TrackLightReflection[] reflections = root.GetComponentsInChildren<TrackLightReflection>();
        reflectionSources = new List<TrackLightReflection>();
        reflectionSources.AddRange(reflections);
        // Sources are ordered by Distance, and Update emits their quads in this order.
        reflectionSources.Sort((src1,src2) => { return src1.Distance.CompareTo(src2.Distance); });
        
        GameObject camera = GameObject.Find("BattlePack/Camera/CameraHolder/MainCamera");
        if (camera != null) {
            mainCamera = camera.GetComponent<Camera>();
        }

        GameObject target = gameObject;

        reflectionMesh = new Mesh();
        reflectionMesh.hideFlags = HideFlags.HideAndDontSave;
        MeshFilter mf = target.AddComponent<MeshFilter>();
        mf.sharedMesh = reflectionMesh;           
        MeshRenderer mr = target.AddComponent<MeshRenderer>();

        Material m = ResourceManager.Instance.Load("Effect/ReflectionLight", null) as Material;
        Utility.ReassignShader(m);
        // The loaded material is copied so that setting it up here does not alter the shared
        // asset; Clear destroys this copy.
        reflectionMaterial = new Material(m);
        reflectionMaterial.hideFlags = HideFlags.HideAndDontSave;
        mr.sharedMaterial = reflectionMaterial;
        mr.castShadows = false;
        mr.receiveShadows = false;
    }

    /// <summary>
    /// Clear this instance.
    /// </summary>
    private void Clear() {
        reflectionSources = null;
        if (reflectionMesh != null) {
            DestroyImmediate(reflectionMesh);
            reflectionMesh = null;
        }

        if (reflectionMaterial != null) {
            DestroyImmediate(reflectionMaterial);
            reflectionMaterial = null;
        }
    }

    
    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update() {
        // Besides a camera, Update needs Initialize to have filled reflectionSources.
        if (mainCamera == null) {
            return;
        }

        Vector3 cameraForward = mainCamera.transform.rotation * new Vector3(0.0f,0.0f,1.0f);
        Vector3 cameraSide = (mainCamera.transform.rotation * new Vector3(1.0f, 0.0f, 0.0f)).normalized;
        int visibleSources = 0;
        
        for (int i = 0,imax=visibleSourceIndices.Length; i < imax; i++) {
            visibleSourceIndices[i] = -1;
        }

        for (int i = 0; i < reflectionSources.Count; i++) {
            TrackLightReflection src = reflectionSources[i];
            // Viewport x and y run from 0 to 1 across the screen and z is the distance in front of
            // the camera, so these tests keep on-screen points no more than 150 units away.
            Vector3 pos = mainCamera.WorldToViewportPoint(src.ReflectionPosition);

            // With camera control, the light may run behind the head of the camera
            if (pos.z < 0 || pos.x < 0 || pos.x > 1 || pos.y < 0 || pos.y > 1)
                continue;

            // Take account of maximum lighting distance
            if (pos.z > 150) {
                continue;
            }

            // When every slot is used the array doubles; for example, the 257th visible source
            // grows it from 256 to 512. It never shrinks.
            if (visibleSources == visibleSourceIndices.Length) {
                System.Array.Resize(ref visibleSourceIndices, visibleSourceIndices.Length * 2);
            }
            visibleSourceIndices[visibleSources++] = i;
        }

        // Each visible source takes four vertices and six indices; with none visible the mesh ends
        // up empty.
        Vector3[] vertices = new Vector3[visibleSources * 4];
        Vector3[] normals = new Vector3[visibleSources * 4];
        Vector2[] uv = new Vector2[visibleSources * 4];
        int[] indices = new int[visibleSources * 6];
        Color[] colors = new Color[visibleSources * 4];

        for (int i = 0; i < visibleSources; i++) {
            TrackLightReflection src = reflectionSources[visibleSourceIndices[i]];
            Vector3 pos = src.ReflectionPosition;
            // The quad is centered ReflectionLength below the mirrored light. It spans 2 ×
            // ReflectionLength vertically and 2 × ReflectionWidth along the camera's right vector;
            // for example, with the defaults and a mirrored y of -5 it runs from y -25 to -5 and
            // is 4 wide.
            Vector3 pos0 = pos + Vector3.down * ReflectionLength;
            vertices[i * 4 + 0] = pos0 - cameraSide * ReflectionWidth - Vector3.up * ReflectionLength;
            vertices[i * 4 + 1] = pos0 + cameraSide * ReflectionWidth - Vector3.up * ReflectionLength;
            vertices[i * 4 + 2] = pos0 + cameraSide * ReflectionWidth + Vector3.up * ReflectionLength;
            vertices[i * 4 + 3] = pos0 - cameraSide * ReflectionWidth + Vector3.up * ReflectionLength;
           
            uv[i * 4 + 0] = new Vector2(0.0f, 0.0f);
            uv[i * 4 + 1] = new Vector2(1.0f, 0.0f);
            uv[i * 4 + 2] = new Vector2(1.0f, 1.0f);
            uv[i * 4 + 3] = new Vector2(0.0f, 1.0f);

            colors[i * 4 + 0] = src.Color;
            colors[i * 4 + 1] = src.Color;
            colors[i * 4 + 2] = src.Color;
            colors[i * 4 + 3] = src.Color;

            int baseIndex = i * 4;
            // Corners run bottom-left, bottom-right, top-right, top-left and are split into
            // triangles 0-1-2 and 0-2-3.
            indices[i * 6 + 0] = baseIndex + 0;
            indices[i * 6 + 1] = baseIndex + 1;
            indices[i * 6 + 2] = baseIndex + 2;
            indices[i * 6 + 3] = baseIndex + 0;
            indices[i * 6 + 4] = baseIndex + 2;
            indices[i * 6 + 5] = baseIndex + 3;
        }
        // Clearing first lets the new vertex array, which may be smaller, be assigned without the
        // old triangles indexing past its end.
        reflectionMesh.Clear();
        reflectionMesh.vertices = vertices;
        reflectionMesh.triangles = indices;
        reflectionMesh.uv = uv;
        reflectionMesh.colors = colors;
    }
}
