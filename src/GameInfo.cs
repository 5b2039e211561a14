/*
 * Holds the global screen size and an occlusion-culling switch. Setting UseOcclusionCulling to a
 * new value enables or disables the IOCcam component on the main camera. When enabling, it also
 * turns on every disabled IOClod under the object named BT_Track_01_01.
 */
using UnityEngine;

public static class GameInfo
{
    public class ScreenData
    {    
        public int width;
        public int height;

        public ScreenData()
        {
        }

        public void SetScreenSize(int w, int h)
        {
            width = w;
            height = h;
        }
    }

    public static void SetScreenSize(int w, int h)
    {
        // Each call replaces screenData with a new instance, so any reference held to the old one
        // keeps the old size.
        screenData = new ScreenData();
        screenData.SetScreenSize(w, h);

    }
    public static ScreenData screenData;

    static bool useOcclusionCulling = false;
    public static bool UseOcclusionCulling 
    { 
        get
        {
            return useOcclusionCulling;
        }
        set
        {
            // The flag is stored even when there is no main camera or IOCcam. A later assignment
            // of the same value is then ignored and does not retry the camera update.
            if (value != useOcclusionCulling)
            {
                useOcclusionCulling = value;
                SetOcclusionCullingEnable(useOcclusionCulling);
            }
        }
    }

    static void SetOcclusionCullingEnable(bool enable)
    {
        Camera cam = Camera.main;
        if (cam == null)
            return;

        IOCcam c = cam.GetComponent<IOCcam>();
        if (c == null)
            return;
        c.enabled = enable;

        if (enable)
        {
            //hard coding
            GameObject ob = GameObject.Find("BT_Track_01_01");
            if (ob != null)
            {
                IOClod[] lods = ob.GetComponentsInChildren<IOClod>();
                foreach (IOClod l in lods)
                {
                    if (l.enabled == false)
                    {
                        l.enabled = true;
                    }
                }
            }

        }
       
    }

}
