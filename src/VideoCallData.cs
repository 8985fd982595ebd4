using UnityEngine;

/// <summary>
/// The result of the last video-call lesson, kept until the profile from the server includes it
/// (APIRequest.UsingVideoCallLocalCache), and whether the sticker it unlocked still waits to be
/// placed. That last flag is saved in PlayerPrefs so it survives a restart.
/// </summary>
public static class VideoCallData
{
    private const string KEY_UNPINED_STICKER = "VIDEO_CALL_UNPINED_STICKER";

    /// <summary>Key of the lesson the call was for; empty when there is no cached result.</summary>
    public static string keyLesson;
    public static string levelId;
    public static string lessonId;

    /// <summary>The call's score (100 is a perfect call); -1 when none is cached.</summary>
    public static float tempScore = -1f;

    /// <summary>True while the sticker unlocked by the call has not been placed yet.</summary>
    public static bool GetUnpinedStickerStatus()
    {
        return PlayerPrefs.GetInt(KEY_UNPINED_STICKER, 0) == 1;
    }

    public static void SetUnpinedStickerStatus(bool isUnpined)
    {
        PlayerPrefs.SetInt(KEY_UNPINED_STICKER, isUnpined ? 1 : 0);
    }
}
