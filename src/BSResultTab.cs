using UnityEngine;

/// <summary>
/// Base of the result screen's tabs. The figures all tabs show live in the shared static
/// resultData, filled once per result screen by InitData from the battle result and the race that
/// just ended.
/// </summary>
public abstract class BSResultTab : Tab
{
	/// <summary>
	/// Order matches the result screen's tab buttons.
	/// </summary>
	public enum TabType
	{
		TOTAL,
		PERF,
		JUDGE,
		REWARD,
	}

	/// <summary>
	/// Figures of one race result. Negative opponent values mean "no data" and show as "-".
	/// </summary>
	public class ResultData
	{
		public int raceType;
		public int battleMode;
		public bool isPlayerWin;
		public bool isOneCar;
		public bool isOppRetired;

		public float myRaceTime;
		public float oppRaceTime;
		public double timeGap;

		public float myMaxSpd;
		public float oppMaxSpd;
		public float myMaxLinearSpd;
		public float myMaxCornerSpd;
		public float oppMaxLinearSpd;
		public float oppMaxCornerSpd;

		public float chaseMyLeftDist;
		public float chaseOppLeftDist;

		public int myNitroUseCount;
		public float myNitroEff;
		public int oppNitroUseCount;
		public float oppNitroEff;
		public int myLeftNitroCount;

		public int missCount;
		public int badCount;
		public int goodCount;
		public int greatCount;
		public int perfectCount;
		public int oppMissCount;
		public int oppBadCount;
		public int oppGoodCount;
		public int oppGreatCount;
		public int oppPerfectCount;
		public int maxComboCount;
		public bool bMyPS;
		public bool bOppPS;

		public CarAttributes myAttr;
		public CarAttributes oppAttr;

		public DeltaInfo deltaInfo;
		public int raceGrade;
		public int baseCoin;
		public int nitroCoin;
		public int coinRatio;
		public int evtWinPoint;

		public ResultData()
		{
			Clear();
		}

		public void Clear()
		{
			raceType = 0;
			battleMode = 0;
			isPlayerWin = false;
			isOneCar = false;
			isOppRetired = false;
			myRaceTime = 0f;
			oppRaceTime = -1f;
			timeGap = 0d;
			myMaxSpd = 0f;
			oppMaxSpd = -1f;
			myMaxLinearSpd = 0f;
			myMaxCornerSpd = 0f;
			oppMaxLinearSpd = -1f;
			oppMaxCornerSpd = -1f;
			chaseMyLeftDist = 0f;
			chaseOppLeftDist = 0f;
			myNitroUseCount = 0;
			myNitroEff = 0f;
			oppNitroUseCount = -1;
			oppNitroEff = -1f;
			myLeftNitroCount = 0;
			missCount = badCount = goodCount = greatCount = perfectCount = 0;
			oppMissCount = oppBadCount = oppGoodCount = oppGreatCount = oppPerfectCount = -1;
			maxComboCount = 0;
			bMyPS = false;
			bOppPS = false;
			myAttr = ZeroAttributes();
			oppAttr = ZeroAttributes();
			deltaInfo = null;
			raceGrade = 0;
			baseCoin = 0;
			nitroCoin = 0;
			coinRatio = 1;
			evtWinPoint = 0;
		}

		/// <summary>
		/// Reads the battle result message, and the race objects when the race scene is still
		/// loaded.
		/// </summary>
		public void InitData()
		{
			Clear();

			MsgBattleResultAns result = GameData.Instance.battleResult;
			if (result == null)
				return;

			BattleManager battle = BattleManager.Instance;

			raceType = result.RaceType;
			battleMode = battle != null ? (int)battle.battleMode : 0;
			isPlayerWin = result.IsPlayerWin;
			isOneCar = battleMode == (int)BATTLE_MODE.TIME_ATTACK || !result.HasOpponentCarInfo;

			myRaceTime = (float)result.MyTimeRecord;
			if (battle != null)
				isOppRetired = battle.battleResultIsOpponentRetired;
			if (result.HasOpponentTimeRecord && result.OpponentTimeRecord > 0d)
			{
				oppRaceTime = (float)result.OpponentTimeRecord;
				timeGap = result.MyTimeRecord - result.OpponentTimeRecord;
			}
			if (battleMode == (int)BATTLE_MODE.TIME_ATTACK && battle != null)
				myRaceTime = battle.timeAttackUserRemainTime;

			myMaxSpd = myMaxLinearSpd = result.MyMaxSpeed;
			myMaxCornerSpd = result.MyMaxDriftSpeed;
			if (!isOneCar)
			{
				// The opponent's speeds come in metres per second.
				oppMaxSpd = oppMaxLinearSpd = result.OppMaxSpeed * 3.6f;
				oppMaxCornerSpd = result.OppMaxDriftSpeed * 3.6f;
			}

			if (result.HasRaceAction)
			{
				for (int i = 0; i < result.RaceAction.ActionCount; i++)
				{
					RaceAction action = result.RaceAction.GetAction(i);
					if (action.Action == (int)RACE_ACTION.PERFECT) perfectCount = action.Count;
					else if (action.Action == (int)RACE_ACTION.GREAT) greatCount = action.Count;
					else if (action.Action == (int)RACE_ACTION.GOOD) goodCount = action.Count;
					else if (action.Action == (int)RACE_ACTION.OK) badCount = action.Count;
					else if (action.Action == (int)RACE_ACTION.MISS) missCount = action.Count;
				}
				maxComboCount = result.RaceAction.ComboCount;
			}
			else if (battle != null)
			{
				perfectCount = battle.perfectCount;
				greatCount = battle.greatCount;
				goodCount = battle.goodCount;
				badCount = battle.badCount;
				missCount = battle.missCount;
			}

			if (battle != null)
			{
				myNitroUseCount = battle.nitroUseCount;
				if (battle.playerCar != null)
					myNitroEff = battle.playerCar.nitroEfficiencyAverage;
				if (!isOneCar)
				{
					oppNitroUseCount = battle.nitroOpponentUsedNitro;
					if (battle.enemyCar != null)
						oppNitroEff = battle.enemyCar.nitroEfficiencyAverage;
				}
				bMyPS = battle.bPlayerPS;
				bOppPS = battle.bEnemyPS;
				chaseMyLeftDist = battle.chaseUserRemainDistance;
				chaseOppLeftDist = battle.chaseOpponentRemainDistance;
			}

			if (result.HasMyCarInfo)
			{
				CarInfo myCar = result.MyCarInfo;
				if (myCar.HasFinalAttr)
					myAttr = myCar.FinalAttr;
				else if (myCar.HasAttributes)
					myAttr = myCar.Attributes;
				else
				{
					int passengerID = result.HasPassenger ? result.Passenger.GirlInfo.Girlid : -1;
					myAttr = GameData.Instance.GetCarTotalAttribute(myCar.Carid, passengerID, true, true,
						result.HasPassenger, result.HasPassenger, true, result.HasPassenger);
				}
			}
			if (result.HasOpponentCarInfo && result.OpponentCarInfo.HasAttributes)
				oppAttr = result.OpponentCarInfo.Attributes;

			deltaInfo = result.DeltaInfo;
			if (result.HasClearRec && result.ClearRec.HasGrade)
				raceGrade = result.ClearRec.Grade;
			myLeftNitroCount = result.LeftBoost;
			nitroCoin = result.BoostCompensation;
			// The message carries the total and the nitro part; the rest is the base reward.
			baseCoin = deltaInfo != null ? Mathf.Max(0, deltaInfo.Coin - nitroCoin) : 0;
			evtWinPoint = result.RewardWinPoint;
		}

		private static CarAttributes ZeroAttributes()
		{
			return CarAttributes.CreateBuilder()
				.SetAttribAcc(0)
				.SetAttribCommon(0)
				.SetAttribDrift(0)
				.SetAttribMaxSpd(0)
				.SetAttribStability(0).Build();
		}
	}

	public static ResultData resultData = new ResultData();

	protected TabType _tabType;
	public TabType tabType {
		get { return _tabType; }
	}

	public static void ClearData()
	{
		resultData.Clear();
	}

	/// <summary>
	/// Hides what a one-car race has no figures for.
	/// </summary>
	protected virtual void SetOneCarState() {
	}

	/// <summary>
	/// Rearranges the tab for the race and battle type.
	/// </summary>
	protected virtual void SetOptionByRaceType() {
	}

	/// <summary>
	/// Shows the clear grade on the tab's ResultGradeSprite, if it has one.
	/// </summary>
	protected void SetGradeInfo() {
		UISprite uiGradeSprite = uiController.GetUI<UISprite>("ResultGradeSprite");
		if (uiGradeSprite == null)
			return;

		MsgBattleResultAns result = GameData.Instance.battleResult;
		if (result == null || !result.HasClearRec || !result.ClearRec.HasGrade) {
			uiGradeSprite.enabled = false;
			return;
		}

		// Same grade art as the result scene: SSS, SS, S, A and B.
		switch ((ClearInfo.Types.EnumClearGrade)result.ClearRec.Grade) {
			case ClearInfo.Types.EnumClearGrade.SSS: uiGradeSprite.spriteName = "rating_s"; break;
			case ClearInfo.Types.EnumClearGrade.SS: uiGradeSprite.spriteName = "rating_a"; break;
			case ClearInfo.Types.EnumClearGrade.S: uiGradeSprite.spriteName = "rating_b"; break;
			case ClearInfo.Types.EnumClearGrade.A: uiGradeSprite.spriteName = "rating_c"; break;
			case ClearInfo.Types.EnumClearGrade.B: uiGradeSprite.spriteName = "rating_d"; break;
		}
		uiGradeSprite.enabled = true;
	}

	/// <summary>
	/// Fills the tab's reward labels (experience, coin, nitro and event points) from the result.
	/// </summary>
	protected void SetRewardObject() {
		MsgBattleResultAns result = GameData.Instance.battleResult;
		UILabel uiExpLabel = uiController.GetUI<UILabel>("ExpLabel");
		UILabel uiCoinLabel = uiController.GetUI<UILabel>("CoinLabel");
		UILabel uiNitroLabel = uiController.GetUI<UILabel>("NitroLabel");
		UILabel uiPointLabel = uiController.GetUI<UILabel>("PointLabel");

		if (uiExpLabel != null)
			uiExpLabel.text = resultData.deltaInfo != null ? resultData.deltaInfo.Charexp.ToString("+#;-#;+0") : "+0";
		if (uiCoinLabel != null)
			uiCoinLabel.text = resultData.deltaInfo != null ? resultData.deltaInfo.Coin.ToString("N0") : "0";
		if (uiNitroLabel != null)
			uiNitroLabel.text = result != null ? result.LeftBoost.ToString() : "0";
		if (uiPointLabel != null)
			uiPointLabel.text = resultData.evtWinPoint.ToString("N0");
	}

	/// <summary>
	/// "mm:ss.fff", or "s.fff" without minutes: 62.5 gives "01:02.500" or "62.500".
	/// </summary>
	protected string MakeTimeString(float _sec, bool deleteMinute = false) {
		int minute = Mathf.FloorToInt(_sec / 60);
		int seconds = Mathf.FloorToInt(_sec - (minute * 60));
		int milSec = Mathf.FloorToInt((_sec - Mathf.FloorToInt(_sec)) * 1000);
		return deleteMinute ? string.Format("{0:0}.{1:000}", Mathf.FloorToInt(_sec), milSec) : string.Format("{0:00}:{1:00}.{2:000}", minute, seconds, milSec);
	}

	/// <summary>
	/// A negative count means no data and shows "-".
	/// </summary>
	protected string MakeCountString(int count) {
		return count >= 0 ? count.ToString() : "-";
	}
}
