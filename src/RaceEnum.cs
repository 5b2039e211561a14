/** 레이스 액션 타입 */
public enum ACTION_TYPE
{
    NONE = 0,
    RACING_START,
    GEAR_CHANGE,
    DRIFT_START,
    DRIFT,
    DRIFT_END,
    COUNT
}

public enum BattleCarType
{
    PLAYER = 0,
    AI,
    COUNT
}

/// <summary>
/// The values are powers of two, so they can be combined bitwise. For example, PREVENTMISS |
/// CHAINBOOSTER is 5, which has no named member.
/// </summary>
public enum BuffType
{
    NONE = 0,
    PREVENTMISS = 1,
    GOODUPGRADE = 2,
    CHAINBOOSTER = 4
}

/** 카메라 모드 */
public enum CAMERA_MODE
{
    READY = 0,
    NORMAL,
    NORMAL_DRAMATIC,
    DRIFT_NORMAL,
    DRIFT_DRAMATIC,
    BOOSTER,
    GOAL_FAR,
    GOAL_NEAR,
    COUNT
}

/** 카메라 타입 */
public enum CAMERA_TYPE
{
    /// <summary>
    /// NONE and READY both equal 0, so a value of 0 compares equal to either name. COUNT is 12, one
    /// past RACING_RISKY.
    /// </summary>
    NONE = 0,
    READY = 0,
    READY_COUNT1 = 1,
    READY_COUNT2 = 2,
    RACING_STRAIGHT = 3,
    RACING_STRAIGHT_SURVIVAL = 4,
    RACING_DRIFT_PREPARE = 5,
    RACING_DRIFT_IN = 6,
    RACING_DRIFT = 7,
    RACING_DRIFT_OUT = 8,
    RACING_GOAL_PREPARE = 9,
    RACING_GOAL = 10,
    RACING_RISKY = 11,
    COUNT = 12
}

/** 차량 능력치 */
public enum CarStats
{
    MAXIMUM_GEAR = 0,
    ACCEL,
    DRIFT,
    GEARBOX,
    BOOST,
    BOOST_RECHARGE,
    BOOST_DURATION,
    BOOST_ACCEL,
    START_JUDGMENT,
    COUNT
}

/** 드리프트 타입 */
public enum DRIFT_TYPE
{
    RIGHT_90_00 = 0,
    /// <summary>
    /// This is an alias for 0, so numbering resumes from it: RIGHT_90_01 is 1 and LEFT_180_0 is 5.
    /// </summary>
    RIGHT_90_0 = RIGHT_90_00,
    RIGHT_90_01,
    RIGHT_180_0,
    LEFT_90_00,
    LEFT_90_01,
    LEFT_180_0
}

/** 엔진 상태 */
public enum ENGINE_STATE
{
    ENGINE_START = 0,
    ENGINE_ACCEL,
    ENGINE_DECEL,
    ENGINE_DRIFT,
    COUNT
}

/** 레이스 상태 */
public enum RACE_STATE
{
    LOADING = 0,
    READY,
    /// <summary>
    /// Because of the aliases, values run READY=1, RACING=2, END=3, RESULT=4, so COUNT is 5 even
    /// though nine names are declared.
    /// </summary>
    START_READY = READY,
    RACING,
    END,
    FINISHED = END,
    RESULT,
    COUNT
}
