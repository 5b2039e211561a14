/*
 * Fits the camera at Awake, also in edit mode, to a design height-to-width ratio of 9/16.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraResolutionController : MonoBehaviour
{
    float currentDeviceResolution;

    public Camera cam;

    float manualResolution = 9.0f / 16.0f;

    void Awake()
    {
        if (cam == null && GetComponent<Camera>() != null)
        {
            cam = GetComponent<Camera>();
        }

        currentDeviceResolution = (float)Screen.height / (float)Screen.width;

        if (cam.isOrthoGraphic)
        {
            // A 1920x1080 landscape screen gives ratio 0.5625 and size 1; taller screens grow the
            // size proportionally.
            cam.orthographicSize = currentDeviceResolution / manualResolution;
        }
        else
        {
            // A 1080x1920 portrait screen gives ratio 1.778, so vp is 0.316 and the viewport band
            // starts at y 0.342.
            float vp = (manualResolution / currentDeviceResolution);
            cam.rect = new Rect(0, (1.0f - vp)/2, 1, manualResolution / currentDeviceResolution);
        }
    }
}
