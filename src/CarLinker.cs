/*
 * Editor-only car prefab setup: Start disables the component outside the editor, and its helpers
 * bind headlight children to CarLightBillboard components, add left and right battle light
 * projectors under the Model child, and reassign mirror, number plate and headlight materials by
 * child name.
 */
using UnityEngine;

/** 
 * @file 자동차 연결용 스크립트_에디터내에서만 작동함
 * @date 2014-05-22
 * */
[ExecuteInEditMode]
[AddComponentMenu("Misc/Car Linker")]
public class CarLinker : MonoBehaviour {
	
	public bool LINK = false;
	public bool SAVE = false;

	private float skidmarkWidth = 0.3f;

	private Vector3 battleLightLPosition = Vector3.zero;
	private Quaternion battleLightLRotation = Quaternion.identity;
	private Vector3 battleLightRPosition = Vector3.zero;
	private Quaternion battleLightRRotation = Quaternion.identity;

	/// <summary>
	/// COUNT comes after the real types, so it equals the number of prefab types, 2.
	/// </summary>
	public enum CAR_PREFAB_TYPE{
		SHOWROOM = 0,
		BATTLE,
		COUNT
	};

	void Start()
	{
		if (!Application.isEditor)
		{
			enabled = false;
		}
	}

	void LinkHeadLight()
	{
		// CONTAIN here versus PREFIX in RestoreMaterial means the two methods can pick up
		// different sets of headlight children.
		GameObject[] headlights = Utility.FindChildObjectsByName(this.gameObject, "headlight", Utility.FIND_CHILD_OBJECT_OPTION.CONTAIN);
		CarLightBillboard[] billboards = this.GetComponents<CarLightBillboard>();
		// Billboards are matched to headlights by index, so with more headlights than billboards
		// nothing is linked at all.
		if(headlights.Length > billboards.Length) return;
		
		for(int i=0; i<headlights.Length; i++)
		{
			billboards[i].targetGO = headlights[i];
		}
	}

	void RepositionBattleLightProjector()
	{
		// An existing LIGHT_L child means projectors were already added, so repeat calls don't
		// stack duplicates.
		if(Utility.FindChildObjectByName(gameObject, "LIGHT_L", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL)) return;
		
		GameObject lightProjectorL = Instantiate(ResourceManager.Instance.Load("Effect/LIGHT_L")) as GameObject;
		GameObject lightProjectorR = Instantiate(ResourceManager.Instance.Load("Effect/LIGHT_R")) as GameObject;
		// Stripping the (Clone) suffix leaves the name LIGHT_L that the check above looks for.
		lightProjectorL.name = lightProjectorL.name.Replace("(Clone)", string.Empty);
		lightProjectorR.name = lightProjectorR.name.Replace("(Clone)", string.Empty);
		
		GameObject root = Utility.FindChildObjectByName(gameObject, "Model", Utility.FIND_CHILD_OBJECT_OPTION.EQUAL);
		lightProjectorL.transform.parent = root.transform;
		lightProjectorR.transform.parent = root.transform;
		lightProjectorL.transform.localPosition = battleLightLPosition;
		lightProjectorL.transform.localRotation = battleLightLRotation;
		lightProjectorR.transform.localPosition = battleLightRPosition;
		lightProjectorR.transform.localRotation = battleLightRRotation;
	}

	void RestoreMaterial()
	{
		GameObject mirror = Utility.FindChildObjectByName(gameObject, "mirror", Utility.FIND_CHILD_OBJECT_OPTION.POSTFIX);
		if (mirror != null)
		{
			mirror.renderer.material = ResourceManager.Instance.Load("Materials/mirror") as Material;
		}
		
		GameObject numPlate = Utility.FindChildObjectByName(gameObject, "nplate", Utility.FIND_CHILD_OBJECT_OPTION.POSTFIX);
		if (numPlate != null)
		{
			numPlate.renderer.material = ResourceManager.Instance.Load("Materials/nplate") as Material;
		}
		
		GameObject[] headlights = Utility.FindChildObjectsByName(gameObject, "headlight", Utility.FIND_CHILD_OBJECT_OPTION.PREFIX);
		foreach(GameObject headlight in headlights)
		{
			// Headlights whose names contain 02 get the separate headlight02 material; every other
			// matched headlight gets the default one.
			if (headlight.name.Contains("02"))
			{
				headlight.renderer.material = ResourceManager.Instance.Load("Materials/headlight02") as Material;
			}
			else
			{
				headlight.renderer.material = ResourceManager.Instance.Load("Materials/headlight") as Material;
			}
		}
	}
}
