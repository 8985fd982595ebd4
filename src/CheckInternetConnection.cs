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
        if (pending == null && Time.realtimeSinceStartup - lastCheck >= 5f)
        {
            lastCheck = Time.realtimeSinceStartup;
            UnityWebRequest request = UnityWebRequest.Head(LocalPathUtils.domain + "/");
            request.timeout = 5;
            pending = request;
            request.SendWebRequest().completed += _ =>
            {
                connected = !request.isNetworkError;
                request.Dispose();
                pending = null;
            };
        }
        return connected;
    }
}
