/*
 * Lays out a row of filled star sprites and background star sprites: filled stars fill the first
 * numStar slots and background stars the slots from numStar to numBGStar-1. Reposition places
 * sprites side by side, separated by gap, from the left, in reversed index order for RIGHT, or for
 * CENTER shifted so the shown stars sit centred within the full row while background stars are
 * hidden. ExecuteInEditMode makes Start lay out the row in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class StarBar : MonoBehaviour 
{
	
	public enum BAR_ALIGN
	{
		LEFT = 0,
		CENTER,
		RIGHT,
		
		COUNT
	};
		
	// =================
	// wiget array
	public UISprite [] starSpriteArray;
	public UISprite [] starBGSpriteArray;
	
	public BAR_ALIGN barAlign = BAR_ALIGN.LEFT;
	
	// =================
	// status
	public float gap = 0.0f;		// 별과의 간격
	public int numStar = 0;
	private int numBGStar = 0;
	
	public bool repositionNow = false;
	
	// =================
	public void SetNumStar(int _numStar)
	{
		numStar = Mathf.Max(_numStar, 0);
		
		for(int i=0; i<starSpriteArray.Length; ++i)
		{
			starSpriteArray[i].gameObject.SetActive(i<numStar);
		}
	
		for(int i=0; i<starBGSpriteArray.Length; ++i)
		{
			// Each slot shows its filled star or its background, never both; numStar 2 with
			// numBGStar 5 gives filled 0-1 and backgrounds 2-4.
			starBGSpriteArray[i].gameObject.SetActive(i >= numStar && i < numBGStar);
		}
		
		// Only CENTER layout depends on numStar, so other alignments skip the relayout.
		if( barAlign==BAR_ALIGN.CENTER ){
			Reposition(); 
		}
	}
	
	public void SetBGNumStar(int _numBGStar)
	{
		numBGStar = Mathf.Max(_numBGStar, 0);
		SetNumStar(numStar);		
	}

	public void SetDepth(int _depth)
	{
		// Depths count up from _depth, stars first then backgrounds, skipping null entries, so
		// every background depth exceeds every star depth.
		int	baseDepth = _depth;
	
		for(int i=0; i<starSpriteArray.Length; ++i)
		{
			if( starSpriteArray[i]!=null )
				starSpriteArray[i].depth	= baseDepth++;
		}
	
		for(int i=0; i<starBGSpriteArray.Length; ++i)
		{
			if( starBGSpriteArray[i]!=null )
				starBGSpriteArray[i].depth	= baseDepth++;
		}
	}

	public int GetWidth()
	{
		int width 	= 0;
		
		// numStar must not exceed starSpriteArray.Length; widths 20 and 20 with gap 4 and numStar
		// 2 give 44.
		for(int i=0; i<numStar; ++i)
		{
			width +=  starSpriteArray[i].width;
		}
				
		return (int)(width + gap*(numStar-1));
	}
	
	public int GetStarWidth(int index)
	{
		if( index>=0 && index<starSpriteArray.Length )
			return starSpriteArray[index].width;
		
		return 0;
	}
	
	void Start() 
	{
		Reposition();
	}
	
	void Reposition()
	{
		float posX 		= 0;
		float bgPosX 	= 0.0f;
	
		switch(barAlign)
		{
		case BAR_ALIGN.LEFT : 
			
			for(int i=0; i<starSpriteArray.Length; ++i)
			{
				starSpriteArray[i].transform.localPosition 		= new Vector3(posX, 0, 0);			
				posX += starSpriteArray[i].width + gap;
			}
			
			for(int i=0; i<starBGSpriteArray.Length; ++i)
			{
				starBGSpriteArray[i].transform.localPosition 	= new Vector3(bgPosX, 0, 0);			
				bgPosX += starBGSpriteArray[i].width + gap;
			}
						
			break;
			
		case BAR_ALIGN.CENTER : 
			
			posX = GetCenterAlignPosX();
			for(int i=0; i<starSpriteArray.Length; ++i)
			{
				starSpriteArray[i].transform.localPosition 		= new Vector3(posX, 0, 0);
				posX += starSpriteArray[i].width + gap;
			}
			
			for(int i=0; i<starBGSpriteArray.Length; ++i)
			{
				starBGSpriteArray[i].gameObject.SetActive(false);
			}
			
			break;
			
		case BAR_ALIGN.RIGHT : 
			
			// Walks indexes backwards, so the last sprite sits at x 0 and index 0 ends furthest
			// along +x.
			for(int i=starSpriteArray.Length-1; i>=0; --i)
			{
				starSpriteArray[i].transform.localPosition 		= new Vector3(posX, 0, 0);
				posX += starSpriteArray[i].width + gap;
			}
			
			for(int i=starBGSpriteArray.Length-1; i>=0; --i)
			{
				starBGSpriteArray[i].transform.localPosition 	= new Vector3(bgPosX, 0, 0);
				bgPosX += starBGSpriteArray[i].width + gap;
			}	
					
			break;
		}
	}
	
	float GetCenterAlignPosX()
	{
		float posX 		= 0;
		float starPosX 	= 0;

		for(int i=0; i<starSpriteArray.Length; ++i)
		{
			posX += starSpriteArray[i].width + gap;
			if(i<numStar)	
				starPosX += starSpriteArray[i].width + gap;
		}
		
		posX -= gap;
		starPosX -= gap;
				
		// Half the width taken by the unshown stars: five 20-wide stars, gap 4, numStar 3 give
		// full 116, shown 68, start x 24.
		return (posX - starPosX) * 0.5f;
	}
	
}
