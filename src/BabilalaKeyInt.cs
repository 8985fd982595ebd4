using System;

/// <summary>
/// The numbers of the session: the English lesson being played (level, unit, lesson, part), its
/// stars and sticker, and the counters the screens keep.
/// </summary>
[Serializable]
public class BabilalaKeyInt
{
    /// <summary>English level and its id; level 1 is id 24 (Define.getLevelByLevelId).</summary>
    public int level = 1;
    public int idLevel = 24;
    public int idUnit;
    public int idLesson;
    public int idLessonPreviousClicked;
    public int idPart;
    /// <summary>The lesson step being played (the game screen sets it as steps start).</summary>
    public int idStep;

    /// <summary>Stars of the part just played (DataManager.ShowPartRatingScene): 1 to 3, 0 for none.</summary>
    public int numberStar;

    /// <summary>The sticker the current English lesson gives (LocalStickerProfile.DoUnlockSticker).</summary>
    public int idSticker;

    /// <summary>The parent-info step: the sticker parent gate and the registration screens set it to 1.</summary>
    public int idInfoParent;

    /// <summary>Page of the story being read; stories start at page 1.</summary>
    public int currentPageStory = 1;

    public int usingSkipPanelType;
    public int countLoadHome;
    public int countLessonCompleteEnglish;
    public int countPartCompleteEnglish;
    public int countRegisterMHBL;

    /// <summary>
    /// Seconds before a video may be skipped (Remote Config "time_skip_video"; 10 on PC). A field,
    /// since the reader passes it as an out argument.
    /// </summary>
    public int timeEnableSkipVideo = 10;

    /// <summary>getConfig TIME_AUTO_NEXT_TRIAL_PART: seconds before a trial part moves on by itself.</summary>
    public int timeAutoNextTrialPart = 5;
}
