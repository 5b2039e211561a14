/*
 * Saves a car's transform and race progress so a tutorial can put the car back, and moves tutorial
 * cars ahead to fixed waypoints. TutorialPositionRecordData copies state from the car and its
 * RaceSimulator when built, and Reset writes it back and recomputes the simulator parameters.
 * SkipTrigger keeps a static table of three skip points per nation key; TriggerChecker tests the
 * next one, OnTrigger runs it and disarms, and OffTrigger re-arms.
 */
using UnityEngine;
using System;

public class TutorialPositionRecordData
{
    private BattleCar myCar;

    private Vector3 position;
    private Quaternion rotation;
    private float speed;
    private float realSpeed;
    private int currentWaypointIndex;

    private int currentDriftActionTriggerIndex;
    private double accumPassedWaypointDistance;
    private bool[] driftInfoSetted;
    private bool[] driftActionEntered;
    public bool[] driftDecelelationCheck;

    private int trackPosIndex;
    private double accumDistance;
    private double realPassedDistance;

    /// <summary>
    /// Captures state at the moment of construction; a null drift array on the car is stored as
    /// null.
    /// </summary>
    public TutorialPositionRecordData(BattleCar car)
    {
        myCar = car;
        position = myCar.transform.position;
        rotation = myCar.transform.rotation;
        speed = (float)car.speed;
		realSpeed = (float)car.realSpeed;
		currentWaypointIndex = car.CurrentWaypointIndex;

		// These arrays are copied, so later changes to the car's arrays do not show up
		// in this record.
		driftInfoSetted = (bool[])car.driftInfoSetted?.Clone();
		driftActionEntered = (bool[])car.driftActionEntered?.Clone();
		driftDecelelationCheck = (bool[])car.driftDecelelationCheck?.Clone();
        currentDriftActionTriggerIndex = (int)car.currentDriftActionTriggerIndex;
		accumPassedWaypointDistance = car.accumPassedWaypointDistance;

        trackPosIndex = (int)car.raceSim.trackPosIndex;
        accumDistance = car.raceSim.accumDistance;
        realPassedDistance = car.realPassedRoadDistance;

    }

    /// <summary>
    /// Changes only the waypoint that Reset restores; position and distances stay as captured.
    /// </summary>
    public void SetWayPoint(int wp)
    {
        currentWaypointIndex = wp;
    }

    /// <summary>
    /// Arrays are cloned again on restore, so one record can be reset to any number of times; with
    /// bDrift true the car keeps its current drift arrays and realPassedRoadDistance and is left
    /// drifting.
    /// </summary>
    public void Reset(bool bDrift = false)
    {
        myCar.CurrentWaypointIndex = currentWaypointIndex;
        myCar.transform.position = position;
        myCar.transform.rotation = rotation;
        myCar.raceSim.accumDistance = accumDistance;
        myCar.raceSim.trackPosIndex = trackPosIndex;
        myCar.raceSim.speed = speed;
        myCar.raceSim.realSpeed = realSpeed;
        // Runs after the speeds are restored and also reloads the static tunables.
        myCar.raceSim.CalcInitialAccelNLeanFactor();
        myCar.currentDriftActionTriggerIndex = currentDriftActionTriggerIndex;
        myCar.accumPassedWaypointDistance = accumPassedWaypointDistance;

		if (!bDrift) {
			myCar.driftInfoSetted = (bool[])driftInfoSetted?.Clone();
			myCar.driftActionEntered = (bool[])driftActionEntered?.Clone();
			myCar.driftDecelelationCheck = (bool[])driftDecelelationCheck?.Clone();
			myCar.realPassedRoadDistance = realPassedDistance;
		}

        myCar.StopDriftEffect();

        myCar.isDecelelationSection = false;
        myCar.IsDrift = bDrift;
        // Cleared whatever trackPosIndex was restored, so the simulator resumes with straight-road
        // rules.
        myCar.raceSim.isCorner = false;
    }
}

/// <summary>
/// Moves the player and enemy cars to preset waypoints during the tutorial, one entry at a time in
/// list order.
/// </summary>
class SkipTrigger 
{
    struct SkipTriggerData
    {
        public TUTORIAL_PHASE phase;
        public int stepIndex;
        public int wayPointIndex;
        public TutorialPositionRecordData carRecord;
        public TutorialPositionRecordData enemycarRecord;
        private Action afterCallback;

        public SkipTriggerData(TUTORIAL_PHASE _phase, int _stepIndex, int _wayPointIndex, Action _afterCallback = null)
        {
            phase = _phase;
            stepIndex = _stepIndex;
            wayPointIndex = _wayPointIndex;
            afterCallback = _afterCallback;
            carRecord = null;
            enemycarRecord = null;
        }

        /// <summary>
        /// Moves both cars to the waypoint, giving the callback to the player car only, then sends
        /// the tutorial to the stored phase and step.
        /// </summary>
        public void RunSkip()
        {
            BattleManager.Instance.playerCar.RunSkipAction(wayPointIndex, afterCallback);
            BattleManager.Instance.enemyCar.RunSkipAction(wayPointIndex, null);

            TutorialManager.Instance.GoToPhase(phase, stepIndex);
        }
    }

    private int nation;
    private int nextData;
    private BattleCar playerCar;
    private BattleCar enemyCar;

    /// <summary>
    /// Shared by all instances and keyed by nation; each list holds the skip points in the order
    /// they are used.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SkipTriggerData>> triggerData = null;
    private System.Collections.Generic.List<SkipTriggerData> currentData;

    /// <summary>
    /// Builds the table once; later calls return at once until Destroy sets it back to null.
    /// </summary>
    public static void MakeTriggerData()
    {
        if (triggerData != null)
            return;

        triggerData = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<SkipTriggerData>>();

        System.Collections.Generic.List<SkipTriggerData> t = new System.Collections.Generic.List<SkipTriggerData>();
        t.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_01_DRIFT1, 1, 25));
        t.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_03_DRIFT3, 1, 98));
        // The last skip passes a callback that advances the tutorial step to the player car's skip
        // action.
        t.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_04_NITRO, 4, 204, () => {
            TutorialManager.Instance.NextStep(true);
        }));
        triggerData.Add(0, t);

        System.Collections.Generic.List<SkipTriggerData> t2 = new System.Collections.Generic.List<SkipTriggerData>();
        t2.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_01_DRIFT1, 1, 32));
        t2.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_03_DRIFT3, 1, 107));
        t2.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_04_NITRO, 4, 221, () => {
            TutorialManager.Instance.NextStep(true);
        }));
        triggerData.Add(1, t2);

        System.Collections.Generic.List<SkipTriggerData> t3 = new System.Collections.Generic.List<SkipTriggerData>();
        t3.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_01_DRIFT1, 1, 19));
        t3.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_03_DRIFT3, 1, 100));
        t3.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_04_NITRO, 4, 198, () => {
            TutorialManager.Instance.NextStep(true);
        }));
        triggerData.Add(2, t3);

        System.Collections.Generic.List<SkipTriggerData> t4 = new System.Collections.Generic.List<SkipTriggerData>();
        t4.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_01_DRIFT1, 1, 32));
        t4.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_03_DRIFT3, 1, 124));
        t4.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_04_NITRO, 4, 233, () => {
            TutorialManager.Instance.NextStep(true);
        }));
        triggerData.Add(3, t4);

        System.Collections.Generic.List<SkipTriggerData> t5 = new System.Collections.Generic.List<SkipTriggerData>();
        t5.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_01_DRIFT1, 1, 19));
        t5.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_03_DRIFT3, 1, 100));
        t5.Add(new SkipTriggerData(TUTORIAL_PHASE.TUTORIAL_04_NITRO, 4, 198, () => {
            TutorialManager.Instance.NextStep(true);
        }));
        triggerData.Add(4, t5);

    }

    /// <summary>
    /// currentData is set only if MakeTriggerData already ran and the nation is a key from 0 to 4,
    /// otherwise it stays null; the MakeTriggerData call inside returns at once, since the table
    /// already exists there.
    /// </summary>
    public SkipTrigger(BattleCar _playerCar, BattleCar _enemyCar, int _nation)
    {
        playerCar = _playerCar;
        enemyCar = _enemyCar;
        nation = _nation;
        if (triggerData != null) {
            if (triggerData.TryGetValue(_nation, out currentData)) {
                MakeTriggerData();
            }
        }
             
    }

    private bool bTrigger = true;

    /// <summary>
    /// Runs the next skip, moves to the following entry and disarms until OffTrigger; nextData must
    /// stay below the list's three entries.
    /// </summary>
    public void OnTrigger()
    {
        currentData [nextData].RunSkip ();
        BattleManager.Instance.FadeInOut();

        nextData++;
        bTrigger = false;
    }

    public void OffTrigger()
    {
        bTrigger = true;
    }

    /// <summary>
    /// True while the trigger is armed and the player car's waypoint index is still below the next
    /// skip's waypoint.
    /// </summary>
    public bool TriggerChecker()
    {
        if (playerCar.CurrentWaypointIndex < currentData[nextData].wayPointIndex && bTrigger)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Empties the static table for every instance; MakeTriggerData must run again before new
    /// instances can find data.
    /// </summary>
    public void Destroy()
    {
        triggerData.Clear();
        triggerData = null;
        currentData = null;
    }
}
