/*
 * Hides uiObject while this cell lies outside the soft-clipped view of its parent UIScrollView and
 * shows it again when it returns. Start computes once, from the cell's local position, its widget
 * bounds and the panel's base clip region widened by buffer, the range of clip offsets along the
 * scroll axis at which the cell overlaps the view. Update compares the panel's current clipOffset
 * with that range each frame.
 */
using UnityEngine;

public class ScrollCellCulling : MonoBehaviour {

	[SerializeField] private GameObject uiObject;
	[SerializeField] private int buffer;

	private UIScrollView parentScrollView;
	private UIPanel parentScrollPanel;

	private int maxValue;
	private int minValue;

	// Use this for initialization
	void Start () {

		parentScrollView = NGUITools.FindInParents<UIScrollView> (transform);

		if (parentScrollView != null) {
			parentScrollPanel = parentScrollView.GetComponent<UIPanel> ();
			if(parentScrollPanel != null){
				Bounds gameObjectBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform);
				if (parentScrollView.movement==UIScrollView.Movement.Vertical) {
					// maxValue is the offset below which the cell sits past the view's top edge,
					// minValue the offset above which it sits past the bottom; cell at y 0, height
					// 100, clip centre 0, height 400, buffer 0 gives -250 and 250.
					maxValue	= (int)(transform.localPosition.y + gameObjectBounds.center.y - (0.5f * gameObjectBounds.size.y) - (parentScrollPanel.baseClipRegion.y + (0.5f * parentScrollPanel.baseClipRegion.w) + buffer));
					minValue	= (int)(transform.localPosition.y + gameObjectBounds.center.y + (0.5f * gameObjectBounds.size.y) - (parentScrollPanel.baseClipRegion.y - (0.5f * parentScrollPanel.baseClipRegion.w) - buffer));
				}
				else if (parentScrollView.movement==UIScrollView.Movement.Horizontal) {
					maxValue	= (int)(transform.localPosition.x + gameObjectBounds.center.x - (0.5f * gameObjectBounds.size.x) - (parentScrollPanel.baseClipRegion.x + (0.5f * parentScrollPanel.baseClipRegion.z) + buffer));
					minValue	= (int)(transform.localPosition.x + gameObjectBounds.center.x + (0.5f * gameObjectBounds.size.x) - (parentScrollPanel.baseClipRegion.x - (0.5f * parentScrollPanel.baseClipRegion.z) - buffer));
				}
			}
		}
	}

	// Update is called once per frame
	void Update () {

		// Culling applies only under soft clipping; the activeSelf checks call SetActive only on a
		// change.
		if (uiObject != null && parentScrollView != null && parentScrollPanel != null && parentScrollPanel.clipping == UIDrawCall.Clipping.SoftClip) {

			// 상하
			if( parentScrollView.movement==UIScrollView.Movement.Vertical ){
				if( parentScrollPanel.clipOffset.y < maxValue || parentScrollPanel.clipOffset.y > minValue){
					if( uiObject.activeSelf ) uiObject.SetActive(false);
				}
				else{
					if( !uiObject.activeSelf ) 
						uiObject.SetActive(true);
				}
			}
			// 좌우
			else if( parentScrollView.movement==UIScrollView.Movement.Horizontal ){
				if( parentScrollPanel.clipOffset.x < maxValue || parentScrollPanel.clipOffset.x > minValue){
					if( uiObject.activeSelf ) uiObject.SetActive(false);
				}
				else{
					if( !uiObject.activeSelf ) 
						uiObject.SetActive(true);
				}
			}
		}

	}
}
