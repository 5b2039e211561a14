/*
 * Lays out a row of star sprites for a girl's rarity. Stars at indices below numStar are active,
 * and numGoldStar of them use the gold sprite name. Positions follow barAlign: packed from the
 * left, packed from the last index, centred, or centred on an arc. Refresh applies the serialized
 * values in order: depth, count, colour and then position.
 */
using UnityEngine;

public class GirlRarityBar : MonoBehaviour {
    public enum BAR_ALIGN
    {
        NONE = 0,
        LEFT = 1,
        CENTER = 2,
        RIGHT = 3,
        ROUND_CENTER = 4,

        COUNT = 5
    }


    [SerializeField]
    private UISprite[] starSpriteArray;
    [SerializeField]
    private float gap;
    [SerializeField]
    private float gapY;
    [SerializeField]
    private int numStar;
    [SerializeField]
    private int numGoldStar;
    [SerializeField]
    private int depth;
    /// <summary>
    /// Not read by the code in this class.
    /// </summary>
    private int numBGStar = 0;
    [SerializeField]
    private BAR_ALIGN barAlign = BAR_ALIGN.LEFT;


    /// <summary>
    /// SetNumStar must run before SetStarColor, because RIGHT colouring uses numStar.
    /// </summary>
    [ContextMenu("Refresh")]
    public void Refresh()
	{
        SetDepth(depth);
        SetNumStar(numStar);
        SetStarColor(numGoldStar);
        Reposition();
	}

    /// <summary>
    /// The star count comes from the girl's own rarity, and the gold count from the rarity in her
    /// basic static info. If either info is null, nothing changes.
    /// </summary>
    public void SetData(MyGirlInfo myGirlInfo)
    {
        if (myGirlInfo != null)
        {
            int nStar = myGirlInfo.Rarity;
            S_GirlInfo sGirlInfo = GameData.Instance.GetBasicSGirlInfo(myGirlInfo.Girlid);
            if (sGirlInfo != null)
            {
                SetNumStar(nStar);
                SetStarColor(sGirlInfo.Rarity);
            }
        }
    }

    /// <summary>
    /// Negative counts clamp to 0. Only CENTER and ROUND_CENTER positions depend on numStar, so
    /// only those reposition here.
    /// </summary>
    public void SetNumStar(int _numStar)
    {
        numStar = Mathf.Max(_numStar, 0);

        for (int i = 0; i < starSpriteArray.Length; ++i)
        {
            starSpriteArray[i].gameObject.SetActive(i < numStar);
        }
        if (barAlign == BAR_ALIGN.CENTER || barAlign == BAR_ALIGN.ROUND_CENTER)
            Reposition();
    }

    public void SetStarColor(int _numGoldStar)
    {
        numGoldStar = _numGoldStar;
        switch (barAlign)
        {
            case BAR_ALIGN.LEFT:
			case BAR_ALIGN.CENTER:
			case BAR_ALIGN.ROUND_CENTER:
                {
                    for (int i = 0; i < starSpriteArray.Length; ++i)
                    {
                        starSpriteArray[i].spriteName = (i < numGoldStar) ? "ico_star2" : "ico_star3";
                    }    
                }
                break;
            case BAR_ALIGN.RIGHT:
                {
                    for (int i = 0; i < starSpriteArray.Length; ++i)
                    {
                        // Gold is counted back from the last active star. With numStar 5 and 2
                        // gold, indices 3 and 4 turn gold.
                        starSpriteArray[i].spriteName = ((numStar - 1 - i) < numGoldStar) ? "ico_star2" : "ico_star3";
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Assigns consecutive depths, so with depth 10 and three sprites they get 10, 11 and 12. A
    /// null entry does not use up a number.
    /// </summary>
    public void SetDepth(int _depth)
    {
        for (int i=0; i<starSpriteArray.Length; ++i)
        {
            if (starSpriteArray[i] != null)
            {
                starSpriteArray[i].depth = _depth++;
            }
        }
    }

    /// <summary>
    /// Sums the first numStar widths plus the gaps between them. With numStar 0 the result is minus
    /// gap, truncated.
    /// </summary>
    public int GetWidth()
    {
        int width = 0;
        for (int i = 0; i < numStar; ++i)
        {
            width += starSpriteArray[i].width;
        }
        return (int)(width + gap * (numStar - 1));
    }

    public int GetStarWidth(int index)
    {
        if (index >= 0 && index < starSpriteArray.Length)
        {
            return starSpriteArray[index].width;
        }
        return 0;
    }

	private void Reposition()
    {
        float posX = 0f;
        float posY = 0f;
        switch (barAlign)
        {
            case BAR_ALIGN.LEFT:
                {
                    for (int i = 0; i < starSpriteArray.Length; ++i)
                    {
                        starSpriteArray[i].transform.localPosition = new Vector3(posX, 0f, 0f);
                        posX += starSpriteArray[i].width + gap;
                    }
                }
                break;
            case BAR_ALIGN.CENTER:
                {
                    posX = GetCenterAlignPosX();
                    for (int i = 0; i < starSpriteArray.Length; ++i)
                    {
                        starSpriteArray[i].transform.localPosition = new Vector3(posX, 0f, 0f);
                        posX += starSpriteArray[i].width + gap;
                    }
                }
                break;
            case BAR_ALIGN.RIGHT:
                {
                    // Walks from the last index, so the last sprite sits at x 0 and lower indices
                    // lie further right.
                    for (int i = starSpriteArray.Length - 1; i >= 0; --i)
                    {
                        starSpriteArray[i].transform.localPosition = new Vector3(posX, 0f, 0f);
                        posX += starSpriteArray[i].width + gap;
                    }
                }
                break;
            case BAR_ALIGN.ROUND_CENTER:
                {
                    posX = GetCenterAlignPosX();
                    for (int i = 0; i < starSpriteArray.Length; ++i)
                    {
                        // Drop grows with the square of the floored distance from the middle star.
                        // For numStar 5, indices 0 to 4 get 4, 1, 0, 1 and 4 times gapY. For
                        // numStar 4 the pattern is 1, 0, 0, 1.
                        float center = ((float)numStar - 1f) / 2f;
                        float yTemp = (Mathf.FloorToInt(Mathf.Abs(center - (float)i)));
                        yTemp = Mathf.Pow(yTemp, 2);
                        float posY_tmp = (yTemp * gapY);
                        starSpriteArray[i].transform.localPosition = new Vector3(posX, posY_tmp, 0f);
                        posX += starSpriteArray[i].width + gap;
                    }
                }
                break;
        }
    }
    
    /// <summary>
    /// Offsets the row so the active stars are centred within the span of all sprites. With 5
    /// sprites of width 30, gap 10 and numStar 3, the full span is 190 and the active span is 110,
    /// giving a start of 40.
    /// </summary>
    private float GetCenterAlignPosX()
    {
        float posX = 0f;
        float barWidth = 0f;
        for (int i = 0; i < starSpriteArray.Length; ++i)
        {
            posX += starSpriteArray[i].width + gap;
            if (i < numStar)
            {
                barWidth += starSpriteArray[i].width + gap;
            }
        }
        posX -= gap;
        barWidth -= gap;
        return ((posX - barWidth) * 0.5f);
    }
}
