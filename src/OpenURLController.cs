/// <summary>
/// Hands a URL to Unity's Application.OpenURL for the platform to open.
/// </summary>
public class OpenURLController
{
    public static void OpenURLByPlatform(string mUrl)
    {
        UnityEngine.Application.OpenURL(mUrl);
    }
}
