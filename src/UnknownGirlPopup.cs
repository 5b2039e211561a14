/*
 * Shows a character rendered to a texture, with a magnifying lens that follows touch. SetPopup
 * runs a coroutine that builds the UIGirl off-screen and moves girlObject so the face centre lands
 * on faceCenterPos. It then renders the whole character once into girlTexture, sets a mask on the
 * builder, and renders the lens region. Touch handlers only record a position and raise a flag;
 * Update consumes the flag, keeps the lens outside a circle around the face, and re-renders.
 * OnClickClose destroys the character and the lens texture.
 */
using UnityEngine;
using System.Collections;

public class UnknownGirlPopup : Popup
{		
	[SerializeField]
	private UITexture girlTexture, magnifyingTexture;
	[SerializeField]
	private GameObject girlObject, magnifyingObject;
	[SerializeField]
	private Texture maskTexture;
	
	// origin
	private UIGirl uiGirl = null;
	private Brivavel.GirlImageBuilder builder = null;
	private int girlWidth, girlHeight;
	private Vector3 faceCenterPosInGirlObject;
	
	// customize
	private Vector3 faceCenterPos = new Vector3(-350.0f, 0.0f, 0.0f);
	private float faceDist = 90.0f;
	/// <summary>
	/// Filled at the start of ISetPopup and compared with squared distances in Update, which avoids
	/// a square root per frame.
	/// </summary>
	private float faceDistSquare;
	
	private bool magnifyingObjectChanged = false;
	private Vector2 touchPos = Vector2.zero;
	
	public void SetPopup(int girlID)
	{
		StartCoroutine(ISetPopup(girlID));
	}
	
	private IEnumerator ISetPopup(int girlID)
	{
		faceDistSquare = faceDist * faceDist;
		yield return ResourceManager.Instance.StartCoroutine(UIGirl.IMakeUIGirl(girlID, null, null, transform, false, false, (UIGirl _uiGirl) => {
			uiGirl = _uiGirl;
			if(uiGirl)
			{
				// Parked far off to the side so the live widget stays out of view while it is used
				// only as a render source.
				uiGirl.transform.localPosition = new Vector3(10000.0f, 0.0f, 0.0f);
				
				uiGirl.SetFace(UIGirl.Face.Happy);
				uiGirl.UnsetAllAccessory();			
				Bounds boundary = NGUIMath.CalculateRelativeWidgetBounds(uiGirl.scrollView.gameObject.transform, uiGirl.scrollView.gameObject.transform);
				girlWidth = (int)boundary.size.x; 
				girlHeight = (int)boundary.size.y;
				
				// set girl position
				UITexture faceUITexture = uiGirl.face[3];
				if(faceUITexture != null)
				{
					// Treats the face widget's local position as its top-left corner, adding half
					// the width and subtracting half the height to reach its centre.
					Vector3 faceCenterPosInCurrentGirlObject = new Vector3(faceUITexture.transform.localPosition.x + faceUITexture.width * 0.5f, faceUITexture.transform.localPosition.y - faceUITexture.height * 0.5f, 0.0f);
					Vector3 faceCenterPosInCurrenPopup = transform.InverseTransformPoint(girlObject.transform.TransformPoint(faceCenterPosInCurrentGirlObject));
					// Shifts girlObject so the face centre lands on faceCenterPos. The same point
					// is then stored in girlObject space for the distance test in Update.
					girlObject.transform.localPosition = faceCenterPos - faceCenterPosInCurrenPopup;
					faceCenterPosInGirlObject = girlObject.transform.InverseTransformPoint(transform.TransformPoint(faceCenterPos));
				}
			}
		}));
		
		builder = new Brivavel.GirlImageBuilder();
		// Renders the full character at offset zero, using the bounds measured in the callback,
		// which ran before this line.
		RenderTexture girlRenderTexture = builder.Build(uiGirl, girlWidth, girlHeight, new Vector2(0,0));
		Texture2D texture = CommonFunction.RenderTextureToTexture2D(girlRenderTexture, girlWidth, girlHeight);
		
		girlTexture.mainTexture = texture;
		girlTexture.MakePixelPerfect();

		// The mask is set only after the full render, so it affects only the later lens renders.
		builder.SetMask(maskTexture);
		
		// The lens starts at the popup origin, converted into girlObject's local space.
		magnifyingObject.transform.localPosition = girlObject.transform.InverseTransformPoint(transform.TransformPoint(Vector3.zero));
		SetMagnifyingTexture();
		
		yield return null;
	}
	
	private void SetMagnifyingTexture()
	{
		// The y value is negated before it is passed as the render offset for the lens-sized
		// capture.
		Vector2 renderPos = new Vector2(magnifyingObject.transform.localPosition.x, -magnifyingObject.transform.localPosition.y);
		RenderTexture magnifyingRenderTexture = builder.Build(uiGirl, magnifyingTexture.width, magnifyingTexture.height, renderPos);
		
		// The old lens texture is destroyed after the swap, so repeated re-renders do not pile up.
		Texture texture = magnifyingTexture.mainTexture;
		magnifyingTexture.mainTexture = magnifyingRenderTexture;
		if(texture != null)
		{
			Destroy(texture);
		}
	}
	
	private void Update()
	{
		if(magnifyingObjectChanged)
		{
			magnifyingObjectChanged = false;

			float screenWidth = Screen.width;
			// Height is derived from width using 9/16, i.e. a 16:9 screen. At a width of 1920 the
			// height is 1080, and a touch at (960, 540) maps to (0, 0) in the 1280x720 space.
			float screenHeight = Screen.width * 0.5625f;
			Vector2 touchPosRelativeMidPos = new Vector2((touchPos.x * (1280.0f / screenWidth)) - 640.0f, (touchPos.y * (720.0f / screenHeight)) - 360.0f);
			
			// The lens sits 200 units left of the touch point.
			Vector3 magnifyingObjectTempPos = new Vector3(touchPosRelativeMidPos.x - 200.0f, touchPosRelativeMidPos.y, 0.0f);
			magnifyingObjectTempPos = girlObject.transform.InverseTransformPoint(transform.TransformPoint(magnifyingObjectTempPos));
			
			Vector3 offset = magnifyingObjectTempPos - faceCenterPosInGirlObject;
			float distSquare = offset.sqrMagnitude;
			// A lens inside faceDist of the face is pushed out to the circle's edge along the same
			// direction. An offset of (30, 40), length 50, becomes (54, 72). A zero offset
			// normalizes to zero, so the lens stays on the centre.
			if(faceDistSquare > distSquare)
			{
				magnifyingObjectTempPos = faceCenterPosInGirlObject + offset.normalized * faceDist;
			}
			
			magnifyingObject.transform.localPosition = magnifyingObjectTempPos;

			SetMagnifyingTexture();
		}
	}
	
	private void OnPress (bool isPressed)
	{
		if(isPressed)
					SetTouchPos();
	}
	
	private void OnDrag (Vector2 delta)
	{
			SetTouchPos();
	}
	
	private void SetTouchPos()
	{
		// Only marks the change. Rendering waits for Update, so several drag events in one frame
		// cause a single render.
		magnifyingObjectChanged = true;
		touchPos = UICamera.currentTouch.pos;
	}
	
	private void OnClickClose()
	{
		if(uiGirl != null)
		{
			Destroy(uiGirl.gameObject);
			uiGirl = null;
		}
		
		if(magnifyingTexture.mainTexture != null)
		{
			Destroy(magnifyingTexture.mainTexture);
		}
		
		Close();
	}
}
