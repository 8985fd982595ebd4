using System;
using System.Collections.Generic;

// JSON models of the app's API responses (APIRequest's fields). The field names are the JSON
// keys the server sends.

//Account
/// <summary>
/// Answer of sign-up, phone update and login (createNewUser, updateUserPhone, login,
/// loginByEmailPassword), read after resultCode is 1.
/// </summary>
[Serializable]
public class UserInfo
{
    public MainInfo info;
    /// <summary>The account's child profiles; the first is the active one.</summary>
    public List<UserProfile> users;
    public List<AccessToken> access_token;
}

/// <summary>
/// The account: its id, phone, remaining package days and the paid packages.
/// </summary>
[Serializable]
public class MainInfo
{
    public int id;
    public string phone;
    /// <summary>Days left on the English package (more than 5000 is the unlimited package).</summary>
    public int days_vip;
    /// <summary>Days left on the Math package.</summary>
    public int days_vip_math;
    public PackagesPaid data;
}

/// <summary>
/// The packages the account has paid for, by product; null when not bought.
/// </summary>
[Serializable]
public class PackagesPaid
{
    public PackagePaid LORRORIX;
    public PackagePaid BABIMATHS;
}

[Serializable]
public class PackagePaid
{
    public string product;
    /// <summary>When the package was last activated, a Unix time in milliseconds.</summary>
    public long lastTimeActivePackagePaid;
}

/// <summary>
/// A paid package with the days since its activation, measured against the server time
/// (DataManager.FetchDataPackageProduct). Two entries are the same package when the product and
/// its activation time match, so a repeated fetch does not list it twice.
/// </summary>
[Serializable]
public class PackageProduct
{
    public string product;
    public long lastTimeActive;
    public string lastTimeActiveConvert;
    public int daysTimeAfterActive;

    public override bool Equals(object obj)
    {
        return obj is PackageProduct other && product == other.product && lastTimeActive == other.lastTimeActive;
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(product, lastTimeActive);
    }
}

[Serializable]
public class UserProfile
{
    public int id;
    public int gender;
    /// <summary>The child's avatar image URL (shown in the live class).</summary>
    public string avatar;
}

[Serializable]
public class AccessToken
{
    public string token;
}

[Serializable]
public class ResponseMessage
{
    /// <summary>1 on success.</summary>
    public int resultCode;
    public string message;
    /// <summary>On a refused phone update: a number telling why, as text.</summary>
    public string phoneVip;
}

[Serializable]
public class ResponseLoginByUserNamePassword
{
    /// <summary>1 on success.</summary>
    public int resultCode;
    /// <summary>Empty for a normal login; "1" for an offline-channel account (token only).</summary>
    public string isOfflineChannel;
    public string message;
    public string token;
    public int errorCode;
}

//Profile
/// <summary>
/// The active child profile: its progress by level, gender and flow, registration and
/// completion day counts, and the Tet event stickers.
/// </summary>
[Serializable]
public class ProfileUser
{
    /// <summary>1 when the profile was read.</summary>
    public int resultCode;
    public ProfileUserData data;
    /// <summary>0: none, 1: assistant mentor, 2: mentor (Define.UserTutorType).</summary>
    public int is_tutor;
    public string level_tutor;
    public GenderInfo gender_info;
    public bool is_updated_gender;
    public bool is_new_version_over2024;
    public bool is_flow_math_business;
    /// <summary>Days since the English registration (MHBL); 0 when not registered.</summary>
    public int days_register_mhbl;
    /// <summary>Days since the Math registration; 1 on the day itself, 0 when not registered.</summary>
    public int days_register_mhbl_math;
    /// <summary>Days since level 1 was completed; 0 when not completed.</summary>
    public int days_complete_l1;
    /// <summary>Whether the special package (the live class's offer) is bought.</summary>
    public bool is_buy_package_special;
    public TetEvent2024 event_stickers_tet;
    public TetEvent2024 event_stickers_tet_2025;
}

[Serializable]
public class ProfileUserData
{
    /// <summary>English progress, keyed by level id (e.g. "24").</summary>
    public Dictionary<string, LevelInfo> levelInfos;
    /// <summary>Math progress, keyed by level id (e.g. "31").</summary>
    public Dictionary<string, LevelInfo> levelInfosMath;
    /// <summary>Ids of the stickers the profile has, as text.</summary>
    public List<string> unlockedStickers;
}

/// <summary>
/// A profile's progress in one level.
/// </summary>
[Serializable]
public class LevelInfo
{
    public bool isFinishedLevel;
    /// <summary>Ids of the finished lessons, as text (e.g. ["8"]).</summary>
    public List<string> lessonFinished;
    /// <summary>Score by lesson id.</summary>
    public Dictionary<string, float> lessonPoints;
    /// <summary>Score by part id.</summary>
    public Dictionary<string, float> partPoints;
    /// <summary>Words the finished lessons of the level teach.</summary>
    public int totalWordLearned;
}

[Serializable]
public class GenderInfo
{
    public int gender;
    /// <summary>The learning flow of the profile, e.g. "schl-01".</summary>
    public string flow;
}

/// <summary>
/// A Tet event's stickers on the profile.
/// </summary>
[Serializable]
public class TetEvent2024
{
    /// <summary>Ids of the event stickers received (repeats possible).</summary>
    public List<int> dataEvent;
    /// <summary>Envelopes given each day of the event.</summary>
    public int numberEventDay;
    /// <summary>Envelopes left to open.</summary>
    public int totalEventSticker;
}

//Levels, units
/// <summary>
/// English level list ("product"); the code sorts data by levelId.
/// </summary>
[Serializable]
public class DataHome
{
    public List<Level> data;
}

/// <summary>
/// Math level list ("mathProduct").
/// </summary>
[Serializable]
public class DataLevelMath
{
    public List<LevelMath> data;
}

[Serializable]
public class LevelMath
{
    /// <summary>The level's id on the server (31, 34, 60...).</summary>
    public int id;
    /// <summary>The level number (1, 2, 3...).</summary>
    public int levelId;
}

/// <summary>
/// Progress answer for one level: its number, its id and whether it is finished.
/// </summary>
[Serializable]
public class IsFinishedLevel
{
    public int level;
    public int idLv;
    public bool isFinished;
}

/// <summary>
/// English unit and lesson list of a level ("level").
/// </summary>
[Serializable]
public class DataUnit
{
    public List<Unit> data;
}

[Serializable]
public class Unit
{
    public InfoUnit info;
    /// <summary>The unit's lessons in order (the game screen finds the next lesson here).</summary>
    public List<UnitLesson> lessons;
}

[Serializable]
public class InfoUnit
{
    public int id;
    public int levelId;
}

[Serializable]
public class UnitLesson
{
    public int id;
}

/// <summary>
/// Math unit and lesson list of a level ("getCourseMathInfo").
/// </summary>
[Serializable]
public class DataUnitMath
{
    public List<UnitMath> data;
}

[Serializable]
public class UnitMath
{
    public InfoMath info;
}

[Serializable]
public class InfoMath
{
    public int levelId;
}

//Games
/// <summary>
/// One exercise ("exerciseinfo").
/// </summary>
[Serializable]
public class DataGame
{
    public Data data;
}

/// <summary>
/// State of a part's activity list (DataPartDetail.data).
/// </summary>
[Serializable]
public class DataPartDetailInfo
{
    /// <summary>True while the Math level info must be fetched again for this part.</summary>
    public bool isNeedUpdateLevelMathApi;
}

/// <summary>
/// A song's lyrics (Data.lyric, the sing game). The core files do not read it.
/// </summary>
[Serializable]
public class Lyric
{
}

/// <summary>
/// Pronunciation info of words (wordsInfo), keyed by word.
/// </summary>
[Serializable]
public class TuDongAm
{
    public Dictionary<string, TrueFalse> tuDongAmIspeak;
}

/// <summary>
/// What the pronunciation service accepts for one word.
/// </summary>
[Serializable]
public class TrueFalse
{
    /// <summary>The word's right forms.</summary>
    public List<string> right;
    /// <summary>Near-misses the speech check accepts too.</summary>
    public List<string> approximate;
}

/// <summary>
/// The scores of a part being played, sent to the server by step id.
/// </summary>
[Serializable]
public class UpPoint
{
    public Dictionary<string, StepInfo> steps;
}

[Serializable]
public class StepInfo
{
    /// <summary>The step's score, 0-100.</summary>
    public float point;
    /// <summary>The score of each round of the step, by round number.</summary>
    public Dictionary<string, InfoPerRound> result;
    /// <summary>Seconds the step took.</summary>
    public int time;
    /// <summary>The kind of game, as the game reports it.</summary>
    public string typeGame;
    /// <summary>The share of turns that ran out of time, as the game reports it.</summary>
    public string rateTimeOut;
}

[Serializable]
public class InfoPerRound
{
    public string content;
    public float point;
}

//Config
/// <summary>
/// The server's settings ("getConfig"): key/value pairs, and the server's current time.
/// </summary>
[Serializable]
public class DataConfig
{
    public DataConfigInfo data;
}

[Serializable]
public class DataConfigInfo
{
    public List<NodeConfig> configs;
    /// <summary>The server's time, as text Define.ConvertStringtoDateTime reads.</summary>
    public string current_time;
}

[Serializable]
public class NodeConfig
{
    public string key;
    public string value;
}

/// <summary>
/// Config PART_IMAGES_L1NEW: for each gender (list index), the part images of each flow (keyed
/// by flow, e.g. "schl-01").
/// </summary>
[Serializable]
public class PartImagesL1New
{
    public List<Dictionary<string, List<string>>> data;
}

// Responses the core files store in APIRequest but do not read; the screens that read them come
// into the build later.
[Serializable]
public class DataPackage
{
}

[Serializable]
public class BuyPackage
{
}

[Serializable]
public class DataShareImage
{
}

[Serializable]
public class LessonReport
{
}

[Serializable]
public class TeacherComment
{
}

[Serializable]
public class DataListDevice
{
}

[Serializable]
public class DataGetUserSeting
{
    /// <summary>"1" when the setting was found (compared as text).</summary>
    public string resultCode;
    /// <summary>The setting's value: positions by sticker id, as [x, y, 0].</summary>
    public Dictionary<string, float[]> data;
}

/// <summary>
/// A live class's detail (liveClass/detail): its video and the seconds of its games.
/// </summary>
[Serializable]
public class DataGameLiveClass
{
    public DataLiveClass data;
}

[Serializable]
public class DataLiveClass
{
    public InfoLiveClass info;
    /// <summary>The class's games, in the order of the part's steps.</summary>
    public List<GameLiveClass> games;
}

[Serializable]
public class InfoLiveClass
{
    public string name;
    /// <summary>The class's part: its steps are the class's games.</summary>
    public int idPart;
    /// <summary>The video's main URL, and the backup tried when the main one fails.</summary>
    public string videoPath;
    public string videoPath2;
    public string imagePath;
    /// <summary>The class's current second (time since it started), where a child joins.</summary>
    public string playingTime;
    /// <summary>1 when the class has ended and plays as a replay.</summary>
    public int isReplay;
    /// <summary>The reactions (flowers) sent so far.</summary>
    public int numReact;
    /// <summary>1 when the class carries the package offer, shown at startTimeCommercial.</summary>
    public int isCommercial;
    public int startTimeCommercial;
}

[Serializable]
public class GameLiveClass
{
    /// <summary>The second the game shows, and the second its ranking shows (ending its time).</summary>
    public int appearanceTime;
    public int rankingTime;
}

[Serializable]
public class DataListInfoLiveClass
{
}

/// <summary>The top children of a live class's game (liveClass/gameRanking), best first.</summary>
[Serializable]
public class RankingLiveClass
{
    public List<RankingLiveClassItem> data;
}

[Serializable]
public class RankingLiveClassItem
{
    public string name;
    /// <summary>The child's avatar image URL; null when there is none.</summary>
    public string image;
    public int score;
}

/// <summary>The reactions of a live class after a count (liveClass/reactInfo).</summary>
[Serializable]
public class ReactInfo
{
    public ReactInfoData data;
}

[Serializable]
public class ReactInfoData
{
    /// <summary>The count of reactions so far (the next request asks from it).</summary>
    public int number;
    /// <summary>The names of the children who reacted after the asked count.</summary>
    public List<string> list;
}

[Serializable]
public class ProfileData
{
}

[Serializable]
public class UserData
{
}

[Serializable]
public class MHBLData
{
}

/// <summary>The category rows (category/list), each with its first items.</summary>
[Serializable]
public class DataCategories
{
    public List<CategoryInfo> data;
}

/// <summary>A category row's full list (category/detail).</summary>
[Serializable]
public class CategoryListByType
{
    public List<CategoryItemData> data;
}

/// <summary>The category games (category/unit/detail).</summary>
[Serializable]
public class CategoryListGame
{
    public List<CategoryItemData> data;
}

/// <summary>A category row: its id, name, kind (CTG_CATEGORIES_TYPE) and items.</summary>
[Serializable]
public class CategoryInfo
{
    public int id;
    public string name;
    public int type;
    public List<CategoryItemData> items;
}

/// <summary>
/// A category item or game: its tile's thumbnail, duration (seconds), status (1: learned), gift
/// cover, and a game's platform.
/// </summary>
[Serializable]
public class CategoryItemData
{
    public int id;
    public string name;
    public string thumb;
    public int duration;
    public int status;
    public bool is_gift;
    public int platform_id;
}

[Serializable]
public class ThemeResponse
{
    public ThemeConfigObject data;
}

/// <summary>A theme's textures by the place they dress (addresses of the images).</summary>
[Serializable]
public class ThemeConfigObject
{
    public ThemeBgFolder bgFolder;
}

[Serializable]
public class ThemeBgFolder
{
    /// <summary>The home's long background, repeated behind the level list.</summary>
    public string bg_Home_long;
}

[Serializable]
public class LessonOverview
{
}

[Serializable]
public class SwapPartConfig
{
}

[Serializable]
public class ThumbsByFlow
{
}
