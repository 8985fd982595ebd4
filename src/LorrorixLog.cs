using UnityEngine;

public class LorrorixLog
{
    public static void Log(string key, string value)
    {
        if(string.IsNullOrEmpty(key)) return;
    #if CONFIG_BA_LOG
        Debug.Log("JALNENIX_LOG "+key+": "+value);
    #endif
    }
    public static void LogError(string key, string value)
    {
        if(string.IsNullOrEmpty(key)) return;
    #if CONFIG_BA_LOG
        Debug.LogError("JALNENIX_ERROR "+key+": "+value);
    #endif
    }
}
