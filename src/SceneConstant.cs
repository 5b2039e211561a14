/*& 씬 구성 단위*/
public enum SUB_SCENES {
    /// <summary>
    /// Values run implicitly from 0 to COUNT at 30, so inserting a member renumbers every later
    /// scene.
    /// </summary>
    EMPTY,
    MAIN,
    MYPARTS,
    DATE_MAP,
    MYGARAGE,
    MYFRIEND,
    FRIENDCANDIDATE,
    FRIENDGARAGE,
    SHOWROOM,
    MENTHOLROOM,
    NITROMAKE,
    CARSTORE,
    TEST_SCENE,
    SCRIPTTEST,
    GIRL_TEST_SCENE,
    BATTLE_MAP,
    INVENTORY,
    CAR_CUSTOMIZE,
    CUSTOM_DECAL,
    FITTING_ROOM,
    GIRLMAIN,
    WEEKLY_RACE,
    WORLD_RACE,
    MATCHING,
    COLLECTION,
    /// <summary>
    /// BATTLE_SUB_SCENES also has a member named BS_RESULT, with value 2 rather than 25 here, so
    /// qualify it with the enum name.
    /// </summary>
    BS_RESULT,
    EVENT_RACE,
    SERVER_TEST,
    EVENT_RACE_BATTLE_MAP,
    VS_RACE,
    COUNT
}

/** 배틀 씬 서브씬 */
public enum BATTLE_SUB_SCENES {
    /** 없음 */
    BS_EMPTY = 0,
    /** 여신 출현 */
    BS_GIRLAPPEAR,
    /** 결과 화면 */
    BS_RESULT,
    /** 여신 획득 화면 */
    BS_UNLOCKGIRL,
    /** count */
    COUNT
}

/** 로그인 서브씬 */
public enum ENTRY_SUB_SCENES {
    /** 하이브리드 로그인 */
    HSPLOGIN = 0,
    /** 최초 로그인 */
    FIRST,
    /** 업데이트 */
    CHECK_UPDATE,
    /** 회원 로그인*/
    MEMBERLOGIN,
    /** 회원 가입 */
    JOININ,
    /** 로그인 */
    SIGNIN,
    /** Count */
    COUNT
}
