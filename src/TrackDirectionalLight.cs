/*
 * Rotates a light rig: SetYaw turns the whole object about the vertical axis, and SetPitch tilts
 * the light and the lens flare separately, skipping either one if it is unassigned.
 */
using UnityEngine;

public class TrackDirectionalLight : MonoBehaviour {
    public Light directionalLight;
    public LensFlare lensFlare;

    public bool isNightScene { get; set; }

    public void SetYaw(float y) {
        transform.localRotation = Quaternion.Euler(new Vector3(0, y, 0));
    }
    
    public void SetPitch(float lightPitch, float flarePitch) {
        if (directionalLight != null) {
            directionalLight.transform.localRotation = Quaternion.Euler(new Vector3(lightPitch, 0, 0));
        }
        if (lensFlare != null) {
            lensFlare.transform.localRotation = Quaternion.Euler(new Vector3(flarePitch, 0, 0));
        }
    }

}
