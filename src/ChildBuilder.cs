/*
 * Fills the object with num copies of proto, reset to local identity and named prefix plus a
 * two-digit index, and can destroy all children again.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChildBuilder : MonoBehaviour {

	public GameObject proto;
	public int num = 5;
	public string prefix = "obj";
	
	[ContextMenu ("BuildChildren")]
	public virtual void BuildChildren () {
		for (int i=0;i<num;i++) {
			GameObject go = Instantiate(proto) as GameObject;
			go.transform.parent = this.gameObject.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.transform.localRotation = Quaternion.identity;
			// With the default prefix, i=0 gives obj01.
			go.name = prefix + (i+1).ToString("00");
			go.SetActive(true);
		}
		
		UIGrid grid = GetComponent<UIGrid>();
		if (grid != null) {
			grid.Reposition();
		}
	}
	
	public void CleanChildren () {
		// Children are copied to a list first so destroying them doesn't disturb the transform
		// enumeration.
		List<Transform> tempList = new List<Transform>();
		foreach (Transform child in transform) {
			tempList.Add(child);
		}
		foreach (Transform child in tempList) {
			DestroyImmediate(child.gameObject);
		}
	}
}
