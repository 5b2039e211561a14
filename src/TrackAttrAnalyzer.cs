/*
 * Estimates how a car's performance total would best be split across acceleration, top speed,
 * drift and stability on a track, then judges whether the player's car is close enough to that
 * split. AnalyzeTrack reads a cache or, on a miss, waits on IAnalyzeTrack, which runs
 * SimulateTrackSuitable. That coroutine grows the four attributes step by step, timing each
 * candidate with CalcRecord on a fresh RaceSimulator, and leaves the best split in minStatFast.
 * AnalyzeTrack then stores the per-attribute gaps in expectedAttr, sets bSuitable and calls one of
 * its callbacks. StartDummyRace separately times two given attribute sets and reports which one is
 * faster.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brivavel;
using UnityEngine;

public class TrackAttrAnalyzer : MonoBehaviour
{
    /// <summary>
    /// Result of the last AnalyzeTrack call: true when every attribute is within the threshold of
    /// the simulated split, or when the enemy check finds no attribute where the player both falls
    /// short and trails the enemy.
    /// </summary>
    private bool bSuitable;

    private TrackData trackData;
    /// <summary>
    /// Gap between the simulated split and the player's attributes, where a positive value means
    /// the player has less than the split; null while an analysis is running.
    /// </summary>
    private CarAttributes expectedAttr;
    private CarAttributes totalAttr;
    private CarAttributes enemyAttr;

    private DummyRaceListerner dummyRacer;
    private RaceSimulator rsAnalyzer;

    /// <summary>
    /// Cache of simulated splits, keyed by track id and then by the integer performance total. Each
    /// array holds accel, max speed, drift and stability in that order. It is cleared when the
    /// user's car or passenger changes.
    /// </summary>
    private Dictionary<int, Dictionary<int, float[]>> trackId2suitableAttr;
    /// <summary>
    /// Replaced by every CalcRecord and DummyRaceRecord call.
    /// </summary>
    private RaceSimulator raceSim;
    private CarAttributes.Builder calcRecordCB;
    private double minRecFast = 99999.0;
    /// <summary>
    /// Best split from the last simulation: index 0 accel, 1 max speed, 2 drift, 3 stability. A
    /// cache hit overwrites it in place.
    /// </summary>
    private float[] minStatFast = new float[4];

    public delegate void OnFinishCallback();
    private OnFinishCallback _onFinishCallback;

    public OnFinishCallback onFinishCallback
    {
        get
        {
            return _onFinishCallback;
        }
        // Assigning adds the delegate to those already held instead of replacing them, so
        // assigning null leaves the current list as it is.
        set
        {
            _onFinishCallback += value;
        }
    }

    /// <summary>
    /// Same object as expectedAttr, so it holds the gaps from the last analysis.
    /// </summary>
    public CarAttributes suitableCarAttr
    {
        get
        {
            return expectedAttr;
        }
    }

    public CarAttributes playerCarAttr
    {
        get
        {
            return totalAttr;
        }
    }

    public bool IsSuitable
    {
        get
        {
            return bSuitable;
        }
    }

    public TrackAttrAnalyzer()
    {
        dummyRacer = new DummyRaceListerner();
        rsAnalyzer = new RaceSimulator(dummyRacer, false);
        trackId2suitableAttr = new Dictionary<int, Dictionary<int, float[]>>();
    }

    /// <summary>
    /// Car and passenger ids the cache belongs to; they stay at -1 until AnalyzeTrack first stores
    /// the user's ids.
    /// </summary>
    int carID = -1;
    int heroineID = -1;

    /// <summary>
    /// Each attribute passes when the simulated value is below the player's, or above it by less
    /// than stat times TrackSuitableValue. With a total of 1000 and the default 0.06 the threshold
    /// is 60, so a simulated accel of 300 against a player accel of 250 passes, while 320 does not.
    /// goodCallback runs when the car is judged unsuitable, and badCallback runs when it is judged
    /// suitable.
    /// </summary>
    public IEnumerator AnalyzeTrack(int trackId, TrackData _trackData, CarAttributes _totalAttr, CarAttributes _enemyAttr, Action goodCallback, Action badCallback = null)
    {
        trackData = _trackData;
        totalAttr = _totalAttr;
        enemyAttr = _enemyAttr;
        expectedAttr = null;
        bSuitable = true;

        bool isCaching = false;
        // Truncated to int because it doubles as the inner cache key.
        int stat = (int)CommonFunction.CalculatePerformance(_totalAttr);
        if (carID != GameData.Instance.user.UserInfo.Currentcar || heroineID != GameData.Instance.user.UserInfo.PassengerGirl)
        {
            carID = GameData.Instance.user.UserInfo.Currentcar;
            heroineID = GameData.Instance.user.UserInfo.PassengerGirl;
            trackId2suitableAttr.Clear();
        }
        if (trackId2suitableAttr.ContainsKey(trackId) && trackId2suitableAttr[trackId].ContainsKey(stat))
        {
            minStatFast[0] = trackId2suitableAttr[trackId][stat][0];
            minStatFast[1] = trackId2suitableAttr[trackId][stat][1];
            minStatFast[2] = trackId2suitableAttr[trackId][stat][2];
            minStatFast[3] = trackId2suitableAttr[trackId][stat][3];
            isCaching = true;
        }
        if (!isCaching)
        {
            // String-based StopCoroutine only halts coroutines that were started by name, which is
            // how these two are started. A previous analysis on this component is therefore
            // stopped before the new one begins.
            base.StopCoroutine("SimulateTrackSuitable");
            base.StopCoroutine("IAnalyzeTrack");
            yield return base.StartCoroutine("IAnalyzeTrack");

            if (!trackId2suitableAttr.ContainsKey(trackId))
            {
                trackId2suitableAttr.Add(trackId, new Dictionary<int, float[]>());
            }
            // The cache keeps its own array, separate from the minStatFast field that later runs
            // overwrite.
            float[] expStat = new float[] { minStatFast[0], minStatFast[1], minStatFast[2], minStatFast[3] };
            trackId2suitableAttr[trackId].Add(stat, expStat);
        }
        CarAttributes.Builder eb = CarAttributes.CreateBuilder();
        // Positive values mean the simulation wants more of that attribute than the player has.
        eb.SetAttribAcc((int)minStatFast[0] - totalAttr.AttribAcc).SetAttribMaxSpd((int)minStatFast[1] - totalAttr.AttribMaxSpd).SetAttribDrift((int)minStatFast[2] - totalAttr.AttribDrift).SetAttribStability((int)minStatFast[3] - totalAttr.AttribStability);
        CarAttributes suitableAttr = eb.Build();

        float referenceValue = stat * (float)GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06);
        bSuitable = (bSuitable && (minStatFast[0] < totalAttr.AttribAcc || minStatFast[0] - totalAttr.AttribAcc < referenceValue));
        bSuitable = (bSuitable && (minStatFast[1] < totalAttr.AttribMaxSpd || minStatFast[1] - totalAttr.AttribMaxSpd < referenceValue));
        bSuitable = (bSuitable && (minStatFast[2] < totalAttr.AttribDrift || minStatFast[2] - totalAttr.AttribDrift < referenceValue));
        bSuitable = (bSuitable && (minStatFast[3] < totalAttr.AttribStability || minStatFast[3] - totalAttr.AttribStability < referenceValue));
        // When the car fails the threshold and an enemy is given, it is still marked suitable
        // unless some attribute falls short by more than the threshold while the enemy also has
        // more of it than the player.
        bool CanPlayerWin = true;
        if (!bSuitable && enemyAttr != null)
        {
            if (suitableAttr.AttribAcc > 0 && suitableAttr.AttribAcc > stat * (float)GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06) && enemyAttr.AttribAcc > totalAttr.AttribAcc)
            {
                CanPlayerWin = false;
            }
            if (suitableAttr.AttribDrift > 0 && suitableAttr.AttribDrift > stat * (float)GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06) && enemyAttr.AttribDrift > totalAttr.AttribDrift)
            {
                CanPlayerWin = false;
            }
            if (suitableAttr.AttribMaxSpd > 0 && suitableAttr.AttribMaxSpd > stat * (float)GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06) && enemyAttr.AttribMaxSpd > totalAttr.AttribMaxSpd)
            {
                CanPlayerWin = false;
            }
            if (suitableAttr.AttribStability > 0 && suitableAttr.AttribStability > stat * (float)GameData.Instance.GetVConstNumber("TrackSuitableValue", 0.06) && enemyAttr.AttribStability > totalAttr.AttribStability)
            {
                CanPlayerWin = false;
            }
            if (CanPlayerWin)
            {
                bSuitable = true;
            }
        }
        CarAttributes.Builder b = CarAttributes.CreateBuilder();
        b.SetAttribAcc((int)minStatFast[0] - totalAttr.AttribAcc).SetAttribMaxSpd((int)minStatFast[1] - totalAttr.AttribMaxSpd).SetAttribDrift((int)minStatFast[2] - totalAttr.AttribDrift).SetAttribStability((int)minStatFast[3] - totalAttr.AttribStability);
        expectedAttr = b.Build();
        // The callbacks are chosen by bSuitable after the enemy check has had its chance to
        // restore it.
        if (!bSuitable && goodCallback != null)
        {
            goodCallback();
        }
        if (bSuitable && badCallback != null)
        {
            badCallback();
        }
        yield break;
    }

    public IEnumerator IAnalyzeTrack()
    {
        // Started by name, so AnalyzeTrack's StopCoroutine call can halt it. It always simulates
        // the current totalAttr field.
        yield return base.StartCoroutine("SimulateTrackSuitable", totalAttr);
        yield break;
    }

    /// <summary>
    /// Greedy search: all four attributes start at a base value, and on each step the single
    /// attribute whose increase by delta gives the fastest race keeps that increase.
    /// </summary>
    private IEnumerator SimulateTrackSuitable(CarAttributes attr)
    {
        int stat = (int)CommonFunction.CalculatePerformance(attr);
        minRecFast = 99999.0;
        minStatFast = new float[4];
        bSuitable = true;
        // Holds the start and end of every drift region followed by the finish distance, so n
        // regions give 2n+1 distances and n directions.
        List<double> centerPathLengthList = new List<double>();
        List<int> driftDirList = new List<int>();
        for (int i = 0; i < trackData.DriftRegions.Count; i++)
        {
            DriftArea d = trackData.DriftRegions[i];
            centerPathLengthList.Add(d.Start);
            centerPathLengthList.Add(d.End);
            driftDirList.Add(BattleCar.getDriftDir(d.Type));
        }
        centerPathLengthList.Add(trackData.Length - trackData.EndDistance);
        int rate1 = 0;
        int rate2 = 0;
        int rate3 = 0;
        int rate4 = 0;
        // For a total of 1000: 192 minus 0.01 times about 3020, plus 34, gives 195 per attribute;
        // step is 1000/300 = 3 clamped up to 8; delta is (1000 - 780) / 8 = 27 after integer
        // division. That ends near 4×195 + 8×27 = 996.
        int total = Mathf.Max(0, (int)((float)stat * 0.192f - 0.01f * Mathf.Pow((float)stat, 1.16f) + 34f));
        int step = Mathf.Clamp(stat / 300, 8, 20);
        int delta = (stat - 4 * total) / step;
        rate4 = (rate3 = (rate2 = (rate1 = total)));
        int i2 = 0;
        while (i2 < step)
        {
            double rec = 0.0;
            double rec2 = 0.0;
            double rec3 = 0.0;
            double rec4 = 0.0;
            // Each run adds delta to one attribute only, in the order accel, max speed, drift,
            // stability. CalcRecord takes drift before max speed, so rate3 is drift and rate2 is
            // max speed.
            yield return base.StartCoroutine(CalcRecord(centerPathLengthList, driftDirList, (float)rate1 + delta, (float)rate3, (float)rate2, (float)rate4, delegate (double r)
            {
                rec = r;
            }));
            yield return base.StartCoroutine(CalcRecord(centerPathLengthList, driftDirList, (float)rate1, (float)rate3, (float)rate2 + delta, (float)rate4, delegate (double r)
            {
                rec2 = r;
            }));
            yield return base.StartCoroutine(CalcRecord(centerPathLengthList, driftDirList, (float)rate1, (float)rate3 + delta, (float)rate2, (float)rate4, delegate (double r)
            {
                rec3 = r;
            }));
            yield return base.StartCoroutine(CalcRecord(centerPathLengthList, driftDirList, (float)rate1, (float)rate3, (float)rate2, (float)rate4 + delta, delegate (double r)
            {
                rec4 = r;
            }));
            // Lower result time wins. On a tie the earlier attribute in the order accel, max
            // speed, drift, stability keeps the increase.
            if (rec <= rec2 && rec <= rec3 && rec <= rec4)
            {
                minRecFast = rec;
                rate1 += delta;
                minStatFast = new float[]
                {
                    rate1,
                    rate2,
                    rate3,
                    rate4
                };
            }
            else if (rec2 <= rec && rec2 <= rec3 && rec2 <= rec4)
            {
                minRecFast = rec2;
                rate2 += delta;
                minStatFast = new float[]
                {
                    rate1,
                    rate2,
                    rate3,
                    rate4
                };
            }
            else if (rec3 <= rec && rec3 <= rec2 && rec3 <= rec4)
            {
                minRecFast = rec3;
                rate3 += delta;
                minStatFast = new float[]
                {
                    rate1,
                    rate2,
                    rate3,
                    rate4
                };
            }
            else
            {
                minRecFast = rec4;
                rate4 += delta;
                minStatFast = new float[]
                {
                    rate1,
                    rate2,
                    rate3,
                    rate4
                };
            }
            // One frame per step spreads the simulations across frames.
            yield return null;
            i2++;
        }
        yield return null;
        yield break;
    }

    /// <summary>
    /// The whole race runs synchronously before the first yield, so resultTime has already fired
    /// when the caller's yield on this coroutine returns. The attribute values are truncated to
    /// int.
    /// </summary>
    private IEnumerator CalcRecord(List<double> centerPathLengthList, List<int> driftDirList, float accel, float drift, float maxspeed, float stability, Action<double> resultTime)
    {
        raceSim = new RaceSimulator(null, false);
        RaceSimulator.InitStaticVariable();
        calcRecordCB = CarAttributes.CreateBuilder();
        calcRecordCB.SetAttribAcc((int)accel);
        calcRecordCB.SetAttribMaxSpd((int)maxspeed);
        calcRecordCB.SetAttribDrift((int)drift);
        calcRecordCB.SetAttribStability((int)stability);
        CarAttributes performance = calcRecordCB.Build();
        raceSim.SetPerformance(performance);
        raceSim.SetPath(centerPathLengthList, driftDirList);
        raceSim.OnStart();
        // Ticks until the simulator reports isFinished, all within one frame.
        while (!raceSim.isFinished)
        {
            raceSim.Tick();
        }
        resultTime(raceSim.resultTime);
        yield return null;
        yield break;
    }

    /// <summary>
    /// winnerCallback receives true only when the first attribute set finishes strictly faster; a
    /// tie reports false. The path is built the same way as in SimulateTrackSuitable.
    /// </summary>
    public IEnumerator StartDummyRace(int trackID, TrackData trackData, CarAttributes dummyAttr1, CarAttributes dummyAttr2, Action<bool> winnerCallback)
    {
        List<double> centerPathLengthList = new List<double>();
        List<int> driftDirList = new List<int>();
        for (int i = 0; i < trackData.DriftRegions.Count; i++)
        {
            DriftArea d = trackData.DriftRegions[i];
            centerPathLengthList.Add(d.Start);
            centerPathLengthList.Add(d.End);
            driftDirList.Add(BattleCar.getDriftDir(d.Type));
        }
        centerPathLengthList.Add(trackData.Length - trackData.EndDistance);
        double dummy1Record = 0.0;
        double dummy2Record = 0.0;
        this.DummyRaceRecord(centerPathLengthList, driftDirList, dummyAttr1, delegate (double record)
        {
            dummy1Record = record;
        });
        // The two races run in separate frames.
        yield return null;
        this.DummyRaceRecord(centerPathLengthList, driftDirList, dummyAttr2, delegate (double record)
        {
            dummy2Record = record;
        });
        winnerCallback(dummy1Record < dummy2Record);
        yield return null;
        yield break;
    }

    /// <summary>
    /// Same simulation as CalcRecord, but it uses the given attributes unchanged and returns
    /// without yielding.
    /// </summary>
    private void DummyRaceRecord(List<double> centerPathLengthList, List<int> driftDirList, CarAttributes dummyAttr, Action<double> resultTime)
    {
        raceSim = new RaceSimulator(null, false);
        RaceSimulator.InitStaticVariable();
        raceSim.SetPerformance(dummyAttr);
        raceSim.SetPath(centerPathLengthList, driftDirList);
        raceSim.OnStart();
        while (!raceSim.isFinished)
        {
            raceSim.Tick();
        }
        resultTime(raceSim.resultTime);
    }

    /// <summary>
    /// Listener whose handlers do nothing; the constructor gives it to rsAnalyzer, so that
    /// simulator has a listener that ignores every event.
    /// </summary>
    private class DummyRaceListerner : IRaceEventListener
    {
        public DummyRaceListerner()
        {
        }

        public void OnCorner(bool isCorner, int dir, double raceTime, double realSpeed)
        {
        }

        public void ActionStep(double raceTime, double accumDistance)
        {
        }

        public void OnFinish(double raceTime, double realSpeed)
        {
        }

        public void Record(bool isCorner, double realSpeed)
        {
        }

        public void OnPhase(int nRegion, int oldPhase, int newPhase, double accumDistance)
        {
        }
    }
}
