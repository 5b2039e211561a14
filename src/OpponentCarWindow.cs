/*
 * Renders a snapshot of a car into a Texture2D using its own camera. IRenderCarToTexture loads the
 * car prefab asynchronously, places it at carPosition and applies color, plate and decal from
 * CarInfo. It then renders once into a temporary RenderTexture with the given background color and
 * gray gradient, restores the camera and removes the car. The callback receives the result, or
 * null when carInfo is null or the prefab fails to load. The static Instance is set in Awake and
 * cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class OpponentCarWindow : MonoBehaviour
{
    [SerializeField]
    private Camera opponentCarCamera;
    public Transform carPosition;

    private static OpponentCarWindow _instance = null;
    public static OpponentCarWindow Instance { get { return _instance; } }

    private GameObject opponentCar = null;

    private float bpTopColor;
    private float bpBotColor;

    private float carLoadStartTime = 0.0f;
    private List<string> carModelLoaded = new List<string>();

    void Awake()
    {
        _instance = this;
    }

    void OnDestroy()
    {
        _instance = null;
    }

    public IEnumerator IRenderCarToTexture(CarInfo carInfo, System.Action<Texture2D> callback, int width, int height, Color bgColor, float topColor = 0.0f, float botColor = 0.0f)
    {
        // Removes a car left over from an earlier call before a new one is loaded.
        if (opponentCar != null)
        {
            Destroy(opponentCar);
            opponentCar = null;
        }

        Texture2D outputTexture = null;

        if (carInfo != null)
        {
            bpTopColor = topColor;
            bpBotColor = botColor;

            Object carPrefab = null;
            // Waits for ResourceManager's async load; the lambda stores the loaded object, and if
            // it stays null the render is skipped.
            yield return ResourceManager.Instance.StartCoroutine(ResourceManager.Instance.ILoadAsync(CarInfoExtensionMethods.MainPrefabPath(carInfo), (_obj, param) => carPrefab = _obj));

            if (carPrefab != null)
            {
                opponentCar = GameObjectBrivavel.Instantiate(carPrefab) as GameObject;
                opponentCar.transform.parent = carPosition;
                opponentCar.transform.localScale = Vector3.one;
                opponentCar.transform.localPosition = Vector3.zero;
                opponentCar.transform.localRotation = Quaternion.identity;

                CarColor carColorGO = opponentCar.GetComponent<CarColor>();
                if (carColorGO != null)
                {
                    carColorGO.SetColor(carInfo);

                    // These two calls run only when the car has a CarColor.
                    carColorGO.SetNumPlateText(GameData.Instance.GetCarPlateName(carInfo));
                    carColorGO.SetDecal(carInfo);
                }
                
                // The camera's background color and viewport rect are saved here and restored
                // after the render.
                Color bgColorBackup = opponentCarCamera.backgroundColor;
                opponentCarCamera.backgroundColor = bgColor;
                BackgroundPlane bp = opponentCarCamera.GetComponent<BackgroundPlane>();

                if (null != bp)
                {
                    // topColor and botColor are used as gray levels, so 0.2 makes both top corners
                    // RGB 0.2, 0.2, 0.2 with full alpha.
                    bp.topLeftColor = new Color(bpTopColor, bpTopColor, bpTopColor, 1.0f);
                    bp.topRightColor = new Color(bpTopColor, bpTopColor, bpTopColor, 1.0f);
                    bp.btmLeftColor = new Color(bpBotColor, bpBotColor, bpBotColor, 1.0f);
                    bp.btmRightColor = new Color(bpBotColor, bpBotColor, bpBotColor, 1.0f);
                    bp.setMeshColors();
                }

                Rect rectBackup = opponentCarCamera.rect;
                // A full viewport fills the whole RenderTexture, which has a 24-bit depth buffer
                // and half-float ARGB. targetTexture is cleared right after Render so the camera
                // stops drawing into it.
                opponentCarCamera.rect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
                RenderTexture renderTexture = new RenderTexture(width, height, 24, RenderTextureFormat.ARGBHalf);
                renderTexture.filterMode = FilterMode.Bilinear;
                renderTexture.useMipMap = false;
                opponentCarCamera.targetTexture = renderTexture;
                opponentCarCamera.Render();
                opponentCarCamera.targetTexture = null;

                opponentCarCamera.backgroundColor = bgColorBackup;
                opponentCarCamera.rect = rectBackup;

                // Copies the render into a Texture2D of the requested size, and DestroyImmediate
                // then removes the car at once rather than at the end of the frame.
                outputTexture = CommonFunction.RenderTextureToTexture2D(renderTexture, width, height);

                if (opponentCar != null)
                {
                    DestroyImmediate(opponentCar);
                    opponentCar = null;
                }
            }
        }
        if (callback != null)
            callback(outputTexture);
        yield return null;
    }

    Color IntToColor(int d)
    {
        return new Color(((d >> 16) & 0xFF) / 255.0f, ((d >> 8) & 0xFF) / 255.0f, (d & 0xFF) / 255.0f, 1.0f);
    }

	void CheckSystemUsage (string prefabName)
	{
        if (SystemInfo.systemMemorySize >= 1024)
            return;

        if (carModelLoaded.Count == 0)
            carLoadStartTime = Time.realtimeSinceStartup;

        if (carModelLoaded.IndexOf(prefabName) == -1)
            carModelLoaded.Add(prefabName);

        if (Time.realtimeSinceStartup - carLoadStartTime < 5.0f && carModelLoaded.Count >= 5)
        {
            carLoadStartTime = 0.0f;
            carModelLoaded.Clear();
            Resources.UnloadUnusedAssets();
        }
	}
}
