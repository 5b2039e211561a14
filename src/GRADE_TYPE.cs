/** 그레이드 타입  */
public enum GRADE_TYPE
{
    NONE = 0,
    NORMAL = NONE,
    /** 실패 */
    MISS,
    /** 보통 */
    BAD,
    /** 좋음 */
    GOOD,
    /** 엄청 좋음 */
    GREAT,
    /** 최상 */
    PERFECT,
    /// <summary>
    /// COUNT is 6, one past PERFECT, so arrays indexed by grade need six slots.
    /// </summary>
    COUNT
}
