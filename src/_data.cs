using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class LessonList
{
    public List<Lesson> lessons = new List<Lesson>();
}

[Serializable]
public class Profile
{
    public int id;
    public string learning_domain_code;
    public string code;
    public string name;
    public int status;
    public string description;
    public List<Course> courses;
}

[Serializable]
public class Course
{
    public int id;
    public int learning_domain_code_id;
    public int profile_id;
    public string learning_domain_code;
    public string profile_code;
    public string name;
    public string description;
    public DateTime start_date;
    public DateTime end_date;
    public DateTime approved_date;
    public int status;
    public string course_type;
    public List<Lesson> lessons;
}

[Serializable]
public class Lesson
{
    public string code;
    public string name;
    public int numberPart;
}

[Serializable]
public class LstLesson
{
    public List<Lesson> lstLesson = new List<Lesson>();
}

[Serializable]
public class ThumbLesson
{
    public string URL;
    public string Icon_URL;
}

[Serializable]
public class PartDetail
{
    public DataPartDetail data;
    public int error;
    public string message;
    public int trace_id;
}

[Serializable]
public class DataPartDetail
{
    public List<Games> games;
    public DataPartDetailInfo data;
}

/// <summary>
/// Adds course and part ids to the common activity list shape.
/// </summary>
[Serializable]
public class DataPartDetailMath : DataPartDetail
{
    public int course_id;
    public int part_id;
}

[Serializable]
public class Games
{
    public int id;
    public string gameCode;
    public string name;
    public string type;
    /// <summary>The activity's AI talk script ids, one per round, ';'-separated.</summary>
    public string scriptAi;
    public Data jsonObj;
    public string detail;
    public string description;
}

//Data part
[Serializable]
public class DataPart
{
    public Info info;
    public List<Parts> parts;
}

[Serializable]
public class DataPartMath
{
    public Info info;
    public List<Parts> parts;
}

[Serializable]
public partial class Info
{
    public int lessonId;
    public string lessonCode;
    public string courseType;
}

[Serializable]
public class Parts
{
    public int id;
    public string partCode;
}

//gametype sing
[Serializable]
public class Data
{
    /// <summary>The AI talk script ids of the activity, one per round, ';'-separated (GetListGame copies the activity's scriptAi here).</summary>
    public string scriptId;
    public int partnerOwnership;
    public Levels levels;
    public List<QuestionsSing> questions;
    public Dictionary<string, Dictionary<string, string>> authors;
    public Lyric lyric;
    // The exercise's video (exerciseinfo): pack_file_window is used when pack_file is set, else
    // sub_video when subtitles are on, else video.
    public string pack_file;
    public string pack_file_window;
    public string sub_video;
    public string video;
    /// <summary>The step's platform, "TYPE.VARIANT"; TYPE picks the game (eGamePlatform).</summary>
    public string platform_code;
    /// <summary>The picture quiz's background image; empty for none.</summary>
    public string image;
    /// <summary>The picture quiz's rounds.</summary>
    public List<Answer> answers;
}

[Serializable]
public class QuestionsSing
{
    public int type;
    public int time;
    public string question;
    public List<Options> options;
}

[Serializable]
public class Options
{
    public string option;
    public int value;
    public int caseValue;
}

//gametype lorrorix say
[Serializable]
public class Level
{
    public string level;
    public float time1;
    public float time2;
    // The English level list (DataHome.data) uses this class too: the level's id on the server
    // (24, 25...) and its number (1, 2...).
    public int id;
    public int levelId;
}

/// <summary>
/// Not marked Serializable, so Unity's serialiser skips this type. Newtonsoft.Json still reads it.
/// </summary>
public class Levels
{
    public Level Beginner;
}

[Serializable]
public class Sentence
{
    public string word;
    public List<string> translate;
}

public enum TypeData
{
    Sing,
    Babisay
}

[Serializable]
public class APIGetResourceInfo
{
    public string idpartString;
    public long idpart;
    public long gameid;
    public string versiongame;
    public string type;
    public string typtgame;
    public string gamename;
    public string pathlink;
    public string clientIp;
    public string macAddress;
    public string isTestFeature;
    public string apkVersion;
    public string level_tutor;
}

/// <summary>
/// Load state of one part. statusDoneDataPart means its activity ids are in listStepsId.
/// statusDoneResources means its downloaded files are present.
/// </summary>
[Serializable]
public class PartResourcesStatus
{
    public string currentPartCode;
    public List<int> listStepsId;
    public bool statusDoneDataPart;
    public int partIdentity;
    public bool statusDoneResources;
    public bool isLiveClass;
}

/// <summary>
/// Holds static state shared by every scene for the life of the app process. Entries are added by
/// the part list requests and never removed here.
/// </summary>
public class LessonAndPartIdentity : MonoBehaviour
{
    /// <summary>
    /// There is one entry per part id. Lookups match on partIdentity.
    /// </summary>
    public static List<PartResourcesStatus> partIdentity = new List<PartResourcesStatus>();

    /// <summary>
    /// The parts of the lesson whose part list was fetched last (APIRequest.ApiGetListPart and
    /// ApiGetListPartNgam replace it whole).
    /// </summary>
    public static List<PartResourcesStatus> partIdentityNgam = new List<PartResourcesStatus>();

    /// <summary>
    /// The steps whose packs DataGameMapper has put on the device, by step id; the game screen
    /// clears it when it closes.
    /// </summary>
    public static Dictionary<string, bool> statusDownloadStep = new Dictionary<string, bool>();
}

[Serializable]
public partial class MathReportInfo
{
    [JsonProperty("isReview")]
    public bool IsReview;

    [JsonProperty("missions")]
    public Mission[] Missions;
}

[Serializable]
public partial class Mission
{
    [JsonProperty("idMission")]
    public long IdMission;

    [JsonProperty("idMissionType")]
    public long IdMissionType;

    [JsonProperty("text")]
    public string Text;

    /// <summary>
    /// The JSON key is spelled "bounus", and it must match the server's field name exactly.
    /// </summary>
    [JsonProperty("bounus")]
    public string Bounus;

    [JsonProperty("type")]
    public string Type;

    [JsonProperty("isDone")]
    public bool IsDone;

    [JsonProperty("star")]
    public long Star;

    [JsonProperty("info")]
    public ResultMissionMath Info;

    /// <summary>
    /// This key is capitalised, unlike the other keys in Mission.
    /// </summary>
    [JsonProperty("ItemReward")]
    public ItemReward ItemReward;
}

public partial class ResultMissionMath
{
    [JsonProperty("VoiceRightRate")]
    public Info VoiceRightRate;

    [JsonProperty("Star")]
    public Info Star;

    [JsonProperty("ResultMission")]
    public Info ResultMission;

    [JsonProperty("VoiceTimes")]
    public Info VoiceTimes;

    [JsonProperty("RewardBeforeDesc")]
    public Info RewardBeforeDesc;

    [JsonProperty("RewardAfterDesc")]
    public Info RewardAfterDesc;
}

public partial class Info
{
    [JsonProperty("valueBefore")]
    public string ValueBefore;

    [JsonProperty("valueAfter")]
    public string ValueAfter;
}

[Serializable]
public partial class ItemReward
{
    [JsonProperty("idMission")]
    public long IdMission;

    [JsonProperty("idMissionType")]
    public long IdMissionType;

    [JsonProperty("rewardValue")]
    public long RewardValue;

    [JsonProperty("rewardType")]
    public long RewardType;
}
