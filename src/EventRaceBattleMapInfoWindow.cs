/// <summary>
/// The race info window of the event race map: the battle map's info window, shown over the event
/// map. Its start refuses an event that is over with a notice (as the result screen's retry does)
/// and shows the zone's entry rules (EventRaceRaceLimitPopup) while the car in use or a heroine falls
/// short of them; the race then starts as an event challenge, whose ticket and try of the day the
/// server takes or refuses to the map.
/// </summary>
public class EventRaceBattleMapInfoWindow : BattleMapInfoWindow
{
	protected override void OnClickStart()
	{
		if (SSEventRace.IsExpiredEventRace(zoneID) || SSEventRace.IsReadyEventRace(zoneID))
		{
			PopupManager.GetInstance().AddNotice(GameData.Instance.GetGameText("EVENT_RACE_ExpiredMsg"), 1.5f);
			return;
		}
		if (!MeetsLimits(SSEventRace.GetEventBattleArea(zoneID)))
		{
			PopupManager.GetInstance().AddEventRaceRaceLimitPopup(zoneID);
			return;
		}
		base.OnClickStart();
	}

	/// <summary>
	/// The rules that the limit popup's rows check: the car's model among the zone's models, its flags
	/// against the zone's masks, each heroine at her familiarity level.
	/// </summary>
	private static bool MeetsLimits(S_BattleArea area)
	{
		S_Car car = GameData.Instance.GetCarType(GameData.Instance.GetCarInfo(GameData.Instance.user.UserInfo.Currentcar).Cartype);
		if (0 < area.CarLimitModelCount && !area.CarLimitModelList.Contains(GameData.Instance.GetCarName(car.Name)))
			return false;
		if (area.HasCarLimitAndFlag && (area.CarLimitAndFlag & car.CarFlag) != area.CarLimitAndFlag)
			return false;
		if (area.HasCarLimitOrFlag && (area.CarLimitOrFlag & car.CarFlag) == 0)
			return false;
		for (int i = 0; i < area.LimitGirlIdCount; ++i)
		{
			if (GameData.Instance.GetFamiliarityLevelForScript(area.GetLimitGirlId(i)) < area.GetLimitGirlFMLevel(i))
				return false;
		}
		return true;
	}
}
