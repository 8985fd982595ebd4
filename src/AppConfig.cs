/// <summary>
/// The app's build switches.
/// </summary>
public class AppConfig
{
    static AppConfig instance;

    /// <summary>Debug switch: the game screen shows a button that skips to the next step. Off.</summary>
    public bool mAllowNextGame = false;

    public static AppConfig GetInstance()
    {
        return instance ??= new AppConfig();
    }
}
