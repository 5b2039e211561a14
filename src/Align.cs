/*
 * Lays out the objects in objectArray in a row along local X, each one followed by its
 * objectWidthArray entry plus gap, with missing widths counted as zero. Start lays the row out
 * once. SetNumObject then shows only the first numObject objects, and it lays the row out again
 * only for CENTER.
 */
using UnityEngine;

[ExecuteInEditMode]
public class Align : MonoBehaviour
{
	public enum ALIGN
	{
		LEFT,
		CENTER,
		RIGHT,
		
		COUNT,
	}
	
	public GameObject[] objectArray;
	public int[] objectWidthArray;
	
	public ALIGN align;
	public float gap;
	
	public int numObject;
	
	public bool repositionNow;
	
	public void SetNumObject(int _numObject)
	{
		// The count is clamped at zero, but SetActive compares against the raw argument, so a
		// negative value also hides every object.
		numObject = Mathf.Max (_numObject, 0);
		for (int i = 0; i < objectArray.Length; i++)
		{
			objectArray[i].SetActive(i < _numObject);			
		}

		if (align == ALIGN.CENTER)
		{
			Reposition();
		}
	}
	
	void Start()
	{
		Reposition();
	}
	
	void Reposition()
	{
		float posX = 0.0f;
		
		switch (align)
		{
			case ALIGN.LEFT:
				for (int i = 0; i < objectArray.Length; i++)
				{
					int width = (i < objectWidthArray.Length) ? objectWidthArray[i] : 0;
					
					objectArray[i].transform.localPosition = new Vector3(posX, 0.0f, 0.0f);
					posX += width + gap;
				}
				break;
				
			case ALIGN.CENTER:
				posX = GetCenterAlignPosX();
				for (int i = 0; i < objectArray.Length; i++)
				{
					int width = (i < objectWidthArray.Length) ? objectWidthArray[i] : 0;
					
					objectArray[i].transform.localPosition = new Vector3(posX, 0.0f, 0.0f);
					posX += width + gap;
				}			
				break;
				
			case ALIGN.RIGHT:
				for (int i = objectArray.Length - 1; i >= 0; i--)
				{
					int width = (i < objectWidthArray.Length) ? objectWidthArray[i] : 0;
					
					objectArray[i].transform.localPosition = new Vector3(posX, 0.0f, 0.0f);
					posX += width + gap;
				}				
				break;
		}
	}
	
	/// <summary>
	/// Returns half the width taken by the hidden objects past numObject, which centres the shown
	/// ones within the full row. With widths 100, 100, 100, gap 10 and numObject 2, total is 320,
	/// on is 210 and the result is 55.
	/// </summary>
	float GetCenterAlignPosX()
	{
		float totalWidth = 0.0f;
		float onWidth = 0.0f;
		
		for (int i = 0; i < objectArray.Length; i++)
		{
			int width = (i < objectWidthArray.Length) ? objectWidthArray[i] : 0;
			
			totalWidth += width + gap;
			if (i < numObject)
			{
				onWidth += width + gap;
			}
		}
		totalWidth -= gap;
		onWidth -= gap;
		
		return (totalWidth - onWidth) * 0.5f;
	}
}
