/*
 * Static helpers for a racing battle. They sample a Catmull-Rom spline through control points, and
 * turn drift grades and boosts into timed speed changes on a car, which tutorial mode skips. They
 * also build waypoints along an offset side of a track, with the start trimmed and one extra end
 * point. The player's button placement is saved in PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleHelper
{
	public static Vector3[] CatmullRom( Vector3[] inCoordinates, int samples )
	{
        // The first and last inputs only shape tangents. Each inner segment gives samples points
        // at t = i/samples with t < 1, and the second-to-last input closes the path: 5 inputs and
        // 4 samples give 2*4+1 = 9 points.
        if ( inCoordinates.Length < 4 ) return null;

		List<Vector3> path = new List<Vector3>();		
 
		for ( int n = 1; n < inCoordinates.Length - 2; ++n )
        for ( int i = 0; i < samples; i++ )
        {
            path.Add( PointOnCurve( inCoordinates[n - 1], inCoordinates[n], inCoordinates[n + 1], inCoordinates[n + 2], 1.0f / samples * i ) );
        }		
		path.Add(inCoordinates[inCoordinates.Length - 2]);

        return path.ToArray();
	}
	
	public static Vector3 PointOnCurve(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
		Vector3 p = new Vector3();

		// These are the Catmull-Rom weights. At t=0 they are (0,1,0,0), which gives p1, and at t=1
		// they are (0,0,1,0), which gives p2.
		float v0 = ((-t + 2) * t - 1) * t * 0.5f;
		float v1 = ((3 * t - 5) * t * t + 2) * 0.5f;
		float v2 = ((-3 * t + 4) * t + 1) * t * 0.5f;
		float v3 = ((t - 1) * t * t) * 0.5f;		
		
		p.x = p0.x * v0 + p1.x * v1 + p2.x * v2 + p3.x * v3;
		p.y = p0.y * v0 + p1.y * v1 + p2.y * v2 + p3.y * v3;
		p.z = p0.z * v0 + p1.z * v1 + p2.z * v2 + p3.z * v3;
		
		return p;
	}

	public static void AttachSpeed(BattleCar car, double speed, double time)
	{
		if (BattleManager.Instance.battleMode != BATTLE_MODE.TUTORIAL)
			car.SetSpeedAttacher(speed, time);
	}
	
	public static void SetDriftActionBooster(BattleCar car, GRADE_TYPE grade)
	{
		double speed = RaceSimulator.TimingBonusSpeedup;
		double duration = RaceSimulator.TimingGoodDuration;
		// GREAT, PERFECT and GOOD keep the bonus speed. In a newbie battle every other grade also
		// keeps it, with the GOOD duration.
		if (grade == GRADE_TYPE.GREAT)
			duration = RaceSimulator.TimingGreatDuration;
		else if (grade == GRADE_TYPE.PERFECT)
			duration = RaceSimulator.TimingPerfectDuration;
		else if (grade == GRADE_TYPE.GOOD)
			duration = RaceSimulator.TimingGoodDuration;
		else if (!BattleManager.Instance.isNewbieBattle) // 뉴비 배틀이면, 오스까지 닿게 한다.
		{
			if (grade == GRADE_TYPE.BAD)
			{
				speed = RaceSimulator.TimingBadSpeedPenalty;
				duration = RaceSimulator.TimingBadDuration;
			}
			else if (grade == GRADE_TYPE.MISS)
			{
				speed = RaceSimulator.TimingMissSpeedPenalty;
				duration = RaceSimulator.TimingMissDuration;
			}
		}
		AttachSpeed(car, speed, duration);
	}

	public static void SetStartBooster(BattleCar car)
	{
		double time = RaceSimulator.StartBoostDuration;
		AttachSpeed(car, RaceSimulator.StartBoostSpeedup, time);
	}

	public static void SetBooster(BattleCar car, float modifier = 1.0f)
	{
        double time = RaceSimulator.BoostDuration;
        AttachSpeed(car, RaceSimulator.BoostSpeedup * modifier, time);
	}

	public static Vector3[] GetTrackWayPoints(Track track, float offset)
	{
		TrackData tData = track.trackData;

		float from = 0.001f;
        // 코드 8240 참고: 133% 배틀에서 longestlen이 3000에 가깝게 나오는 트랙에서 끄트머리가 자꾸 뛰는 문제가 있어서, 끄트머리를 좀 잘라내보자.
		float targetLength = tData.Length - 300.0f + 200.0f;
        targetLength = Mathf.Min(targetLength, tData.Length);
		
        List<Vector3> points = tData.GenerateSidePointsRanged(offset, from, targetLength);
		
		Vector3 vPoint0 = points[0];
		int aliveCount = 0;
		// Points within 10 units of the first (squared distance 100) are dropped, so the opening
		// segment has a usable length.
		while (true)
		{
			if ((points[1] - vPoint0).sqrMagnitude > 100.0f)
			{
				break;
			}
			aliveCount++;
			points.RemoveAt(1);
		}
		
		Vector3 dir = points[points.Count - 1] - points[points.Count - 2];
		// The path is extended 200 units past the last point along the final segment's direction.
		Vector3 vFakeEnd = dir.normalized * 200.0f + points[points.Count - 1];
		
		points.Add(vFakeEnd);
		
		return points.ToArray();
	}
	
	public static BATTLE_BUTTON_PLACEMENT GetBattleButtonPlacement()
	{
		// When nothing has been saved yet, this returns placement 0.
		int placement = PlayerPrefs.GetInt("BATTLE_BUTTON_PLACEMENT", 0);
		return (BATTLE_BUTTON_PLACEMENT)placement;
	}

	public static void SetBattleButtonPlacement( BATTLE_BUTTON_PLACEMENT bbp )
	{
		PlayerPrefs.SetInt("BATTLE_BUTTON_PLACEMENT", (int)bbp);
	}
}
