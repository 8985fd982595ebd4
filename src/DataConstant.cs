/// <summary>
/// Names shared by the requests of APIRequest.
/// </summary>
public static class DataConstant
{
    /// <summary>
    /// Header and form field names of the API, the same names the other requests write out
    /// ("id", "gender", "deviceid", ...).
    /// </summary>
    public static class ApiParams
    {
        public const string KEY_ID = "id";
        public const string KEY_GENDER = "gender";
        public const string KEY_SUBTITLE = "subtitle";
        public const string KEY_PLATFORM = "platform";
        public const string KEY_DEVICEID = "deviceid";
        public const string KEY_USERID = "userid";
        public const string KEY_DEVICEOS = "devicetype";
        public const string FLOW = "flow";
        public const string LESSON_ID = "lessonid";
        public const string PROFILE_ID = "profileid";
    }
}
