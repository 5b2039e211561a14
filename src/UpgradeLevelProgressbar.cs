/*
 * Animates an experience bar for a car's upgrade level, with a second bar for gained experience
 * and labels for the current and reached level. SetData restarts the UpdateProgressbar coroutine.
 * That coroutine rebuilds a cumulative experience table for the car's grade, picks a start and end
 * total, and reports two performance values. It then eases the bars between the two totals through
 * FillProgressbar. The totals and the saved car fields persist between calls, with -1 meaning not
 * yet known.
 */
using UnityEngine;
using System.Collections;

public class UpgradeLevelProgressbar : MonoBehaviour 
{
    //! variable
	[SerializeField]
	private UILabel				currLevelLabel;				// 현재 레벨
	[SerializeField]
	private UILabel				nextLevelLabel;				// 증가한 레벨
	[SerializeField]
	private UISprite			arrowSprite;				// 화살표 아이콘
    [SerializeField]
    private UISprite            expSprite;
    [SerializeField]
    private UISprite            bonusExpSprite;

	[SerializeField]
	private SSMyGarage			myGarageScript;				// 차고 스크립트. [예] UpgradeShowroom에 UpgradeLevelProgressbar가 그대로 사용됨

	private	int fromAccumExp	= -1;
    private int toAccumExp		= -1;
	/// <summary>
	/// Entry i is the experience needed to finish level i, starting from 0; level costs of 100 and
	/// 200 give [0, 100, 300]. The array size allows maxUpgradeLevel up to 10.
	/// </summary>
	private int[] accumExpTable	= new int[11];

	private int saveCarID		= -1;
	private int saveCarExp		= -1;
	private int saveCarUpgradeLevel	= -1;

    //! function
    int GetExpMin(int level)
    { return accumExpTable[level - 1]; }
    /// <summary>
    /// GetExpMin and GetExpMax give a level's lower and upper cumulative bounds, so level must be
    /// at least 1.
    /// </summary>
    int GetExpMax(int level)
    { return accumExpTable[level]; }
    int GetLevel(int exp)
    {
		// Experience at or beyond the last threshold is reported as the maximum level.
		int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel", 0, 0.0);
        // Returns the first level whose upper bound exceeds exp; with the table above, 99 gives
        // level 1 and 150 gives level 2.
        for(int i = 1; i <= maxUpgradeLevel; ++i)
        { if( exp < accumExpTable[i] ) return i; }
        return maxUpgradeLevel;
    }

	public void InitCarInfo()
	{
		saveCarID = -1;
		saveCarExp = -1;
		saveCarUpgradeLevel = -1;
	}

    private bool IsNeedInitCarInfo(CarInfo carInfo)
    {
		// True when the car differs in id, experience or level from the snapshot that
		// UpdateProgressbar saved.
		return saveCarID != carInfo.Carid ||
				saveCarExp != carInfo.CarExp ||
				saveCarUpgradeLevel != carInfo.UpgradeLevel;
    }

	public void SetData(CarInfo oldCarInfo, CarInfo newCarInfo, int bonus, int _currCarPerformance, CarUpgradeInfo carUpgradeInfo)
    {
        if(IsNeedInitCarInfo(oldCarInfo) == true)
        {
            // The reset hides the gained-experience elements and clears both totals, so the next
            // run recomputes them.
            StopAllCoroutines();

            nextLevelLabel.enabled = false;
            expSprite.enabled = true;
            bonusExpSprite.enabled = false;
            arrowSprite.enabled = false;

            fromAccumExp = -1;
            toAccumExp = -1;
        }

        StopAllCoroutines();
		StartCoroutine(UpdateProgressbar(oldCarInfo, newCarInfo, bonus, _currCarPerformance, carUpgradeInfo));
    }

	private IEnumerator UpdateProgressbar(CarInfo oldCarInfo, CarInfo newCarInfo, int bonus, int _currCarPerformance, CarUpgradeInfo carUpgradeInfo)
	{
		int grade = GameData.Instance.GetCarType(oldCarInfo.Cartype).Grade;
		int maxUpgradeLevel = (int)GameData.Instance.GetVConst("maxUpgradeLevel", 0, 0.0);

		int oldUpgradeLevel = oldCarInfo.UpgradeLevel;
		int oldExp = oldCarInfo.CarExp;

		S_CarLevel oldLevel = GameData.Instance.GetSCarLevel(grade, oldUpgradeLevel);

		currLevelLabel.text = "Lv " + oldUpgradeLevel;

		accumExpTable[0] = 0;
		for(int i=1; i<=maxUpgradeLevel; ++i)
		{
			S_CarLevel level = GameData.Instance.GetSCarLevel(grade, i);
			accumExpTable[i] = accumExpTable[i - 1] + level.CarExp;
		}

		int newUpgradeLevel = (newCarInfo != null ? newCarInfo.UpgradeLevel : oldUpgradeLevel);
		S_CarLevel newLevel = (newCarInfo != null ? GameData.Instance.GetSCarLevel(grade, newUpgradeLevel) : oldLevel);
		int newExp = (newCarInfo != null ? newCarInfo.CarExp : oldExp);

		int expStart = 0;
		int expEnd = 0;

		if(newCarInfo != null)
		{
			nextLevelLabel.text = "Lv " + newLevel.Level;

			// The first result after a reset animates from the stored start total. Later results
			// continue from the last target, and the max keeps the highest target reached for the
			// bonus bar.
			if(toAccumExp == -1)
			{
				toAccumExp = GetExpMin(newUpgradeLevel) + newExp;

				expStart = fromAccumExp;
				expEnd = toAccumExp;
			}
			else
			{
				expStart = toAccumExp;
				expEnd = GetExpMin(newUpgradeLevel) + newExp;

				toAccumExp = Mathf.Max(expStart, Mathf.Max(expEnd, toAccumExp));
			}
		}
		else
		{
			// 강화 눌르고 있을시 oldCarInfo가 변경될 일이 없기 때문에 fromAccumExp가 한번만 계산됨
			// 강화 중지 신호가 들어온 직후로(프레임) 최초 reset되어 재 계산됨.
			if(fromAccumExp == -1 || IsNeedInitCarInfo(oldCarInfo) == true)
			{
				saveCarID = oldCarInfo.Carid;
				saveCarExp = oldCarInfo.CarExp;
				saveCarUpgradeLevel = oldCarInfo.UpgradeLevel;

				// Only this branch records the snapshot and the start total that the base bar
				// measures from.
				fromAccumExp = GetExpMin(oldUpgradeLevel) + oldExp;

				expStart = fromAccumExp;
				expEnd = fromAccumExp;
			}
			// 강화 눌르고 있을시 oldCarInfo가 변경될 일이 없기 때문에 toAccumExp만 계속 연산됨
			else
			{
				expStart = toAccumExp;
				expEnd = fromAccumExp;

				toAccumExp = Mathf.Max(expStart, Mathf.Max(expEnd, toAccumExp));
			}
		}

		// Any gain shows the arrow, the next-level label and the bonus bar.
		if(fromAccumExp != expEnd)
		{
			nextLevelLabel.enabled = true;
			expSprite.enabled = true;
			bonusExpSprite.enabled = true;
			arrowSprite.enabled = true;
		}

        // _toAccumExp keeps the highest total for the bonus bar, while toAccumExp becomes this
        // run's end so the next run starts there.
        float _toAccumExp = toAccumExp;
		toAccumExp = expEnd;

		// Two attribute totals with different flags give the car and parts performance; the parts
		// figure also adds the new car's attributes, or the old car's when there is no new one.
		CarAttributes attr = GameData.Instance.GetCarTotalAttribute(oldCarInfo.Carid, -1, true, true, false, false, true, false);
		int carPerformance = CommonFunction.CalculatePerformance(attr);
		carUpgradeInfo.SetCarPerformance(carPerformance);

		CarAttributes carAttr = GameData.Instance.GetCarTotalAttribute(oldCarInfo.Carid, -1, false, true, false, false, true, false);
		carPerformance = CommonFunction.CalculatePerformance(carAttr);
		carPerformance += CommonFunction.CalculatePerformance(newCarInfo != null ? newCarInfo.Attributes : oldCarInfo.Attributes);
		carUpgradeInfo.SetPartsPerformance(carPerformance);

		float curTime = 0f;
		// The animation lasts 0.25 s per level crossed, plus 0.25 s; going from level 2 to level 4
		// takes 0.75 s.
		float endTime = (Mathf.Abs(GetLevel(expStart) - GetLevel(expEnd)) + 1) * 0.25f;
		while(curTime < endTime)
		{
			float exp = Mathf.SmoothStep(expStart, expEnd, curTime / endTime);
			FillProgressbar(expSprite, fromAccumExp, exp);
			FillProgressbar(bonusExpSprite, _toAccumExp, exp);

			curTime += Time.smoothDeltaTime;

			nextLevelLabel.text = "Lv " + GetLevel((int)exp);

			yield return null;
		}

		FillProgressbar(expSprite, fromAccumExp, expEnd);
		FillProgressbar(bonusExpSprite, _toAccumExp, expEnd);

		nextLevelLabel.text = "Lv " + GetLevel(expEnd);

		// With no gain, only the base bar stays visible.
		if(fromAccumExp == expEnd)
		{
			nextLevelLabel.enabled = false;
			expSprite.enabled = true;
            bonusExpSprite.enabled = false;
            arrowSprite.enabled = false;
		}
	}

    private float FillProgressbar(UISprite sprite, float endExp, float curExp)
    {
        // A bar is empty once the current value is in a later level than its end value; otherwise
        // it shows where the smaller value sits within its level. With table [0, 100, 300, 600],
        // end 350 and current 200 give (200 − 100) / 200 = 0.5, while end 150 and current 200 give
        // 0.25.
        if( GetLevel((int)endExp) < GetLevel((int)curExp) )
        {
            sprite.fillAmount = 0.0f;
            return 0.0f;
        }

        float acc = Mathf.Min(endExp, curExp);
        int level = GetLevel((int)acc);
        float min = GetExpMin(level);
        float max = GetExpMax(level);
        sprite.fillAmount = (acc - min) / (max - min);
        return sprite.fillAmount;
    }
}
