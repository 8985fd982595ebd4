using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Whether the app's servers can be reached now. Asked every frame by the loading screens, so it
/// answers from the last check and starts a new one (a HEAD request to the static file server)
/// at most every five seconds.
/// </summary>
public static class CheckInternetConnection
{
    static bool connected = true;
    static float lastCheck = float.MinValue;
    static UnityWebRequest pending;

    public static bool CheckConnectionNow()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }
        if (pending != null && pending.isDone)
        {
            connected = !pending.isNetworkError;
            pending.Dispose();
            pending = null;
        }
        float now = Time.realtimeSinceStartup;
        if (pending == null && (now - lastCheck >= 5f || now < lastCheck))
        {
            lastCheck = now;
            pending = UnityWebRequest.Head(LocalPathUtils.domain + "/");
            pending.timeout = 5;
            pending.SendWebRequest();
        }
        return connected;
    }
}
