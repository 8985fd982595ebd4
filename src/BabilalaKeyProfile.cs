using System;

/// <summary>
/// The signed-in account as the session holds it: ids, token and the remaining VIP days of each
/// package. Define.isUserVip / isUserVipMath / isUserVipStory read the days; a value of 0 or less
/// means no package. DataManager.ResetDataLogOut clears them.
/// </summary>
[Serializable]
public class BabilalaKeyProfile
{
    public string token;
    public string deviceId;
    public string userId;
    public string profileid;

    /// <summary>Days left on the English package.</summary>
    public int vipDay;

    /// <summary>Days left on the Math package.</summary>
    public int vipDayMath;

    /// <summary>Days left on the story package.</summary>
    public int vipDayStory;
}
