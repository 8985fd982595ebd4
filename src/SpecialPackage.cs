/// <summary>
/// The special (one-off) package offered on the registration screen. Its PlayerPrefs keys are
/// reset every new day by Define.checkNewDay.
/// </summary>
public static class SpecialPackage
{
    /// <summary>PlayerPrefs (int): how many times today the user left the special package offer.</summary>
    public const string KEY_NUM_TOTAL_QUIT_PACKAGE_MHBL = "KEY_NUM_TOTAL_QUIT_PACKAGE_MHBL";

    /// <summary>PlayerPrefs (DataInfo.YES / NO): whether the user registered for it today.</summary>
    public const string KEY_REGISTER_PACKAGE_MHBL_ONE_TIMES = "KEY_REGISTER_PACKAGE_MHBL_ONE_TIMES";
}
