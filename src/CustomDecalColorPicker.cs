/*
 * Colour picker that samples the pixel of an HSV texture under the user's touch and reports it.
 * CalculateRect must run before touches work: it projects the two corner objects to screen space
 * and derives the screen-to-texture scale. Until then the picking rectangle is empty and no touch
 * matches. Each matching touch that begins or moves sets the preview colour and sends the
 * configured message to target.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CustomDecalColorPicker : MonoBehaviour {
    public bool enable;				// 활성화 여부
    public UITexture hsvSpaceTexture;	// HSV공간을 로딩할 Texture
    public UITexture selectedColorTexture;// 선택된 색상을 표시할 Texture
    public GameObject target;			// SendMessage를 보낼 대상
    public string functionName;			// 색상 변경시 target에 보낼 메시지 명, 파라미터는 Color

    Color selectedColor;
    Camera cam;
    Vector2 originPoint;
    Rect spaceRect;
    public GameObject leftBottom;
    public GameObject rightTop;

    Vector3 leftBottomPos;
    Vector3 rightTopPos;
    bool pressed = false;
    float screenRatio = 1f;

    // Use this for initialization
    void Start() {
        selectedColor = Color.white;

        cam = MainsceneUIManager.GetInstance().uiCamera;
    }

    public void CalculateRect()
    {
        StartCoroutine(ICalculateRect());       
    }

    /// <summary>
    /// Waits half a second before projecting the corners. screenRatio maps screen pixels to the
    /// pixels of a 512-pixel-wide texture: a rect 256 pixels wide gives 2, so a point 100 pixels
    /// right of the left edge samples x 200.
    /// </summary>
    IEnumerator ICalculateRect()
    {
        yield return new WaitForSeconds(.5f);
        leftBottomPos = cam.WorldToScreenPoint(leftBottom.transform.position);
        rightTopPos = cam.WorldToScreenPoint(rightTop.transform.position);
        originPoint = new Vector2(leftBottomPos.x, leftBottomPos.y);
        spaceRect = new Rect(originPoint.x, originPoint.y, rightTopPos.x - leftBottomPos.x, rightTopPos.y - leftBottomPos.y);

        screenRatio = 512f / spaceRect.width;
    }

    void Update() {
        if (!enable) return;

        foreach (Touch t in Input.touches) {
            if (t.phase == TouchPhase.Began || 
                t.phase == TouchPhase.Moved) {
                if (spaceRect.Contains(t.position)) {
                    // The hit test uses the touch position, but the sampled coordinate comes from
                    // Input.mousePosition, and the same ratio scales both axes.
                    Vector2 worldPos = Input.mousePosition;
                    OnChangeColor(GetColor((int)((worldPos.x - leftBottomPos.x) * screenRatio), (int)((worldPos.y - leftBottomPos.y) * screenRatio)));
                }
            }
        }
    }

    /// <summary>
    /// hsvSpaceTexture must hold a readable Texture2D.
    /// </summary>
    Color GetColor(int x, int y) {
        return (hsvSpaceTexture.mainTexture as Texture2D).GetPixel(x, y);
    }

    void OnChangeColor(Color color) {
        selectedColor = color;
        selectedColorTexture.color = color;
        if (target != null && !string.IsNullOrEmpty(functionName)) {
            target.SendMessage(functionName, color);
        }
    }

    /// <summary>
    /// Updates the colour without sending the message to target.
    /// </summary>
    public void SetColor(Color color) {
        selectedColor = color;
        selectedColorTexture.color = color;
    }
}
