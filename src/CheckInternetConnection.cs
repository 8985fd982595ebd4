using UnityEngine;

/// <summary>Whether the device has a network connection now.</summary>
public static class CheckInternetConnection
{
    public static bool CheckConnectionNow()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }
}
