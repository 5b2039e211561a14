/*
 * Pages through a row of map planes by camera position. SetMapPagePos moves mapCamera along x, and
 * while uiObject is active FixedUpdate turns that x back into a page index, keeping the planes at
 * that index and its two neighbours active. Instance tracks the live component.
 */
using UnityEngine;

public class UI3DMap : MonoBehaviour
{
    [SerializeField] private GameObject uiObject;
    [SerializeField] private Camera mapCamera;

    public GameObject[] mapPlane;

    private int focusIndex;

    private static UI3DMap _instance = null;
    public static UI3DMap Instance
    {
        get { return _instance; }
    }

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    private void FixedUpdate()
    {
        if (uiObject.activeSelf)
        {
            // This inverts SetMapPagePos: page p puts the camera at 895 - 64p, so xPos is 64p and
            // the index is p truncated, for example 2.7 gives 2.
            float xPos = 895f - (mapCamera.transform.localPosition.x);

            int focusIndex_A = (int)(xPos / 64f);

            if (focusIndex != focusIndex_A)
            {
                // The old window is switched off before the new one is switched on, so planes
                // shared by both windows end up active.
                if (focusIndex > 0)
                {
                    mapPlane[focusIndex - 1].SetActive(false);
                }

                mapPlane[focusIndex].SetActive(false);

                if (focusIndex < mapPlane.Length - 1)
                {
                    mapPlane[focusIndex + 1].SetActive(false);
                }

                focusIndex = focusIndex_A;

                if (focusIndex > 0)
                {
                    mapPlane[focusIndex - 1].SetActive(true);
                }

                mapPlane[focusIndex].SetActive(true);

                if (focusIndex < mapPlane.Length - 1)
                {
                    mapPlane[focusIndex + 1].SetActive(true);
                }
            }
        }
    }

    public void Show3DMap(bool showMap)
    {
        if (uiObject != null)
        { 
            uiObject.SetActive(showMap);
        }
    }

    public void SetMapPagePos(float pagePos)
    {
        float xPos = 895f - (64f * pagePos);

        mapCamera.transform.localPosition = new Vector3(xPos, mapCamera.transform.localPosition.y, mapCamera.transform.localPosition.z);
    }
}
