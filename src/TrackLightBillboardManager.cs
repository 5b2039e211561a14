/*
 * Rebuilds each tagged billboard under a target into a quad whose corners are all at zero,
 * carrying the rectangle size in its second UV channel, and swaps its material for a shared
 * additive one. The size comes from a BoxCollider when there is one, otherwise from the first two
 * triangles of the existing mesh.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Calculate light billboard rectangle to avoid the transform modifitation by artist
/// </summary>
public class TrackLightBillboardManager {
    private List<Material> cahcedMaterials;

    public TrackLightBillboardManager() {
        cahcedMaterials = new List<Material>();
    }
    
    public void Build(GameObject target) {
        // Every Transform under target is checked, target included; only those tagged Billboard
        // that have both a MeshFilter and a MeshRenderer are rebuilt.
        Transform[] transforms = target.GetComponentsInChildren<Transform>();

        for (int i = 0, imax = transforms.Length; i < imax; i++) {
            Transform t = transforms[i];
            if (t.tag != "Billboard")
                continue;

            MeshFilter mf = t.GetComponent<MeshFilter>();
            MeshRenderer mr = t.GetComponent<MeshRenderer>();
            if (mf == null || mr == null)
                continue;

            Vector2 rectSize;
            BoxCollider collider = t.GetComponent<BoxCollider>();
            if (collider != null) {
                Vector3 cltSize = collider.size;
                Vector3 cltScale = t.transform.localScale;
                // The rectangle is the collider's X and Y size scaled by the local scale; for
                // example, size (1,2) with scale (3,1) gives (3,2).
                rectSize = new Vector2(cltSize.x * cltScale.x, cltSize.y * cltScale.y);
            } else {
                // Take first two groups
                Mesh m = mf.sharedMesh;
                Vector3[] vertices = m.vertices;
                int[] triangles = m.triangles;
                Vector3[] v = new Vector3[6];
                // The first six triangle indices give the corners. A mesh with fewer indices falls
                // back to vertices 0 to 3 as two triangles, which needs at least four vertices.
                if (triangles != null && triangles.Length >= 6) {
                    for (int j = 0; j < v.Length; j++) {
                        v[j] = vertices[triangles[j]];
                    }
                } else {
                    int n = 0;
                    v[n++] = vertices[0];
                    v[n++] = vertices[1];
                    v[n++] = vertices[2];
                    v[n++] = vertices[1];
                    v[n++] = vertices[3];
                    v[n++] = vertices[2];                                        
                }

                // Calculate center
                Vector3 center = Vector3.zero;
                for (int j = 0; j < v.Length; j++) {
                    center += v[j];
                }
                center /= v.Length;

                // Calculate extend
                Vector3 d0 = v[0] - v[1];
                Vector3 d1 = v[0] - v[2];
                d0 = new Vector3(Mathf.Abs(d0.x), Mathf.Abs(d0.y), Mathf.Abs(d0.z));
                d1 = new Vector3(Mathf.Abs(d1.x), Mathf.Abs(d1.y), Mathf.Abs(d1.z));                
                // Each axis takes the larger absolute edge of v0 to v1 and v0 to v2; for example,
                // v0 (0,0,0), v1 (2,0,0) and v2 (0,1,0) give (2,1).
                rectSize = new Vector2(Mathf.Max(d0.x, d1.x),  Mathf.Max(d0.y, d1.y));
            }                

            Mesh m2 = new Mesh();
            m2.hideFlags = HideFlags.HideAndDontSave;
            // All four positions are zero, so RecalculateBounds gives an empty box at the origin;
            // the corner offsets are stored in uv1 instead.
            m2.vertices = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
            m2.triangles = new int[] { 0, 3, 1, 0, 2, 3 };
            m2.uv = new Vector2[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1) };
            m2.RecalculateBounds();

            // Each uv1 entry is its corner's offset from the center, plus or minus half the
            // rectangle, in the same corner order as uv.
            m2.uv1 = new Vector2[] { new Vector3(-0.5f * rectSize.x, -0.5f * rectSize.y),
                               new Vector3(0.5f * rectSize.x, -0.5f * rectSize.y),
                               new Vector3(-0.5f * rectSize.x, 0.5f * rectSize.y),
                               new Vector3(0.5f * rectSize.x, 0.5f * rectSize.y) };           
            mf.sharedMesh = m2;
            mr.sharedMaterial = GetCachedMaterial(mr.sharedMaterial);
        }
    }

    private Material GetCachedMaterial(Material original) {
        for (int i = 0, imax = cahcedMaterials.Count; i < imax; i++) {
            Material m = cahcedMaterials[i];
            // Materials are shared by main texture, so all billboards with the same texture get
            // one BillboardAdditive material; no other property of the original is copied.
            if (m.mainTexture == original.mainTexture) {
                return m;
            }
        }

        Texture t = original.mainTexture;
        Shader s = Shader.Find("Effect/BillboardAdditive");
        Material m1 = new Material(s);
        m1.mainTexture = t;
        cahcedMaterials.Add(m1);
        return m1;
    }
}
