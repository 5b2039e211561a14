/*
 * Marks a track-side light source. Start caches its world position, forward direction and inverse
 * squared radius. SetTrackDistanace, reached by the decoration builder's broadcast, stores the
 * track distance and rebuilds LightRegions from every child SphereCollider, which the manager
 * copies when the object is registered.
 */
using UnityEngine;
using System.Collections.Generic;

public class TrackDirectionalLightSource : MonoBehaviour {
    private float _InvSqrRadius;

    public Color Color = Color.white;
    public float Distance { get; internal set; }
    public Vector3 Position { get; private set; }
    public Vector3 Direction { get; private set; }
    public float HalfAngle = 45.0f;
    public float Radius = 20.0f;

    public float InvSqrRadius {
        get { return _InvSqrRadius; }
    }

    /// <summary>
    /// Each sphere is treated as a flat circle; the manager tests only x and z. Radius is the
    /// collider's unscaled radius.
    /// </summary>
    public struct CircleLightRegion {
        public Vector3 Center;
        public float Radius;
        public float SqrRadius;
    }

    public List<CircleLightRegion> LightRegions;

    void Start() {
        Position = this.transform.position;
        Direction = this.transform.rotation * new Vector3(0, 0, 1);
        this.gameObject.isStatic = true;
        // Valid only after Start; a Radius of 0 makes it infinite.
        this._InvSqrRadius = 1f / (this.Radius * this.Radius);
    }

    private void LocateLightRegions() {
        LightRegions = new List<CircleLightRegion>();
        // SphereRegions
        SphereCollider[] sphereColliders = this.gameObject.GetComponentsInChildren<SphereCollider>();
        for (int i = 0, n = sphereColliders.Length; i < n; ++i) {
            SphereCollider sphereCollider = sphereColliders[i];
            LightRegions.Add(new CircleLightRegion() {
                Center = sphereCollider.transform.position,
                Radius = sphereCollider.radius,
                SqrRadius = sphereCollider.radius * sphereCollider.radius
            });
        }
    }

    void SetTrackDistanace(float distance) {
        this.Distance = distance;
        LocateLightRegions();
    }
}
