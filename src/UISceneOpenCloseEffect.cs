/*
 * Slides and fades UI objects in or out, grouped by the screen side they come from. OpenEffect and
 * CloseEffect restart one coroutine. On its first run per component, that coroutine stores every
 * object's local position. It then passes each side's array to SetEffect, which starts a position
 * tween and an alpha tween on each object. Callers poll EndEffect to learn when the coroutine has
 * finished its wait.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UISceneOpenCloseEffect : MonoBehaviour
{
	[SerializeField]
    private GameObject[] leftObjectList;
	[SerializeField]
	private GameObject[] rightObjectList;
	[SerializeField]
	private GameObject[] topObjectList;
	[SerializeField]
	private GameObject[] bottomObjectList;

	[SerializeField]
	private float openDuration = 0.3f;
	[SerializeField]
	private float closeDuration = 0.2f;

	[SerializeField]
	private float leftMoveOffset;
	[SerializeField]
	private float rightMoveOffset;
	[SerializeField]
	private float topMoveOffset;
	[SerializeField]
	private float bottomMoveOffset;

	private List<GameObject> objectAllList;
	private List<Vector3> posAllList;

	private bool bInit;
	private bool bEnd;

	void Start () 
	{
	}

	public bool EndEffect()
	{
		return bEnd;
	}

	public void OpenEffect()
	{
		StopCoroutine("IOpenCloseEffect");
		StartCoroutine("IOpenCloseEffect", true);
	}

	public void CloseEffect()
	{
		StopCoroutine("IOpenCloseEffect");
		StartCoroutine("IOpenCloseEffect", false);
	}

	IEnumerator IOpenCloseEffect(bool bOpen)
	{
		bEnd = false;

		// Any value other than ON skips the animation and reports it finished at once.
		string vStr = GameData.Instance.GetVConstStr("EnableUISceneOpenCloseEffect", "ON");
        if(vStr.Equals("ON") == false)
        {
			bEnd = true;
		}
		else
		{
			if(bInit == false)
			{
				// Filled once in the order left, right, top, bottom; posAllList keeps each
				// object's position at the same index, and every later open puts objects back
				// there.
				objectAllList = new List<GameObject>();
				objectAllList.AddRange(leftObjectList);
				objectAllList.AddRange(rightObjectList);
				objectAllList.AddRange(topObjectList);
				objectAllList.AddRange(bottomObjectList);

				posAllList = new List<Vector3>();

				for(int i=0; i<objectAllList.Count; ++i)
				{
					GameObject obj = objectAllList[i];

					// A UIWidget is added where missing so the alpha reset below and the alpha
					// tween have a widget to act on.
					if(obj.GetComponent<UIWidget>() == null)
					{
						obj.AddComponent<UIWidget>();
					}

					posAllList.Add(obj.transform.localPosition);
				}

				bInit = true;
			}

			if(bOpen)
			{
                for(int i=0; i<objectAllList.Count; ++i)
                {
                    GameObject obj = objectAllList[i];

					obj.GetComponent<UIWidget>().alpha = 0f;
					// Objects are hidden and parked far away for 0.4 s, then set back on their
					// stored spots before sliding in.
					obj.transform.localPosition = new Vector3(9999.9f, 9999.9f, 0f);
				}

                yield return new WaitForSeconds(0.4f);

                for(int i=0; i<objectAllList.Count; ++i)
                {
                    objectAllList[i].transform.localPosition = posAllList[i];
                }
			}

			SetEffect(leftObjectList, Vector3.left * leftMoveOffset, bOpen);
            SetEffect(rightObjectList, Vector3.right * rightMoveOffset, bOpen);
            SetEffect(topObjectList, Vector3.up * topMoveOffset, bOpen);
            SetEffect(bottomObjectList, Vector3.down * bottomMoveOffset, bOpen);

			// bEnd follows the base duration, so the randomized tweens may still be running when
			// it turns true.
			yield return new WaitForSeconds((bOpen == true ? openDuration : closeDuration));

			bEnd = true;
        }
	}

	private void SetEffect(GameObject[] objectList, Vector3 offset, bool bOpen)
	{
		UITweener.Method method = (bOpen == true ? UITweener.Method.EaseOut : UITweener.Method.EaseIn);
		float duration = (bOpen == true ? openDuration : closeDuration);
		float from = (bOpen == true ? 0f : 1f);
		float to = (bOpen == true ? 1f : 0f);

		for(int i=0; i<objectList.Length; ++i)
		{
			GameObject obj = objectList[i];

			Vector3 toPos;
			// Opening shifts the object out by offset and tweens it home; closing tweens it from
			// where it is out by offset, so a leftMoveOffset of 50 moves a left object 50 units
			// further left.
			if(bOpen == true)
			{
				toPos = obj.transform.localPosition;
				obj.transform.localPosition += offset;
			}
			else
			{
				toPos = obj.transform.localPosition + offset;
			}

			// For example, openDuration 0.3 gives each object 0.3 to 0.45 s of movement, and the
			// fade takes 1.5 times that.
			float d = duration * Random.Range(1f, 1.5f);
			TweenPosition.Begin(obj, d, toPos).method = method;

			TweenAlpha alpha = TweenAlpha.Begin(obj, d * 1.5f, to);
			alpha.method = method;
			alpha.from = from;
		}
	}
}
