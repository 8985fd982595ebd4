using System;

/// <summary>
/// Where the user is in the app during this session: the subject in use, the category tab, the
/// game state, and the channels that led the user towards registration or the parent-info form.
/// DataManager holds one (babilalaState) and its Reset* methods put the values back.
/// </summary>
[Serializable]
public class BabilalaState
{
    /// <summary>
    /// The subject the screens show and that DataManager's "current lesson" getters answer for.
    /// The app starts in English; Define.SetBabilalaMath switches it.
    /// </summary>
    public BABILALA_EDU_FOR BabilalaEdu = BABILALA_EDU_FOR.ENGLISH;

    public TYPE_TAB_CATEGORY typeTabCategory = TYPE_TAB_CATEGORY.NONE;

    /// <summary>
    /// The scene that sent the user to the registration (MHBL) screen; NONE when the user came
    /// there directly.
    /// </summary>
    public CHANNEL_TO_MHBL_FROM_SCENE channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.NONE;

    public STATE_GAME stateGame = STATE_GAME.NONE;

    /// <summary>The subject whose part the game screen downloads (its analytics events differ).</summary>
    public STATE_DOWNLOAD_THREAD stateGameThread = STATE_DOWNLOAD_THREAD.ENGLISH;

    /// <summary>
    /// Which gift the English category screen offers; Define.checkNewDay sets the daily one.
    /// </summary>
    public TYPE_GIFT_CATEGORY_ENGLISH typeGiftCategoryEnglish;

    /// <summary>
    /// The popup or screen that opened the parent-info form. The registration tracking of
    /// MHBLClass sends it as the "channel" of its events.
    /// </summary>
    public CHANNEL_INFO_PARENT channelInfoParent;

    /// <summary>The level 1 report behind a registration; reset when the registration screen is left.</summary>
    public REGISTER_RESULT_SOURCE_REPORT registerSourceReportL1 = REGISTER_RESULT_SOURCE_REPORT.None;

    /// <summary>Where the Math parent gate leads once passed (set by the Benefit popup).</summary>
    public PARENT_GATE_MATH_SCENE_MOVE parentGateMathSceneMove = PARENT_GATE_MATH_SCENE_MOVE.NONE;
}
