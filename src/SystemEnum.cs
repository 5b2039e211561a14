/** 번들 저장 방식 */
public enum BUNDLE_SAVE_OPTION
{
    MANUAL_RAW = 0,
    MANUAL_COMPRESSED,
    UNITY_CACHE
}

public enum EventCheckerType
{
    NORMAL = 0,
    NOTICE,
    STOREPOPUP
}

public enum GirlImageComposeType
{
    Undetermined = 0,
    Procedural,
    Static
}

/** 알림 타입 */
public enum NOTIFY_TYPE
{
    ACHIEVEMENT = 0,
    DAILYREWARD,
    PACKAGEREWARD,
    SPOTSALE,
    COUNT
}

/** 그래픽 품질 */
public enum QUALITY
{
    /// <summary>
    /// The letter prefixes make the names sort alphabetically in the same order as their values, 0
    /// to 5.
    /// </summary>
    a_FASTEST = 0,
    b_FAST,
    c_SIMPLE,
    d_GOOD,
    e_Beautiful,
    f_Fantastic
}

/** 화면 위치 */
public enum ScreenPosition
{
    /// <summary>
    /// Values follow a 3x3 grid read row by row, so value = row*3 + column. For example,
    /// LowerMiddle = 2*3 + 1 = 7.
    /// </summary>
    UpperLeft = 0,
    UpperMiddle,
    UpperRight,
    Left,
    Middle,
    Right,
    LowerLeft,
    LowerMiddle,
    LowerRight
}
