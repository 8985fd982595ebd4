using System;

/// <summary>
/// Text values of the session: the English part code being played, the level-1 part swapped in,
/// and the app versions the server names.
/// </summary>
[Serializable]
public class BabilalaKeyString
{
    /// <summary>Code of the English part being played (DataManager.getPartCode).</summary>
    public string part_Code;

    /// <summary>Code of the English lesson being played, e.g. "L1U01B01".</summary>
    public string lesson_Code = string.Empty;

    /// <summary>Code of the level-1 part swapped in for the current one; empty when none.</summary>
    public string usingSwapPartL1Code = string.Empty;

    /// <summary>getConfig VERSION_ANDROID: the Android version under store review.</summary>
    public string versionAndroidReview;

    /// <summary>getConfig ICON_VERSION_SUGGEST_UPDATE: the version the update icon suggests.</summary>
    public string verisonSuggestApp = string.Empty;
}
