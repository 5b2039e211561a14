/*
 * Attaches a ShadowVolume to game objects and fills it with a shadow mesh derived from the
 * object's MeshFilter mesh, caching one result per source mesh.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Brivavel
{
    class SVBuilder
    {
        /// <summary>
        /// Keyed by source mesh, so objects that share a mesh reuse one computed shadow mesh.
        /// </summary>
        Dictionary<Mesh, Mesh> shadowMeshCache;

        public SVBuilder()
        {
            shadowMeshCache = new Dictionary<Mesh, Mesh>();
        }

        Mesh CreateShadowMesh(Mesh originalMesh)
        {
            Mesh shadowMesh = null;
            if (!shadowMeshCache.TryGetValue(originalMesh, out shadowMesh))
            {
                shadowMesh = ShadowMeshCreator.CalculateShadowMesh(originalMesh, 0f);
                shadowMeshCache.Add(originalMesh, shadowMesh);
            }
            return shadowMesh;
        }
        public bool CreateShadowVolume(GameObject go)
        {
            ShadowVolume volume = go.GetComponent<ShadowVolume>();
            if (volume == null)
                volume = go.AddComponent<ShadowVolume>();
            volume.IsSimple = false;
            volume.Layer = LayerMask.NameToLayer("Default");
            MeshFilter meshFiler = go.GetComponent<MeshFilter>();
            // Without a MeshFilter the volume is destroyed and false is returned, even when that
            // ShadowVolume existed before the call.
            if (meshFiler == null)
            {
                GameObject.DestroyImmediate(volume);
                return false;
            }
            volume.ShadowMesh = CreateShadowMesh(meshFiler.sharedMesh);
            return true;
        }
    }
}
