/*
 * Turns a girl's familiarity points into a level and a bar fill, using the three section sizes in
 * her S_GirlInfo, and looks up her scripts by name and level in girlScript. The familiarity
 * methods come in pairs: one reads the player's MyGirlInfo and the other takes the points
 * directly. GetScript maps the player's state to a script level, finds the first matching entry
 * with the lower-bound search in GetScriptMinIndex and gathers the run of equal entries after it.
 * girlScript must therefore be sorted in the order CmpScript defines.
 */
using UnityEngine;
using System.IO;
using System.Xml.Xsl;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;


using StreamReader = System.IO.StreamReader;


public partial class GameData : MetaData
{

    /// <summary>
    /// The new modifier hides a member of the same name inherited from MetaData.
    /// </summary>
    public new enum RESOLUTION_MODE
    {
        FULL,
        HALF,
        QUARTER
    }

    public enum NETWORK_STATE
    {
        NONE,
        WIFI,
        MOBILE
    }

    /// <summary>
    /// Without a player record for the girl, the result is level 1 with an empty bar.
    /// </summary>
    public void CalculateFamiliarity(int girlID, out int familiarityLevel, out float barRate)
    {
        MyGirlInfo gInfo = GetMyGirlInfo(girlID);
        if (gInfo == null)
        {
            familiarityLevel = 1;
            barRate = 0;
        }
        else
        {
            CalculateFamiliarity(girlID, gInfo.Familiarity, out familiarityLevel, out barRate);
        }
    }

    public void CalculateFamiliarity(int girlID, int familiarity, out int familiarityLevel, out float barRate)
    {
        S_GirlInfo gInfo = GetSGirlInfo(girlID);
        if (gInfo == null)
        {
            familiarityLevel = 1;
            barRate = 0;
        }
        else
        {
            // Each of the three sections fills a third of the bar, and level 4 shows the bar full.
            int section = 3;
            float section_rate = (1.0f / section);

            int sectionTotal1 = gInfo.FamiliaritySection1;
            int sectionTotal2 = gInfo.FamiliaritySection1 + gInfo.FamiliaritySection2;
            int sectionTotal3 = gInfo.FamiliaritySection1 + gInfo.FamiliaritySection2 + gInfo.FamiliaritySection3;

            barRate = 1;
            familiarityLevel = 1;

            // With sections of 100, 200 and 300, the thresholds are 100, 300 and 600. 150 points
            // is level 2 with a bar of (50 / 200 + 1) / 3, about 0.42. 600 points or more is level
            // 4 with a bar of 1.
            if (familiarity >= sectionTotal3)
            {
                barRate = 3 * section_rate;
                familiarityLevel = 4;
            }
            else if (familiarity >= sectionTotal2)
            {
                barRate = (((float)(familiarity - sectionTotal2) / gInfo.FamiliaritySection3) + 2) * section_rate;
                familiarityLevel = 3;
            }
            else if (familiarity >= sectionTotal1)
            {
                barRate = (((float)(familiarity - sectionTotal1) / gInfo.FamiliaritySection2) + 1) * section_rate;
                familiarityLevel = 2;
            }
            else if (gInfo.FamiliaritySection1 > 0)
            {
                barRate = ((float)(familiarity) / gInfo.FamiliaritySection1) * section_rate;
            }
            else
            {
                barRate = 1;
            }

        }
    }


    /// <summary>
    /// Uses the same thresholds as CalculateFamiliarity but gives no bar; a missing player record
    /// or missing girl data gives 1.
    /// </summary>
    public int GetFamiliarityLevel(int gid)
    {
        MyGirlInfo gInfo = GetMyGirlInfo(gid);
        if (gInfo == null)
        {
            return 1;
        }
        return GetFamiliarityLevel(gid, gInfo.Familiarity);
    }

    public int GetFamiliarityLevel(int gid, int familiarity)
    {
        S_GirlInfo gInfo = GetSGirlInfo(gid);
        if (gInfo == null)
        {
            return 1;
        }

        int sectionTotal1 = gInfo.FamiliaritySection1;
        int sectionTotal2 = gInfo.FamiliaritySection1 + gInfo.FamiliaritySection2;
        int sectionTotal3 = gInfo.FamiliaritySection1 + gInfo.FamiliaritySection2 + gInfo.FamiliaritySection3;

        if (familiarity >= sectionTotal3)
        {
            return 4;
        }
        else if (familiarity >= sectionTotal2)
        {
            return 3;
        }
        else if (familiarity >= sectionTotal1)
        {
            return 2;
        }

        return 1;
    }

    /// <summary>
    /// Works as the inverse of GetFamiliarityLevel, giving the fewest points that reach level fmlv.
    /// With sections of 100, 200 and 300, level 3 needs 300, and levels below 2 need 0.
    /// </summary>
    public int GetFamiliarityOf(int gid, int fmlv)
    {
        MyGirlInfo gInfo = GetMyGirlInfo(gid);
        S_GirlInfo sGirl = GetSGirlInfo(gid);
        if (fmlv >= 4)
        {
            return sGirl.FamiliaritySection1 + sGirl.FamiliaritySection2 + sGirl.FamiliaritySection3;
        }
        else if (fmlv == 3)
        {
            return sGirl.FamiliaritySection1 + sGirl.FamiliaritySection2;
        }
        else if (fmlv == 2)
        {
            return sGirl.FamiliaritySection1;
        }
        else
        {
            return 0;
        }
    }
    /// <summary>
    /// Returns the level number, 1 to 4, as a float, using the same thresholds as
    /// GetFamiliarityLevel.
    /// </summary>
    public float GetFamiliarityBarRate(int gid)
    {
        MyGirlInfo gInfo = GetMyGirlInfo(gid);
        S_GirlInfo sgInfo = GetSGirlInfo(gid);

        int sectionTotal1 = sgInfo.FamiliaritySection1;
        int sectionTotal2 = sgInfo.FamiliaritySection1 + sgInfo.FamiliaritySection2;
        int sectionTotal3 = sgInfo.FamiliaritySection1 + sgInfo.FamiliaritySection2 + sgInfo.FamiliaritySection3;

        if (gInfo.Familiarity >= sectionTotal3)
        {
            return 4.0f;
        }
        else if (gInfo.Familiarity >= sectionTotal2)
        {
            return 3.0f;
        }
        else if (gInfo.Familiarity >= sectionTotal1)
        {
            return 2.0f;
        }

        return 1.0f;
    }

    /// <summary>
    /// Returns 0 when there is no player record and 1 to 4 for familiarity levels. An expanded
    /// limit replaces the level with 5, or with 6 at the expanded maximum.
    /// </summary>
    public int GetFamiliarityLevelForScript(int girlID)
    {
        MyGirlInfo my = GetMyGirlInfo(girlID);
        if (my != null)
        {
            int fmlv = GetFamiliarityLevel(girlID);
            if (GetIsGirlLimitExpanded(girlID))
            {
                fmlv = GetIsGirlLimitExpandedMax(girlID) ? 6 : 5;
            }

            return fmlv;
        }
        return 0;
    }

    /// <summary>
    /// Returns an empty list when the player has no record for the girl.
    /// </summary>
    public List<S_Script> GetScript(string scriptName, int girlID, bool restrictCheck = false)
    {
        MyGirlInfo my = GetMyGirlInfo(girlID);
        if (my != null)
        {
            int fmlv = GetFamiliarityLevelForScript(girlID);
            return GetScript(scriptName, girlID, fmlv, restrictCheck);
        }

        return new List<S_Script>();
    }

    public List<S_Script> GetScript(string scriptName, int girlID, int familiarityLevel, bool restrictCheck = false)
    {
        List<S_Script> scriptList = new List<S_Script>();

        int findIndex = -1;

        // A negative level matches the name at any level.
        if (familiarityLevel < 0)
        {
            findIndex = GetScriptMinIndex(S_Script.CreateBuilder()
            .SetId(girlID)
            .SetScriptName(scriptName)
            .Build(), XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME);
        }
        else
        {
            findIndex = GetScriptMinIndex(S_Script.CreateBuilder()
                .SetId(girlID)
                .SetScriptName(scriptName)
                .SetFamiliarityLv(familiarityLevel)
                .Build(), XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME_FAMILIARITY);

            // Levels 5 and 6 fall back to level 4 scripts when none are written for them.
            int maxFamiliarity = 4;
            if (findIndex < 0 && familiarityLevel > maxFamiliarity)
            {
                findIndex = GetScriptMinIndex(S_Script.CreateBuilder()
                .SetId(girlID)
                .SetScriptName(scriptName)
                .SetFamiliarityLv(maxFamiliarity)
                .Build(), XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME_FAMILIARITY);
            }
        }

        //restrictCheck - 강제 출력(탈의씬등) 3루프 처리를 위해 호감도 제한 체크를하지 않는다. 강제 출력은 반드시 기본 호감도에 대한 정보만 있어야 한다.
        if (findIndex < 0 && restrictCheck == false)
        {
            // If nothing has matched yet, the first entry for this id and name is taken only when
            // its FamiliarityLv is 0 or below, meaning the script is not tied to a level.
            int nameOnlyIndex = GetScriptMinIndex(S_Script.CreateBuilder()
            .SetId(girlID)
            .SetScriptName(scriptName)
            .Build(), XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME);

            if (nameOnlyIndex >= 0)
            {
                S_Script nameOnlyScript = girlScript.GetScript(nameOnlyIndex);
                if (nameOnlyScript != null)
                {
                    if (nameOnlyScript.FamiliarityLv <= 0)
                    {
                        findIndex = nameOnlyIndex;
                    }
                }
            }
        }


        // Gathers the entries from findIndex onward that compare equal to the first by id, name
        // and level. The sort keeps them adjacent, so the loop ends at the first one that differs.
        if (findIndex >= 0 && findIndex < girlScript.ScriptCount)
        {
            S_Script findScriptValue = girlScript.GetScript(findIndex);

            for (int idx = findIndex; idx < girlScript.ScriptCount; ++idx)
            {
                S_Script script = girlScript.GetScript(idx);

                if (CmpScript(script, findScriptValue, XMLDataLoader.SCRIPT_COMPARE_TYPE.ID_NAME_FAMILIARITY) == 0)
                {
                    scriptList.Add(script);
                    continue;
                }

                break;
            }
        }

        return scriptList;
    }

    /// <summary>
    /// Runs a lower-bound binary search in which high counts the entries still in range from low;
    /// it is not an end index. With entries ordered 1, 2, 2, 3 under CmpScript and a key of 2, it
    /// narrows to low = 1 and returns 1, the first equal entry. It returns -1 when nothing equals
    /// the key, or when girlScript or the key is null.
    /// </summary>
    private int GetScriptMinIndex(S_Script key, XMLDataLoader.SCRIPT_COMPARE_TYPE type)
    {
        if (null == girlScript)
        {
            Instance.PrintTestLog("[GetScriptMinIndex] - girlScript == null");
            return -1;
        }
        if (null == key)
        {
            Instance.PrintTestLog("[GetScriptMinIndex] - key == null");
            return -1;
        }


        S_Script midItem = null;

        int low = 0, mid = 0;

        for (int high = girlScript.ScriptCount; high > 0; )
        {
            int half = high >> 1;
            mid = low + half;

            midItem = girlScript.GetScript(mid);

            int cmp = CmpScript(midItem, key, type);

            if (cmp < 0)
            {
                low = mid;
                ++low;
                // Skips mid and everything before it: of the high entries, half lie before mid, so
                // high - half - 1 remain after it.
                high = high - half - 1;
            }
            else
            {
                high = half;
            }
        }

        // low is now the first entry not below the key, or ScriptCount when every entry is below
        // it.
        if (low < girlScript.ScriptCount && CmpScript(girlScript.GetScript(low), key, type) == 0)
        {
            return low;
        }

        return -1;
    }

    /// <summary>
    /// Pairs a girl id with a link type.
    /// </summary>
    public class GirlDep
    {
        public int girlId;
        public int linkType;
        public GirlDep(int girlId, int linkType)
        {
            this.girlId = girlId;
            this.linkType = linkType;
        }
    }

    private struct RawLog
    {
        public LogType _type;
        public string _condition;
    }
}
