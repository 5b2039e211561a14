/*
 * Fills the car detail panel from the car's type record: name, flag, grade stars, performance,
 * four stat gauges and parts slots. It then renders the car image in a coroutine.
 */
using UnityEngine;
using System.Collections;

public class TooltipLinkPopup_CarInfo : MonoBehaviour
{
    [SerializeField] UILabel nameLabel;
    [SerializeField] UISprite[] starSpriteList;
    [SerializeField] UILabel performanceLabel;
    [SerializeField] UISprite flagSprite;
    [SerializeField] UITexture carTexture;

    [SerializeField] UISprite[] stat1GaugeList;
    [SerializeField] UISprite[] stat2GaugeList;
    [SerializeField] UISprite[] stat3GaugeList;
    [SerializeField] UISprite[] stat4GaugeList;

    [SerializeField] UILabel[] statPerformanceList;

    [SerializeField] UISprite[] partsSlotList;


    public void SetData(ItemInfo itemInfo)
    {
        if(itemInfo == null)
        {
            return;
        }

        S_Car sInfo = GameData.Instance.GetCarType(itemInfo.Itemtype);

        nameLabel.text = GameData.Instance.GetCarName(sInfo.Name);
        flagSprite.spriteName = string.Format("flag_{0}",GetFlagName(sInfo));

        for (int i = 0; i < starSpriteList.Length; i++)
        {
            starSpriteList[i].enabled = false;
        }

        // Shows Grade stars centred on zero with a 3-unit gap, so Grade must not exceed the number
        // of star sprites. Example: a star width of 20 and grade 3 give a gap of 23 and x
        // positions -24.5, -1.5 and 21.5.
        int star = sInfo.Grade;
        float posGap = starSpriteList[0].width + 3;
        Vector3 tempVec3 = starSpriteList[0].transform.localPosition;
        tempVec3.x = -(posGap * star * 0.5f) + (starSpriteList[0].width * 0.5f);
        for (int i = 0; i < star; i++)
        {
            starSpriteList[i].enabled = true;
            starSpriteList[i].transform.localPosition = tempVec3;
            tempVec3.x += posGap;
        }

        CarAttributes attrib = sInfo.Attributes;

        performanceLabel.text = CommonFunction.CalculatePerformance(attrib).ToString();

        int maxSpd = attrib.AttribMaxSpd;
        int acc = attrib.AttribAcc;
        int stability = attrib.AttribStability;
        int drift = attrib.AttribDrift;
        // The largest of the four stats sets the scale for every gauge.
        int maxStat = Mathf.Max(Mathf.Max(Mathf.Max(maxSpd,acc),stability),drift);

        statPerformanceList[0].text = maxSpd.ToString();
        statPerformanceList[1].text = acc.ToString();
        statPerformanceList[2].text = stability.ToString();
        statPerformanceList[3].text = drift.ToString();

        // Only the first of the three sprites per gauge is shown, so each gauge list needs at
        // least three entries.
        for (int i = 0; i < 3; i++)
        {
            stat1GaugeList[i].enabled = (i == 0);
            stat2GaugeList[i].enabled = (i == 0);
            stat3GaugeList[i].enabled = (i == 0);
            stat4GaugeList[i].enabled = (i == 0);
        }

        // Each product reduces to stat / maxStat, so the highest stat fills its gauge and the
        // others are relative to it. Example: a speed of 120 with a highest stat of 150 fills 0.8.
        stat1GaugeList[0].fillAmount = (float)attrib.AttribMaxSpd / (float)maxSpd * ((float)maxSpd / (float)maxStat);
        stat2GaugeList[0].fillAmount = (float)attrib.AttribAcc / (float)acc * ((float)acc / (float)maxStat);
        stat3GaugeList[0].fillAmount = (float)attrib.AttribStability / (float)stability * ((float)stability / (float)maxStat);
        stat4GaugeList[0].fillAmount = (float)attrib.AttribDrift / (float)drift * ((float)drift / (float)maxStat);


        // The first slot gets the background sprite and later slots the lock sprite. Only the
        // first Slot entries are enabled, and they are then laid out centred in the same way as
        // the stars.
        for (int i = 0; i < partsSlotList.Length; i++)
        {
            if (i == 0)
            {
                partsSlotList[i].spriteName = "parts_bg_s";
            }
            else
            {
                partsSlotList[i].spriteName = "parts_lock_s";
            }

            partsSlotList[i].enabled = i < sInfo.Slot;
        }

        int slotNum = sInfo.Slot;
        posGap = partsSlotList[0].width + 3;
        tempVec3 = partsSlotList[0].transform.localPosition;
        tempVec3.x = -(posGap * slotNum * 0.5f) + (partsSlotList[0].width * 0.5f);
        for (int i = 0; i < slotNum; i++)
        {
            partsSlotList[i].enabled = true;
            partsSlotList[i].transform.localPosition = tempVec3;
            tempVec3.x += posGap;
        }

        StartCoroutine(LoadData(itemInfo));
    }

    /// <summary>
    /// Renders the car only when the texture is empty, at the widget's width and height. A null
    /// render result leaves the texture unchanged.
    /// </summary>
    public IEnumerator LoadData(ItemInfo itemInfo)
    {
        if (carTexture.mainTexture == null)
        {
            CarInfo info = CarInfo.CreateBuilder().SetCartype(itemInfo.Itemtype).Build();
            yield return StartCoroutine(CarImageManager.Instance.IRenderCarToTexture(info, (Texture tex) =>
            {
                if (tex != null)
                {
                    carTexture.mainTexture = tex;
                }
            }, carTexture.width, carTexture.height, 0.07843137f, 0.49411765f));
        }

        yield return null;
    }

    /// <summary>
    /// Casts the flag number to its enum and uses the enum name, which forms the sprite name
    /// flag_&lt;name&gt;.
    /// </summary>
    string GetFlagName(S_Car sCar)
    {
        return ((S_Car.Types.FlagType)sCar.CarFlag).ToString();
    }
}
