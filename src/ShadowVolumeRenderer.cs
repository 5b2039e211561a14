/*
 * Holds the materials and backend choice read by every ShadowVolume, reached through a static
 * Instance that is looked up lazily. For the two stencil backends it also draws a quad each frame,
 * first with stencilClear and then with stencilInterpolate. Start clears the cached instance and
 * builds the quad if none is assigned, and OnDestroy destroys the quad mesh. Because of
 * ExecuteInEditMode, this also runs in the editor.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class ShadowVolumeRenderer : MonoBehaviour
{
    /// <summary>
    /// stencilClear and stencilInterpolate are used only by DrawQuadMesh; the remaining materials
    /// are read by ShadowVolume.DrawShadowMesh according to the backend.
    /// </summary>
    public Material stencilClear;

    public Material stencilInterpolate;

    public Material stencilBackFrontAlways;

    public Material stencilFrontBack;

    public Material stencilBackAlways;

    public Material stencilFrontAlways;

    public Material stencilFront;

    public Material stencilBack;

    public Material alphaBackAlways;

    public Material alphaFrontAlways;

    public Material alphaFront;

    public Material alphaBack;

    public Material alphaFrontAlwaysNoBlendOp;

    public Material alphaBackNoBlendOp;

    /// <summary>
    /// Read by each ShadowVolume through Backend; it also decides whether DrawQuadMesh draws
    /// anything.
    /// </summary>
    [SerializeField]
    protected ShadowVolumeBackend backend;

    [SerializeField]
    protected int layer;

    /// <summary>
    /// If assigned in the inspector, CreateQuadMesh keeps this mesh; OnDestroy destroys it in
    /// either case.
    /// </summary>
    [SerializeField]
    protected Mesh quadMesh;

    /// <summary>
    /// Cached until ResetInstance clears it; a destroyed renderer also compares equal to null under
    /// Unity's object comparison, which triggers a new search.
    /// </summary>
    protected static ShadowVolumeRenderer instance;

    public static void ResetInstance()
    {
        ShadowVolumeRenderer.instance = null;
    }

    public static ShadowVolumeRenderer Instance
    {
        get
        {
            if (ShadowVolumeRenderer.instance == null)
            {
                // FindObjectOfType returns one active object of the type, or null when there is
                // none.
                ShadowVolumeRenderer.instance = (ShadowVolumeRenderer)UnityEngine.Object.FindObjectOfType(typeof(ShadowVolumeRenderer));
            }
            return ShadowVolumeRenderer.instance;
        }
    }

    public ShadowVolumeBackend Backend
    {
        get
        {
            return this.backend;
        }
        set
        {
            this.backend = value;
        }
    }

    public int Layer
    {
        get
        {
            return this.layer;
        }
        set
        {
            this.layer = value;
        }
    }

    protected void CreateQuadMesh()
    {
        if (this.quadMesh == null)
        {
            // Corners span -1 to 1 in X and Y at Z = 0, giving a 2 by 2 quad centred on the
            // origin.
            Vector3[] vertices = new Vector3[]
            {
                new Vector3(-1f, 1f, 0f),
                new Vector3(1f, 1f, 0f),
                new Vector3(-1f, -1f, 0f),
                new Vector3(1f, -1f, 0f)
            };
            // Two triangles, 0-1-2 and 2-1-3, share the 1-2 diagonal and together cover the quad.
            int[] triangles = new int[]
            {
                0,
                1,
                2,
                2,
                1,
                3
            };
            this.quadMesh = new Mesh
            {
                name = "Quad Mesh",
                vertices = vertices,
                triangles = triangles,
                bounds = new Bounds(Vector3.zero, Vector3.one * float.MaxValue)
            };
        }
    }

    protected void DrawQuadMesh()
    {
        if (this.quadMesh == null)
        {
            return;
        }
        // The alpha backends draw no quad at all.
        if (this.backend == ShadowVolumeBackend.StencilBuffer || this.backend == ShadowVolumeBackend.StencilBufferNoTwoSided)
        {
            Graphics.DrawMesh(this.quadMesh, Vector3.zero, Quaternion.identity, this.stencilClear, this.layer);
            Graphics.DrawMesh(this.quadMesh, Vector3.zero, Quaternion.identity, this.stencilInterpolate, this.layer);
        }
    }

    public void Start()
    {
        // Clearing the cache makes the next Instance access search the scene again instead of
        // returning an earlier object.
        ShadowVolumeRenderer.ResetInstance();
        this.CreateQuadMesh();
    }

    public void Update()
    {
        this.DrawQuadMesh();
    }

    public void OnDestroy()
    {
        UnityEngine.Object.DestroyImmediate(this.quadMesh);
    }
}
