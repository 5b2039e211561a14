/*
 * Each frame, every enabled component of this kind queues its mesh as a shadow volume through
 * Graphics.DrawMesh, using materials held by the ShadowVolumeRenderer that
 * ShadowVolumeRenderer.Instance returns. Update calls DrawShadowMesh. It returns early when there
 * is no mesh, when a sibling IOClod reports Hidden, when the object is more than 200 units from
 * the main camera, or when no renderer exists. Otherwise the renderer's Backend and this object's
 * isSimple flag decide which materials are drawn and how many draws are made, from one to four.
 * All draws use the object's local-to-world matrix and this component's layer.
 */
using UnityEngine;

public class ShadowVolume : MonoBehaviour
{
    [SerializeField]
    protected Mesh shadowMesh;

    [SerializeField]
    protected bool isSimple;

    [SerializeField]
    protected int layer;

    public Mesh ShadowMesh
    {
        get
        {
            return this.shadowMesh;
        }
        set
        {
            this.shadowMesh = value;
        }
    }

    public bool IsSimple
    {
        get
        {
            return this.isSimple;
        }
        set
        {
            this.isSimple = value;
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

    /// <summary>
    /// Graphics.DrawMesh only queues the mesh for the current frame, so this has to run every frame
    /// to keep the volume visible.
    /// </summary>
    protected void DrawShadowMesh()
    {
        if (this.shadowMesh == null)
        {
            return;
        }
        // The IOClod component is optional: the draw is skipped only when one is present and
        // Hidden is true.
        IOClod occlusion = base.GetComponent<IOClod>();
        if (occlusion != null && occlusion.Hidden)
        {
            return;
        }
        // Squared distances are compared, so no square root is needed: 200 * 200 = 40000, so an
        // object 250 units away (62500) is skipped. With no main camera this cull is not applied
        // and the mesh is still drawn.
        float maxDistance = 200f;
        if (Camera.main != null && (base.transform.position - Camera.main.transform.position).sqrMagnitude > maxDistance * maxDistance)
        {
            return;
        }
        // A null result, meaning no renderer in the scene, means there are no materials to draw
        // with.
        ShadowVolumeRenderer shadowVolumeRenderer = ShadowVolumeRenderer.Instance;
        if (shadowVolumeRenderer == null)
        {
            return;
        }
        ShadowVolumeBackend backend = shadowVolumeRenderer.Backend;
        Matrix4x4 matrix = base.transform.localToWorldMatrix;
        // A Backend value that matches none of the branches below draws nothing.
        if (backend == ShadowVolumeBackend.StencilBuffer)
        {
            // A simple volume needs one draw with stencilFrontBack; a non-simple one first adds a
            // stencilBackFrontAlways draw.
            if (this.isSimple)
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilFrontBack, this.layer);
            }
            else
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilBackFrontAlways, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilFrontBack, this.layer);
            }
        }
        else if (backend == ShadowVolumeBackend.StencilBufferNoTwoSided)
        {
            // This backend splits the front and back passes into separate materials, so each pass
            // of the StencilBuffer case becomes two draws.
            if (this.isSimple)
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilFront, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilBack, this.layer);
            }
            else
            {
                // The non-simple case queues the two Always materials (back, then front) before
                // the same front/back pair used by the simple case.
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilBackAlways, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilFrontAlways, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilFront, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.stencilBack, this.layer);
            }
        }
        else if (backend == ShadowVolumeBackend.AlphaChannel)
        {
            // Same structure as StencilBufferNoTwoSided, but with the alpha-channel materials.
            if (this.isSimple)
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaFront, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaBack, this.layer);
            }
            else
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaBackAlways, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaFrontAlways, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaFront, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaBack, this.layer);
            }
        }
        else if (backend == ShadowVolumeBackend.AlphaChannelNoBlendOp)
        {
            // Uses alphaBackNoBlendOp and alphaFrontAlwaysNoBlendOp in place of alphaBack and
            // alphaFrontAlways; alphaFront and alphaBackAlways are shared with AlphaChannel.
            if (this.isSimple)
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaFront, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaBackNoBlendOp, this.layer);
            }
            else
            {
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaBackAlways, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaFrontAlwaysNoBlendOp, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaFront, this.layer);
                Graphics.DrawMesh(this.shadowMesh, matrix, shadowVolumeRenderer.alphaBackNoBlendOp, this.layer);
            }
        }
    }

    public void Update()
    {
        this.DrawShadowMesh();
    }
}
