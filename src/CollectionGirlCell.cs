/*
 * Shows one CG collection tile. SetData stores the entry and whether it is unlocked, and
 * ILoadCellImage loads its CG prefab and fits it into the tile. A click either shows the CG or
 * plays a script, depending on the entry's category. StopLoadCellImage sets a flag that keeps a
 * load still in progress from creating its object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CollectionGirlCell : MonoBehaviour
{
	[SerializeField]
	private UISprite coverSprite = null;

	private GameObject cgObject = null;
	
	private SSCollection ssCollection = null;
	private S_Collection sCollection = null;
	private bool isOpen = false;
	
	private bool stopLoadImage = false;
	

	public void SetData(SSCollection _ssCollection, bool _isOpen, S_Collection _sCollection)
	{
		ssCollection = _ssCollection;
		isOpen = _isOpen;
		sCollection = _sCollection;
		
		coverSprite.enabled = isOpen;	
	}
	public GameObject GetCGObject()
	{
		return cgObject;
	}

	public void StopLoadCellImage()
	{
		stopLoadImage = true;
	}
	public IEnumerator	ILoadCellImage()
	{
		if (isOpen && sCollection != null && sCollection.HasResourcename)
		{
			if (cgObject != null)
			{
				GameObject.Destroy(cgObject);
				cgObject = null;
			}
			Object obj = null;
			// The load runs on ResourceManager, and its callback stores the result in obj, which
			// is read after the wait ends.
			yield return ResourceManager.Instance.StartCoroutine(
				ResourceManager.Instance.ILoadAsync( "Prefabs/Background/CG/" + sCollection.Resourcename,  delegate( Object _obj,  object param) 
				{
					obj = _obj;
				}));
			if (obj != null && !stopLoadImage)
			{
				cgObject = GameObjectBrivavel.Instantiate(obj) as GameObject;
				cgObject.transform.parent = gameObject.transform;
				// Fits a 1280x720 CG inside the cover sprite less 4 units; a 324-wide sprite gives
				// an x scale of 320/1280 = 0.25.
				cgObject.transform.localScale = new Vector3((coverSprite.width - 4) / 1280.0f, (coverSprite.height - 4) / 720.0f, 1.0f);
				cgObject.transform.localPosition = Vector3.zero;
				
				UIWidget[] widgets = cgObject.GetComponentsInChildren<UIWidget>(true);
				foreach(UIWidget widget in widgets)
				{
					widget.depth = 150;
				}
				CommonFunction.SetTweenOn(cgObject, false);
			}
		}
		yield return null;
	}
	
	private IEnumerator RunScript()
	{
		if(sCollection != null && sCollection.HasContentsid)
		{							
			ScriptManager.Instance.SetSwallowTouch(true);
			
			int depthBackup = ScriptManager.Instance.GetDepth();
			// Raises the script depth for the run and restores the saved depth once IsProcessing
			// goes false.
			ScriptManager.Instance.SetDepth(7000);
			ScriptManager.Instance.LoadScript(int.Parse(sCollection.Contentsid), "Date_Event_Cg", -1, true);		
			ScriptManager.Instance.LoadScript("CHANGE", null, "DELETE", null, null, null, 1);
			ScriptManager.Instance.RunScript(true);
			while(ScriptManager.Instance.IsProcessing)
			{
				yield return null;
			}
			ScriptManager.Instance.Reset();			
			ScriptManager.Instance.SetDepth(depthBackup);
		}
	}
	
	private	void	OnClickCell()
	{
		if (isOpen)
		{
			// Category 3 entries show their loaded CG, which is null if no load has finished.
			// Category 2 entries play the script whose id is Contentsid.
			if (sCollection.Category == 3)
			{
				if (ssCollection != null)
				{
					ssCollection.ShowCG(true, cgObject);
				}
			}
			else if (sCollection.Category == 2)
			{
				StartCoroutine(RunScript());
			}
		}
	}
}
