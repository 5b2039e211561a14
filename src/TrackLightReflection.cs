using UnityEngine;

/// <summary>
/// Provides basic properties for light mesh renderer to preprocess
/// </summary>
public class TrackLightReflection : MonoBehaviour {
    
    /// <summary>
    /// Gets the distance to the track.
    /// </summary>
    /// <value>The distance.</value>
    public float Distance { get; internal set; }
    
    /// <summary>
    /// Color of the reflection light.
    /// </summary>
    public Color Color = new Color();

    /// <summary>
    /// The brightness of the reflection light.
    /// </summary>
    public float Brightness = 1.0f;

    /// <summary>
    /// Gets the position.
    /// </summary>
    /// <value>The position.</value>
    public Vector3 Position { get; private set; }
    
    /// <summary>
    /// Gets the reflection position.
    /// </summary>
    /// <value>The reflection position.</value>
    public Vector3 ReflectionPosition {
        get {
            // Mirrors the light across the plane y = 0, so the road is assumed to lie at height
            // zero.
            return new Vector3(Position.x, -Position.y, Position.z);
        }
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start() {
        // Position is captured once at Start; moving the light afterwards does not move its
        // reflection.
        Position = transform.position;
    }

    /// <summary>
    /// Processes the track distance change event.
    /// </summary>
    /// <param name="distance">Distance.</param>
    private void SetTrackDistanace(float distance) {
        Distance = distance;
    }
}
