/// <summary>
/// Declares integer enums for Android activity results, Facebook app requests and profile image
/// sizes, ad banners and in-app results, Google Play Games states, status and result codes, and
/// Instagram posting results. None of them holds behavior. Members with explicit values keep those
/// integers, so casting an int to one of these enums depends on the exact numbers, not on member
/// order.
/// </summary>
public enum AdroidActivityResultCodes
{
    /// <summary>
    /// RESULT_OK is -1, so a zero-initialized value reads as RESULT_CANCELED rather than success.
    /// </summary>
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1
}

public enum FBAppRequestActionType
{
    Send = 0,
    AskFor,
    Turn,
    Undefined
}

public enum FBAppRequestState
{
    Pending = 0,
    Deleted
}

public enum FacebookProfileImageSize
{
    large = 0,
    normal,
    small,
    square
}

/// <summary>
/// Values start at 1, so a zero-initialized GADBannerSize matches no named member.
/// </summary>
public enum GADBannerSize
{
    BANNER = 1,
    SMART_BANNER = 2,
    FULL_BANNER = 3,
    LEADERBOARD = 4,
    MEDIUM_RECTANGLE = 5
}

public enum GADInAppResolution
{
    RESOLUTION_SUCCESS = 0,
    RESOLUTION_FAILURE,
    RESOLUTION_INVALID_PRODUCT,
    RESOLUTION_CANCELLED
}

public enum GPAchievementState
{
    STATE_UNLOCKED = 0,
    STATE_REVEALED,
    STATE_HIDDEN
}

public enum GPAchievementType
{
    TYPE_STANDARD = 0,
    TYPE_INCREMENTAL
}

/// <summary>
/// The members are listed out of numeric order, but their values are explicit, so
/// default(GPBoardTimeSpan) is TODAY (0), not ALL_TIME.
/// </summary>
public enum GPBoardTimeSpan
{
    ALL_TIME = 2,
    WEEK = 1,
    TODAY = 0
}

public enum GPCollectionType
{
    GLOBAL = 0,
    FRIENDS
}

public enum GPConnectionState
{
    STATE_UNCONFIGURED = 0,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

/// <summary>
/// Values start at 1, so a value of 0 matches neither member.
/// </summary>
public enum GPGameRequestType
{
    TYPE_GIFT = 1,
    TYPE_WISH = 2
}

public enum GPLogLevel
{
    VERBOSE = 0,
    INFO,
    WARNING,
    ERROR
}

/// <summary>
/// The codes are sparse: 8 to 13 and 16 to 1999 are unnamed, and 2000 onward covers write and key
/// errors. Casting an unnamed int still succeeds, but ToString then gives the bare number.
/// </summary>
public enum GP_AppStateStatusCodes
{
    STATUS_OK = 0,
    STATUS_INTERNAL_ERROR = 1,
    STATUS_CLIENT_RECONNECT_REQUIRED = 2,
    STATUS_NETWORK_ERROR_STALE_DATA = 3,
    STATUS_NETWORK_ERROR_NO_DATA = 4,
    STATUS_NETWORK_ERROR_OPERATION_DEFERRED = 5,
    STATUS_NETWORK_ERROR_OPERATION_FAILED = 6,
    STATUS_DEVELOPER_ERROR = 7,
    STATUS_INTERRUPTED = 14,
    STATUS_TIMEOUT = 15,
    STATUS_WRITE_OUT_OF_DATE_VERSION = 2000,
    STATUS_WRITE_SIZE_EXCEEDED = 2001,
    STATUS_STATE_KEY_NOT_FOUND = 2002,
    STATUS_STATE_KEY_LIMIT_EXCEEDED = 2003
}

/// <summary>
/// Shares -1, 0 and 1 with AdroidActivityResultCodes, so those three values keep matching names
/// when cast between the two enums. Game-specific results start at 10001.
/// </summary>
public enum GP_GamesActivityResultCodes
{
    RESULT_OK = -1,
    RESULT_CANCELED = 0,
    RESULT_FIRST_USER = 1,
    RESULT_RECONNECT_REQUIRED = 10001,
    RESULT_SIGN_IN_FAILED = 10002,
    RESULT_LICENSE_FAILED = 10003,
    RESULT_APP_MISCONFIGURED = 10004,
    RESULT_LEFT_ROOM = 10005,
    RESULT_NETWORK_FAILURE = 10006,
    RESULT_SEND_REQUEST_FAILED = 10007,
    RESULT_INVALID_ROOM = 10008
}

public enum GP_InvitationType
{
    INVITATION_TYPE_REAL_TIME = 0,
    INVITATION_TYPE_TURN_BASED
}

public enum GP_QuestSortOrder
{
    SORT_ORDER_RECENTLY_UPDATED_FIRST = 0,
    SORT_ORDER_ENDING_SOON_FIRST
}

/// <summary>
/// Values start at 1, so 0 matches no quest state.
/// </summary>
public enum GP_QuestState
{
    STATE_UPCOMING = 1,
    STATE_OPEN,
    STATE_ACCEPTED,
    STATE_COMPLETED,
    STATE_EXPIRED,
    STATE_FAILED
}

public enum GP_RTM_MessageType
{
    Reliable = 0,
    Unreliable
}

/// <summary>
/// Uses the same values as GP_RTM_MessageType, so casting between the two maps Reliable to RELIABLE
/// and Unreliable to UNRELIABLE.
/// </summary>
public enum GP_RTM_PackageType
{
    RELIABLE = 0,
    UNRELIABLE
}

public enum GP_RTM_ParticipantStatus
{
    STATUS_NOT_INVITED_YET = 0,
    STATUS_INVITED,
    STATUS_JOINED,
    STATUS_DECLINED,
    STATUS_LEFT,
    STATUS_FINISHED,
    STATUS_UNRESPONSIVE
}

/// <summary>
/// ROOM_VARIANT_DEFAULT sits at -1, which leaves 0, the default value, as ROOM_STATUS_INVITING.
/// </summary>
public enum GP_RTM_RoomStatus
{
    ROOM_VARIANT_DEFAULT = -1,
    ROOM_STATUS_INVITING = 0,
    ROOM_STATUS_AUTO_MATCHING = 1,
    ROOM_STATUS_CONNECTING = 2,
    ROOM_STATUS_ACTIVE = 3
}

public enum GP_TBM_MatchStatus
{
    MATCH_STATUS_AUTO_MATCHING = 0,
    MATCH_STATUS_ACTIVE,
    MATCH_STATUS_COMPLETE,
    MATCH_STATUS_EXPIRED,
    MATCH_STATUS_CANCELED
}

public enum GP_TBM_MatchTurnStatus
{
    MATCH_TURN_STATUS_INVITED = 0,
    MATCH_TURN_STATUS_MY_TURN,
    MATCH_TURN_STATUS_THEIR_TURN,
    MATCH_TURN_STATUS_COMPLETE
}

public enum GP_TBM_MatchesSortOrder
{
    SORT_ORDER_MOST_RECENT_FIRST = 0,
    SORT_ORDER_SOCIAL_AGGREGATION
}

public enum GoogleGender
{
    Unknown = 0,
    Male,
    Female
}

public enum InstagramPostResult
{
    RESULT_OK = 0,
    NO_APPLICATION_INSTALLED,
    USER_CANCELLED,
    SYSTEM_VERSION_ERROR,
    INTERNAL_EXCEPTION
}
