/*
 * Holds static checks for tutorials and events. GetIsTutorialCondition returns false once a
 * tutorial type is recorded in GameData; otherwise a per-type rule on zone and race state gives
 * the result, and unlisted types give false. The other methods check event popup keys, whether a
 * race may be retried, and whether a battle result sends the player back to the main sub scene.
 */
using UnityEngine;

public class TutorialData : MonoBehaviour
{
	public static bool GetIsTutorialCondition( EnumCompletion tutorialType, int param = 0 )
	{
		// A tutorial that has already been recorded never passes again.
		if(GameData.Instance.IsTutorialType(tutorialType))
			return false;

		bool isNotTutorial = false;

		switch(tutorialType)
		{
		// first girl card dock
		case EnumCompletion.SP : 
			isNotTutorial = GameData.Instance.CheckBossRaceState( 1, RaceInfo.Types.EnumRaceState.CLEAR ); 
			break;
		case EnumCompletion.G_ZONE1_1 : 
			isNotTutorial = !GameData.Instance.GetRaceIsPlayed( 1, 12 );
			break;
		case EnumCompletion.G_ZONE1_12 : 
			isNotTutorial = !GameData.Instance.GetRaceIsPlayed( 1, 12 );
			break;
		case EnumCompletion.G_ZONE3_14 : 
			isNotTutorial = GameData.Instance.CheckRaceState( 1, 13,  RaceInfo.Types.EnumRaceState.CLEAR); 
			break;
		case EnumCompletion.G_ZONE4_13 : 
			isNotTutorial = GameData.Instance.CheckRaceState( 2, 12,  RaceInfo.Types.EnumRaceState.CLEAR); 
			break;
			
		// tutorial for card lineup
		case EnumCompletion.G_ZONE5_5 : isNotTutorial = IsZoneCleared(6); break;
		case EnumCompletion.G_ZONE6_2 : isNotTutorial = IsZoneCleared(3); break;
		// param comes from the caller, and only the value 12 passes.
		case EnumCompletion.LS_GBC : isNotTutorial = (param == 12) ; break;
		case EnumCompletion.LS_GFC : isNotTutorial = (param == 12); break;

		// second street race
		case EnumCompletion.G_ZONE1_16 : 
			isNotTutorial = GameData.Instance.CheckRaceState(1,15, RaceInfo.Types.EnumRaceState.COMPLETE );
			break;
		case EnumCompletion.G_ZONE1_5 :
			isNotTutorial = GameData.Instance.CheckRaceState( 1, 11,  RaceInfo.Types.EnumRaceState.SHOW_UNLOCK_INFO); 
			break;

		case EnumCompletion.G_ZONE1_15 : 
			isNotTutorial = !GameData.Instance.CheckBossRaceState( 1, RaceInfo.Types.EnumRaceState.UNLOCK ); 
			break;

		// girl shop first your card
		case EnumCompletion.G_ZONE1_29 : 
			// Looks up zone 2, then the first race in it that has unlock-girl info. The condition
			// holds when that race has been played and CheckRaceUnlock reports it as not unlocked;
			// if the zone or such a race is missing, the result stays false.
			int zoneID = 2;
			
			// 스트리트 ZONE 정보를 가져옴
			RaceZoneInfo zone = null;
			foreach( RaceZoneInfo z in GameData.Instance.user.RaceZones.RaceZoneList )
				if( z.ZoneId == zoneID ) { zone = z; break; }
				
			RaceInfo race = null;
			if( zone != null )
			{
				// ZONE 의 RACE 를 순회
				for( int i=0; i<zone.RaceCount; i++ )
				{
					RaceInfo r = zone.GetRace( i );
					// 잠금 정보가 있으면 종료
					if( r.HasUnlockGirlInfo )
					{ race = r; break; }
				}
			}
				
			// 튜토리얼 조건 검사하여 NotTutorial에 저장
			if( race != null ) isNotTutorial = GameData.Instance.GetRaceIsPlayed( zoneID, race.RaceIndex ) && ( !GameData.Instance.CheckRaceUnlock( zoneID, race.RaceIndex ) );
			break;

		// girls' race first message
		case EnumCompletion.G_ZONE3_11: 
			// Besides race 3-11 having been played, the player must own at least three girls.
			isNotTutorial = GameData.Instance.GetRaceIsPlayed( 3, 11 ) && GameData.Instance.user.MyGirls.MyGirlInfoCount >= 3; 
			break;
		}

		return isNotTutorial;
	}

	/// <summary>
	/// Unknown keys return false. StoreEventPopup stays true only until its key exists in
	/// PlayerPrefs and also needs race 2-13 to have been played.
	/// </summary>
	public static bool GetIsEventCondition(string keyString)
	{
		// event popup store first comming
		if(keyString.Equals("StoreEventPopup"))
		{
			return  !PlayerPrefs.HasKey(keyString) && GameData.Instance.GetRaceIsPlayed(2, 13);

		// event popup first move to market
		} else if(keyString.Equals("MoveMarket1"))
		{
			return GameData.Instance.GetRaceIsPlayed( 3, 11 );
		} else if(keyString.Equals("MoveMarket2"))
		{
			return GameData.Instance.GetRaceIsPlayed( 7, 11 );
		}
		
		return false;
	}
	
	/// <summary>
	/// Only zone 1 race 15 can be blocked, and only until G_ZONE1_16 is recorded; every other race
	/// returns true.
	/// </summary>
	public static bool GetRaceRetryable(int zoneID, int raceIndex)
	{
		return !(zoneID == 1 && raceIndex == 15 && !GameData.Instance.IsTutorialType(EnumCompletion.G_ZONE1_16));
	}
	
	/// <summary>
	/// Duel, girl duel and free match never return true. After a win, zone 1 race 14 with SM not
	/// recorded, or zone 2 race 11 with G_ZONE4_12 not recorded, gives true. After a loss, only
	/// zone 1 race 15 with G_ZONE1_16 not recorded does.
	/// </summary>
	public static bool CheckToGoBackToMainSubScene()
	{
		bool result = false;
		switch((EnumRaceType)GameData.Instance.battleResult.RaceType)
		{
			case EnumRaceType.DuelRace :
			case EnumRaceType.GirlDuel :
			case EnumRaceType.FreeMatch :
				break;
			default :
				if(GameData.Instance.battleResult.IsPlayerWin == true)
				{
					if(GameData.Instance.IsTutorialType(EnumCompletion.SM) == false && 
						(GameData.Instance.battleResult.Race.ZoneId == 1 && GameData.Instance.battleResult.Race.RaceIndex == 14)
						) {
					 	result = true;
					}
					else if(GameData.Instance.IsTutorialType(EnumCompletion.G_ZONE4_12) == false && 
						(GameData.Instance.battleResult.Race.ZoneId == 2 && GameData.Instance.battleResult.Race.RaceIndex == 11)
						)  {
						result = true;
					}
				}
				else
				{
					if(GameData.Instance.IsTutorialType(EnumCompletion.G_ZONE1_16) == false &&
						(GameData.Instance.battleResult.Race.ZoneId == 1 && GameData.Instance.battleResult.Race.RaceIndex == 15)
						)
					{
						result = true;
					}
				}
				break;
		}
		return result;
	}
	
	/// <summary>
	/// Returns true only when the race has neither been played nor reached the given state.
	/// </summary>
	private static bool IsAbleToOpenByRaceState( int zoneID, int raceIndex, RaceInfo.Types.EnumRaceState raceState )
	{
		return ( GameData.Instance.GetRaceIsPlayed( zoneID, raceIndex ) == false )
			&& ( GameData.Instance.CheckRaceState( zoneID, raceIndex, raceState ) == false );
	}
	
	/// <summary>
	/// A zone counts as cleared when its boss race is in the CLEAR state.
	/// </summary>
	private static bool IsZoneCleared( int zoneID )
	{
		return ( GameData.Instance.CheckBossRaceState( zoneID, RaceInfo.Types.EnumRaceState.CLEAR ) );
	}
}
