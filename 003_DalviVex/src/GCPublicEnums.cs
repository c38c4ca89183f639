namespace DalviVex
{
    /// <summary>
    /// This enum defines the log-in type from client
    /// This enum is used in Log-in API
    /// </summary>
    public enum GCLogInType
    {
        /// <summary>
        /// Numbering starts at 1, so an unset GCLogInType holds 0, which matches no member.
        /// </summary>
        FACEBOOK_USER = 1,
        GAME_CENTER_USER = 2,
        EMAIL_USER = 3,
        GOOGLE_PLUS_USER = 4,
        OTHER_ACCOUNT_USER = 5
    }

    /// <summary>
    /// This enum represent the return type of the cloud server
    /// </summary>
    public enum GCRetCode 
    {
        OK = 0,
        INITIALISED = 100,
        DUPLICATE_REQUEST = 111,
        NO_DATA = 404,
        ERROR = -100,
        UNINITIALISED = -101,
        APP_VERSION_INVALID = -102,
        /// <summary>
        /// From here on, codes reuse HTTP status numbers with the sign flipped, e.g. 403 becomes
        /// -403.
        /// </summary>
        NOT_AUTHORISED = -403,
        NOT_FOUND = -404,
        CONFLICT = -409,
        PRECONDITION_FAILED = -412,
        I_AM_A_TEAPOT = -418,
        ENHANCE_YOUR_CALM = -420,
        TOKEN_EXPIRED = -498,
        TOKEN_INVALID = -499,
        SERVER_UNAVAILABLE = -503,
        NO_INTERNET = -555
    }
}
