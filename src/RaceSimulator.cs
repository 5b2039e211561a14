/*
 * Simulates one car's progress along a track in fixed 0.02-second steps, so results do not depend
 * on frame rate. The track is a list of cumulative boundary distances that alternate straight and
 * corner, starting with a straight. On straights speed follows the acceleration parameters and in
 * corners the drift ones, and before a corner the car brakes down to maxSpeedAtDrift. Callers
 * construct it, call SetPath, then SetPerformance and OnStart (which derives the parameters), then
 * Tick once per update. SpeedAttacher boosts add extra simulated time, every step reports to the
 * listener, and SpeedModifier is a separate fixed-update ramp component.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class RaceSimulator
{
    /// <summary>
    /// Phase ids passed as old and new values to the listener's OnPhase; racePhase holds the
    /// current one.
    /// </summary>
    static public int R_ACCEL = 1;
    static public int R_SPEED = 2;
    static public int R_DRIFT = 3;
    static public int R_STABIITY = 4;
    static public int R_BREAK = 5;

    /// <summary>
    /// Fixed simulation step in seconds; each pass of the loop in Tick advances exactly this much,
    /// 50 passes per simulated second.
    /// </summary>
    private const double deltaT = 0.02;
    private IRaceEventListener listener;

    /// <summary>
    /// Total distance driven, in the same units as the centerPathLengthList boundaries it is
    /// compared against.
    /// </summary>
    public double accumDistance;
    public double speed = 0; // m/s
    /// <summary>
    /// Speed reported outside: speed scaled up by the current boost, and after the finish decayed
    /// by 0.4 per Tick down to zero.
    /// </summary>
    public double realSpeed;
    public bool isCorner = false;
    /// <summary>
    /// Number of boundaries passed; starting from zero, even values mean a straight and odd ones a
    /// corner, since isCorner flips at each boundary.
    /// </summary>
    public int trackPosIndex = 0;

    /// <summary>
    /// Ascending cumulative distances where each straight or corner ends, the last entry being the
    /// finish; driftDirList holds one direction per straight-corner pair.
    /// </summary>
    private List<double> centerPathLengthList = new List<double>();
    private List<int> driftDirList = new List<int>();

    /// <summary>
    /// Tuning offsets loaded by InitStaticVariable; 1 to 7 feed, in order, acceleration, straight
    /// drag, drift acceleration, drift drag, maxSpeedAtDrift, sLimit and dLimit.
    /// </summary>
    public static double statOffset1;
    public static double statOffset2;
    public static double statOffset3;
    public static double statOffset4;
    public static double statOffset5;
    public static double statOffset6;
    public static double statOffset7;

    // Nothing to do outside
    private double sLimit;
    /// <summary>
    /// dLimit caps speed in corners and sLimit on straights, in m/s; the accel and drag params
    /// shape the speed update and breakR is the braking loss per second;
    /// CalcInitialAccelNLeanFactor sets all of them.
    /// </summary>
    private double dLimit;
    private double accelParam;
    private double speedRParam;
    private double driftAccelParam;
    private double driftSpeedRParam;
    private double breakR;

    private List<SpeedAttacher> speedAttacherList = new List<SpeedAttacher>();
    public CarAttributes performance;

    /// <summary>
    /// Seconds of braking still to run before the next corner; while positive it overrides the
    /// normal speed update.
    /// </summary>
    private double decelTime;
    /// <summary>
    /// Highest speed allowed into a corner; braking starts early enough to reach it at the corner's
    /// start.
    /// </summary>
    private double maxSpeedAtDrift = 50;//m/s

    /// <summary>
    /// Simulated time owed but not yet stepped; Tick adds deltaT plus any boost and steps while it
    /// is positive, so a deficit carries over: 0.023 runs two steps and leaves -0.017, and the next
    /// plain Tick brings it to 0.003 for one step.
    /// </summary>
    private double vTime = 0;

    //Race data, initialized

    public int racePhase = R_ACCEL;
    public bool isFinished = false;
    public double raceTime = 0;
    private bool bLog = false;

    /// <summary>
    /// A null listener is replaced by the no-op DefListener so every callback can be made
    /// unconditionally; performance starts at 100 in all four attributes.
    /// </summary>
    public RaceSimulator(IRaceEventListener l, bool _bLog = false)
    {
        listener = l != null ? l : new DefListener();
        bLog = _bLog;
        speed = 0; // m/s

        performance = CarAttributes.CreateBuilder().
            SetAttribAcc(100).SetAttribDrift(100).SetAttribMaxSpd(100).SetAttribStability(100).
            Build();
    }

    /// <summary>
    /// Stores both lists by reference; every step reads them directly.
    /// </summary>
    public void SetPath(List<double> c, List<int> d) 
    {
        centerPathLengthList = c;
        driftDirList = d;
    }

    public void SetPerformance(CarAttributes carAttributes)
    {
        performance = carAttributes;

        // Log base 20 of four times stability, times 15: stability 100 gives log20(400) = 2, so 30
        // m/s; CalcInitialAccelNLeanFactor overwrites this value.
        maxSpeedAtDrift = System.Math.Log(performance.AttribStability * 4d, 20d) * 15d;

    }

    public void SetSpeedAttacher(double amount, double duration)
    {
        // The total extra time is amount times duration over 27.7, and its share per step over
        // duration/deltaT steps becomes the peak; amount 5 over 0.5 s gives 0.0903 s over 25
        // steps, a peak of 0.00361 s per step, which scales realSpeed by about 1.18.
        double amt = amount * duration / 27.7d;
        SpeedAttacher sa = new SpeedAttacher(amt / (duration / deltaT), duration);
        speedAttacherList.Add(sa);
    }

    private double Lerp(double s, double e, double f)
    {
        return s + (e - s) * f;
    }

    /// <summary>
    /// Throttle factor: 1 up to limit, 0 above limit times (1 + speedLimitBand), linear between;
    /// with limit 50 and band 0.1, speed 52.5 gives (55 - 52.5) / 5 = 0.5.
    /// </summary>
    private double SpeedLimit(double speed, double limit)
    {
        if (speed <= limit) return 1;
        double endLimit = (1 + speedLimitBand) * limit;
        if (speed > endLimit) return 0;
        return (endLimit - speed) / (limit * speedLimitBand);
    }
    public static double speedFactor = 1.07;

    /// <summary>
    /// Refreshes every tunable static from GameData, passing the field's current value as the last
    /// argument of each lookup; these statics are shared by all simulators.
    /// </summary>
    public static void InitStaticVariable()
    {
        GameData gameData = GameData.Instance;

        StartBoostSpeedup = gameData.GetVConst("startBoostSpeedup", 0, StartBoostSpeedup);
        StartBoostDuration = gameData.GetVConst("startBoostDuration", 0, StartBoostDuration);
        TimingBonusSpeedup = gameData.GetVConst("timingBonusSpeedup", 0, TimingBonusSpeedup);
        TimingGoodDuration = gameData.GetVConst("timingGoodDuration", 0, TimingGoodDuration);
        TimingGreatDuration = gameData.GetVConst("timingGreatDuration", 0, TimingGreatDuration);
        TimingPerfectDuration = gameData.GetVConst("timingPerfectDuration", 0, TimingPerfectDuration);
        TimingBadSpeedPenalty = gameData.GetVConst("timingBadSpeedPenalty", 0, TimingBadSpeedPenalty);
        TimingBadDuration = gameData.GetVConst("timingBadDuration", 0, TimingBadDuration);
        TimingMissSpeedPenalty = gameData.GetVConst("timingMissSpeedPenalty", 0, TimingMissSpeedPenalty);
        TimingMissDuration = gameData.GetVConst("timingMissDuration", 0, TimingMissDuration);
        BoostSpeedup = gameData.GetVConst("boostSpeedup", 0, BoostSpeedup);
        BoostDuration = gameData.GetVConst("boostDuration", 0, BoostDuration);
        speedLimitBand = gameData.GetVConst("speedLimitBand", 0, speedLimitBand);
        statOffset1 = gameData.GetVConst("statOffset", 0, statOffset1);
        statOffset2 = gameData.GetVConst("statOffset", 1, statOffset2);
        statOffset3 = gameData.GetVConst("statOffset", 2, statOffset3);
        statOffset4 = gameData.GetVConst("statOffset", 3, statOffset4);
        statOffset5 = gameData.GetVConst("statOffset", 4, statOffset5);
        statOffset6 = gameData.GetVConst("statOffset", 5, statOffset6);
        statOffset7 = gameData.GetVConst("statOffset", 6, statOffset7);
        statModifier1 = gameData.GetVConst("statModifier", 0, statModifier1);
        statModifier2 = gameData.GetVConst("statModifier", 1, statModifier2);
        statModifier3 = gameData.GetVConst("statModifier", 2, statModifier3);
        statModifier4 = gameData.GetVConst("statModifier", 3, statModifier4);
        statModifier5 = gameData.GetVConst("statModifier", 4, statModifier5);
        statModifier6 = gameData.GetVConst("statModifier", 5, statModifier6);
        statModifier7 = gameData.GetVConst("statModifier", 6, statModifier7);

        maxSpeedLimitBegin = gameData.GetVConstNumber("maxSpeedLimitBegin", maxSpeedLimitBegin);
        maxSpeedLimitEnd = gameData.GetVConstNumber("maxSpeedLimitEnd", maxSpeedLimitEnd);
        maxDriftSpeedLimitBegin = gameData.GetVConstNumber("maxDriftSpeedLimitBegin", maxDriftSpeedLimitBegin);
        maxDriftSpeedLimitEnd = gameData.GetVConstNumber("maxDriftSpeedLimitEnd", maxDriftSpeedLimitEnd);
    }
    public static double StartBoostSpeedup = 5; // km/h
    public static double StartBoostDuration = 0.5;
    public static double TimingBonusSpeedup = 1.5;
    public static double TimingGoodDuration = 0.07;
    public static double TimingGreatDuration = 0.1;
    public static double TimingPerfectDuration = 0.15;
    public static double TimingBadSpeedPenalty = -3;
    public static double TimingBadDuration = 0.15;
    public static double TimingMissSpeedPenalty = -12;
    public static double TimingMissDuration = 0.6;
    public static double BoostSpeedup = 2.5;
    public static double BoostDuration = 1;
    public static GRADE_TYPE EnemyInActionGrade = GRADE_TYPE.GOOD;
    public static GRADE_TYPE EnemyOutActionGrade = GRADE_TYPE.GREAT;


    public static double maxSpeedLimitBegin = 180; // km/h
    public static double maxSpeedLimitEnd = 420; // km/h
    public static double maxDriftSpeedLimitBegin = 120; // km/h
    public static double maxDriftSpeedLimitEnd = 200; // km/h
    public static double speedLimitBand = 0.1; // 10% of upper limit wil be acceleration band

    public static double statModifier1 = 0.1;
    public static double statModifier2 = 0.1;
    public static double statModifier3 = 0.1;
    public static double statModifier4 = 0.1;
    public static double statModifier5 = 0.1;
    public static double statModifier6 = 1;
    public static double statModifier7 = 1;

    /// <summary>
    /// Derives the car's parameters from its attributes; each Lerp fraction is offset plus modifier
    /// times attribute, over 2500, and for the drag terms it is inverted so a higher attribute
    /// gives less drag. With no performance or zero acceleration it returns early and the previous
    /// values stay.
    /// </summary>
    public void CalcInitialAccelNLeanFactor()
    {
        InitStaticVariable();
        if (performance == null) return;
        if (performance.AttribAcc == 0) return; 

        double offset1 = statOffset1;
        double offset2 = statOffset2;
        double offset3 = statOffset3;
        double offset4 = statOffset4;
        double offset5 = statOffset5;
        double offset6 = statOffset6;
        double offset7 = statOffset7;

        double mod1 = statModifier1;
        double mod2 = statModifier2;
        double mod3 = statModifier3;
        double mod4 = statModifier4;
        double mod5 = statModifier5;
        double mod6 = statModifier6;
        double mod7 = statModifier7;

        double totalStat = performance.AttribAcc + 
                           performance.AttribMaxSpd + 
                           performance.AttribStability +
                           performance.AttribDrift;
        // With offset 0, modifier 0.1 and a total of 400: log10(40) * 20 + 40 = 72.04, divided by
        // about 3.6 gives 20.01 m/s; a non-positive log argument yields infinity or NaN.
        maxSpeedAtDrift = (System.Math.Log(offset5 + totalStat * mod5, 10) * 20d + 40) / 3.600010080028224d;//m/s
        // Multiplying by 27.7777/100 turns the km/h Lerp result into m/s: MaxSpd 100 with offset 0
        // and modifier 1 gives Lerp(180, 420, 0.04) = 189.6 km/h, or 52.67 m/s.
        sLimit = Lerp(maxSpeedLimitBegin, maxSpeedLimitEnd, (offset6 + mod6 * performance.AttribMaxSpd) / 2500d) * 27.7777d / 100d;
        dLimit = Lerp(maxDriftSpeedLimitBegin, maxDriftSpeedLimitEnd, (offset7 + mod7 * performance.AttribStability) / 2500d) * 27.7777d / 100d;
        accelParam = Lerp(5, 7, (offset1 + mod1 * performance.AttribAcc) / 2500d);
        // Acceleration 100 with offset 0 and modifier 0.1 gives a fraction of 2490/2500 = 0.996,
        // so speedRParam is about 0.000798.
        speedRParam = Lerp(0.0004, 0.0008, (-offset2 + 2500 - mod2 * performance.AttribAcc) / 2500d);
        driftAccelParam = Lerp(4, 7, (offset3 + mod3 * performance.AttribDrift) / 2500d);
        driftSpeedRParam = Lerp(0.0006, 0.001, (-offset4 + 2500 - mod4 * performance.AttribDrift) / 2500d);
        breakR = GameData.Instance.GetVConstNumber("breakR", 10);
    }

    /// <summary>
    /// Advances the race by one deltaT of real time, running as many fixed steps as vTime allows;
    /// raceTime grows by deltaT per call however many steps run, so boost steps add distance but
    /// not time.
    /// </summary>
    public void Tick()
    {
        // Accelerate from speed attacher
        foreach (SpeedAttacher sa in speedAttacherList)
            sa.Update(deltaT);

        // Attachers keep ticking after the finish, but the car itself only loses realSpeed.
        if (isFinished == true)
        {
            realSpeed -= 0.4;
            if (realSpeed < 0) realSpeed = 0;
            
            return;
        }

        // Sum of the current per-step boost of every running attacher; it is the extra seconds
        // added to vTime in this call.
        double extraInstAcc = 0;
        foreach (SpeedAttacher sa in speedAttacherList)
        {
            if (!sa.isFinish)
                extraInstAcc += sa.realAmount;
        }

        // Only the last attacher is checked, so at most one finished attacher is removed per call.
        int cnt = speedAttacherList.Count;
        if (cnt > 0 && speedAttacherList[cnt - 1].isFinish)
        {
            speedAttacherList.RemoveAt(cnt - 1);
        }

		vTime += deltaT + extraInstAcc;

        // Show the actual acceleration
        realSpeed = speed * (1 + extraInstAcc / deltaT);

        while (vTime > 0)
        {
            // Braking distance is the mean of current and target speed times the braking time
            // (speed - maxSpeedAtDrift) / breakR; speed 40, target 30 and breakR 10 give 1 s and
            // 35 m, so braking starts once the next corner is nearer than 35.
            if (decelTime <= 0 && speed > maxSpeedAtDrift)
            {
                double l2 = (speed + maxSpeedAtDrift) / 2d;

                double decelDist = l2 * ((speed - maxSpeedAtDrift) / breakR);
                
                // On a straight (even index) the next corner starts at this boundary; in a corner
                // the check looks one boundary ahead; both skip the final boundary, the finish.
                if (trackPosIndex % 2 == 0 && trackPosIndex < centerPathLengthList.Count-1)
                {
                    if (centerPathLengthList[trackPosIndex] - accumDistance < decelDist)
                    {
                        decelTime = (speed - maxSpeedAtDrift) / breakR;
                    }
                } 
                else if ((trackPosIndex + 1) % 2 == 0 && trackPosIndex + 1 < centerPathLengthList.Count - 1)
                {
                    if (centerPathLengthList[trackPosIndex + 1] - accumDistance < decelDist)
                    {
                        decelTime = (speed - maxSpeedAtDrift) / breakR;
                    }
                }
            }

            int phase;
            if (decelTime > 0)
            {
                decelTime -= deltaT;

                if (decelTime >= 0)
                {
                    speed -= breakR * deltaT;// decel...
                    phase = R_BREAK;
                }
                else
                {
					// Braking ends inside this step: the first deltaT + decelTime seconds brake
					// and the rest accelerates as in a corner; with 0.005 s left before the step,
					// 0.005 s brakes and 0.015 s accelerates.
					double dtLeft = deltaT + decelTime;
					speed -= breakR * dtLeft;// decel...
					dtLeft = deltaT - dtLeft;

                    double limitMulDrift = SpeedLimit(speed, dLimit);
                    phase = (limitMulDrift < 1) ? R_STABIITY : R_DRIFT;
					speed += limitMulDrift * (driftAccelParam - driftSpeedRParam * (speed * speed) - 30 * driftSpeedRParam * speed) * dtLeft;
                }
            }
            else if (isCorner == true)
            {
                double limitMulDrift = SpeedLimit(speed, dLimit);
                phase = (limitMulDrift < 1) ? R_STABIITY : R_DRIFT;
                // Drag is quadratic plus linear in speed, so speed climbs until driftAccelParam
                // equals the drag, and SpeedLimit tapers the gain in the band above dLimit.
                speed += limitMulDrift * (driftAccelParam-driftSpeedRParam * (speed * speed) - 30 * driftSpeedRParam * speed) * deltaT;
            }
            else
            {
                // Straights use the same form with the straight params and sLimit; R_SPEED marks
                // steps where the cap throttles.
                double limitMulSpeed = SpeedLimit(speed, sLimit);
                phase = (limitMulSpeed < 1) ? R_SPEED : R_ACCEL;
                speed += limitMulSpeed* (accelParam-speedRParam * (speed * speed) - 30 * speedRParam * speed) * deltaT;
            }
            // OnPhase fires only on a change, with the old and new phase.
            if (phase != racePhase)
            {
                listener.OnPhase(trackPosIndex, racePhase, phase, accumDistance);
                racePhase = phase;
            }
            if (speed < 0) speed = 0;
            if(isFinished == false)
            {
                if (realSpeed < 0) realSpeed = 0;
            }

            // Distance uses the raw simulated speed times speedFactor, not realSpeed; boosts show
            // up as extra steps instead.
            double distDelta = deltaT * speed * speedFactor;
            accumDistance += distDelta;
            // At most one boundary is passed per step, and each crossing flips between straight
            // and corner.
            if (trackPosIndex < centerPathLengthList.Count &&
                centerPathLengthList[trackPosIndex] <= accumDistance)
            {
                trackPosIndex++;
                isCorner = !isCorner;
                if (trackPosIndex < centerPathLengthList.Count)
                {
                    // One direction per corner: boundaries 1 (entering the first corner) and 2
                    // (leaving it) both read entry 0, boundaries 3 and 4 read entry 1.
                    int dir = driftDirList[((trackPosIndex - 1) / 2)];
                    listener.OnCorner(isCorner, dir, raceTime, realSpeed);
                }
                if (trackPosIndex == centerPathLengthList.Count)
                {
                    // Interpolates the finish inside this step from the distance left before it
                    // over realSpeed times speedFactor; boundary 1000, 999.2 before the step and
                    // realSpeed 40 give 0.8 / 42.8 = 0.0187 s added to raceTime, which this call
                    // has not advanced yet.
                    double lackingDistance = centerPathLengthList[centerPathLengthList.Count - 1] - (accumDistance - distDelta);
                    double secLack = lackingDistance / (realSpeed * speedFactor);
                    isFinished = true;
                    listener.OnPhase(trackPosIndex, racePhase, phase, centerPathLengthList[centerPathLengthList.Count - 1]);
                    listener.OnFinish(raceTime + secLack, realSpeed);
                    resultTime = raceTime + secLack;
                }
            }

            // Called on every step, including the extra ones from boosts.
            listener.ActionStep(raceTime, accumDistance);
            listener.Record(isCorner, realSpeed);

            vTime -= deltaT;
        }
        raceTime += deltaT;
    }
    /// <summary>
    /// Finish time in seconds, set when the last boundary is passed.
    /// </summary>
    public double resultTime;
    /// <summary>
    /// Puts the car at distance zero, at rest and on a straight; trackPosIndex, raceTime, racePhase
    /// and isFinished are left as they are.
    /// </summary>
    public void ResetToStartPos()
    {
        accumDistance = 0;
        speed = 0;
        realSpeed = 0;
        isCorner = false;
    }

    /// <summary>
    /// Zeroes the clock and speeds and recomputes the parameters; InitStaticVariable runs again
    /// inside CalcInitialAccelNLeanFactor.
    /// </summary>
    public void OnStart()
    {
        raceTime = 0d;
        vTime = 0;
        speed = 0;
        realSpeed = 0;
        InitStaticVariable();
        CalcInitialAccelNLeanFactor();
    }
    private class DefListener : IRaceEventListener
    {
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

/// <summary>
/// Temporary boost whose value ramps linearly from 0 up to amount over duration, back to 0 over a
/// second duration, and then reports isFinish.
/// </summary>
public class SpeedAttacher
{
    public double duration;
    public double amount;
    
    public double realAmount; // varying 'current state'
    public bool isFinish;
    
    private bool isDead;
    private double realDuration;

    public SpeedAttacher(double _amount, double _duration)
    {
        amount = _amount;
        duration = _duration;
        realAmount = 0d;
        realDuration = 0d;
    }

    private double Lerp(double s, double e, double f)
    {
        return s + (e - s) * f;
    }

    /// <summary>
    /// Call once per step before reading realAmount; with duration 0.5 and steps of 0.02,
    /// realAmount peaks at 0.5 s and isFinish is set once elapsed time passes 1.0 s, after which
    /// realAmount keeps its last value.
    /// </summary>
    public void Update(double deltaT)
    {
        realDuration += deltaT;
        if (realDuration > duration*2)
        {
            isFinish = true;
            return;
        }

        if (realDuration > duration)
        {
            isDead = true;
        }
        if (!isDead)
        {
            realAmount = Lerp(0d, amount, realDuration / duration);
        }
        else
        {
            realAmount = Lerp(amount, 0d, (realDuration - duration) / duration);
        }
    }
}



/// <summary>
/// Ramp driven by FixedUpdate: after Init, realAmount rises to amount by deadTime, then falls, and
/// the component destroys itself once it is back near zero.
/// </summary>
public class SpeedModifier : MonoBehaviour
{
    public float deadTime;
    public float amount;
    public float realAmount; // varying 'current state'
    private float duration = 1;

    /// <summary>
    /// FixedUpdate does nothing until this runs; deadTime is the moment of the peak.
    /// </summary>
    public void Init(float _amount, float _duration)
    {
        amount = _amount;
        duration = _duration;
        deadTime = Time.fixedTime + _duration;
        initDone = true;
    }

    private bool isDead;
    private bool initDone;

    void FixedUpdate()
    {
        if (initDone == false) return;
        if (Time.fixedTime > deadTime)
        {
            isDead = true;
        }
        if (!isDead)
        {
            // Before deadTime the factor runs from 0 up to 1, so realAmount ramps up to amount and
            // then falls from there after deadTime.
            realAmount = Mathf.Lerp(0f, amount, 1f - (deadTime - Time.fixedTime) / duration);
        }
        else
        {
            realAmount = Mathf.Lerp(amount, 0f, (Time.fixedTime - deadTime) / duration);
        }
        // Mathf.Lerp clamps its factor, so realAmount reaches 0 one duration after deadTime at the
        // latest; with an amount of magnitude 0.1 or less the component is removed on the first
        // step after deadTime.
        if (isDead == true && Mathf.Abs(realAmount) <= 0.1f)
        {
            Destroy(this);
        }
    }
}
