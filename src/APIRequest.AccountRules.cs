/*
 * Derives account state from the cached profile (profileUser), user info (userInfo) and level
 * catalogues (dataHome, dataLevelMath): VIP and tutor status, gender and flow, progress through
 * the first English and math lessons, and the next level to play. Most progress queries look up
 * profileUser.data.levelInfos or levelInfosMath by a numeric level id turned into a string, and
 * the level-1 id comes from Define's mappings. CheckAndSetNotify chains these progress and VIP
 * checks into schedule and cancel calls for local notifications, none of which is awaited. Other
 * helpers decide whether cached API responses can be reused, replace null caches with empty
 * objects, and merge a cached video-call score into the profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Cysharp.Threading.Tasks;

public partial class APIRequest : MonoBehaviour
{
    /// <summary>
    /// The checks run in ascending key order (the level ids share one length), and every matching
    /// finished key overwrites the stored value, so the highest unlock is stored.
    /// </summary>
    void GetMaxUnlockedLevel()
    {
        // Without profile data or level entries nothing is written, so any unlockLevel already in
        // PlayerPrefs stays as it was.
        if (profileUser.data != null && profileUser.data.levelInfos.Count > 0)
        {
            foreach (var levelInfos in profileUser.data.levelInfos.OrderBy(x => x.Key, StringComparer.Ordinal))
            {
                // Only a finished entry writes. An unfinished entry for one of these ids leaves
                // whatever an earlier matching key stored.
                if (levelInfos.Key.Equals("24") && levelInfos.Value.isFinishedLevel)
                {
                    PlayerPrefs.SetInt("unlockLevel", 2);
                }
                if (levelInfos.Key.Equals("25") && levelInfos.Value.isFinishedLevel)
                {
                    PlayerPrefs.SetInt("unlockLevel", 3);
                }
                if (levelInfos.Key.Equals("30") && levelInfos.Value.isFinishedLevel)
                {
                    PlayerPrefs.SetInt("unlockLevel", 4);
                }
                if (levelInfos.Key.Equals("53") && levelInfos.Value.isFinishedLevel)
                {
                    PlayerPrefs.SetInt("unlockLevel", 5);
                }
            }
        }
    }

    /// <summary>
    /// Returns the catalogue level the player should play next in English, walking dataHome.data in
    /// its own order and pairing each level with its finished flag from the profile.
    /// </summary>
    public IsFinishedLevel GetIdNextLv()
    {
        List<IsFinishedLevel> arrLv = new List<IsFinishedLevel>();
        if (dataHome.data != null && dataHome.data.Count > 0)
        {
            foreach (Level lv in dataHome.data)
            {
                // A level with no profile entry, or with no profile data at all, counts as
                // unfinished.
                bool isFinished = false;
                if (profileUser.data != null && profileUser.data.levelInfos.Count > 0)
                {
                    if (profileUser.data.levelInfos.ContainsKey(lv.id.ToString()))
                    {
                        isFinished = profileUser.data.levelInfos[lv.id.ToString()].isFinishedLevel;
                    }
                }

                // The profile is keyed by the level's id as a string, but the result carries both
                // levelId and id so callers get the display level and the lookup key.
                arrLv.Add(new IsFinishedLevel { level = lv.levelId, idLv = lv.id, isFinished = isFinished });
            }
        }

        if (arrLv.Count > 0)
        {
            int numberLevel = arrLv.Count;
            // An unfinished first level means the player starts at the beginning, whatever later
            // entries say.
            if (!arrLv[0].isFinished)
            {
                return arrLv[0];
            }
            else if (arrLv[numberLevel - 1].isFinished)
            {
                return (arrLv[numberLevel - 1]);
            }
            else
            {
                // Reached only when the first level is finished and the last is not, so some
                // finished level must be followed by an unfinished one and this loop always
                // returns. Example: flags [T, T, F, F] fail at i = 3 (index 2 is unfinished) and
                // return index 2 at i = 2.
                for (int i = numberLevel - 1; i > 0; i--)
                {
                    if (!arrLv[i].isFinished && arrLv[i - 1].isFinished)
                    {
                        return arrLv[i];
                    }
                }
            }
        }

        // Reached only when the catalogue list is empty or null.
        return new IsFinishedLevel { level = 1, idLv = 24, isFinished = false };
    }

    /// <summary>
    /// Math counterpart of GetIdNextLv over dataLevelMath.data and levelInfosMath, with its own
    /// default level id for the fallbacks.
    /// </summary>
    public IsFinishedLevel GetIdNextLvMath()
    {
        List<IsFinishedLevel> arrLv = new List<IsFinishedLevel>();
        if (dataLevelMath == null)
        {
            return new IsFinishedLevel { level = 1, idLv = 31, isFinished = false };
        }

        if (profileUser.data == null)
        {
            return new IsFinishedLevel { level = 1, idLv = 31, isFinished = false };
        }

        // A null levelInfosMath leaves arrLv empty, so the method falls through to the default
        // result.
        if (profileUser.data != null && dataLevelMath.data != null && dataLevelMath.data.Count > 0 && profileUser.data.levelInfosMath != null)
        {
            foreach (LevelMath lv in dataLevelMath.data)
            {
                bool isFinished = false;
                if (profileUser.data != null && profileUser.data.levelInfosMath.Count > 0)
                {
                    if (profileUser.data.levelInfosMath.ContainsKey(lv.id.ToString()))
                    {
                        isFinished = profileUser.data.levelInfosMath[lv.id.ToString()].isFinishedLevel;
                    }
                }

                arrLv.Add(new IsFinishedLevel { level = lv.levelId, idLv = lv.id, isFinished = isFinished });
            }
        }

        if (arrLv.Count > 0)
        {
            int numberLevel = arrLv.Count;
            if (!arrLv[0].isFinished)
            {
                return arrLv[0];
            }
            else if (arrLv[numberLevel - 1].isFinished)
            {
                return (arrLv[numberLevel - 1]);
            }
            else
            {
                for (int i = numberLevel - 1; i > 0; i--)
                {
                    if (!arrLv[i].isFinished && arrLv[i - 1].isFinished)
                    {
                        return arrLv[i];
                    }
                }
            }
        }

        return new IsFinishedLevel { level = 1, idLv = 31, isFinished = false };
    }

    /// <summary>
    /// Counts the math catalogue levels whose profile entry is marked finished. Entries for ids
    /// missing from the catalogue are not counted.
    /// </summary>
    public int GetCountLevelCompleteMath()
    {
        int result = 0;
        // Returns 0 when the math catalogue object is missing, but 1 when it exists with a null or
        // empty list, through the final line.
        if (dataLevelMath == null) { return 0; }

        List<IsFinishedLevel> arrLv = new List<IsFinishedLevel>();
        if (dataLevelMath.data != null && dataLevelMath.data.Count > 0)
        {
            foreach (LevelMath lv in dataLevelMath.data)
            {
                if (profileUser.data != null && profileUser.data.levelInfosMath != null)
                {
                    // The Any scan compares each key with the id string, so it matches the same
                    // entries as ContainsKey on the indexer that follows.
                    if (profileUser.data != null && profileUser.data.levelInfosMath.Count > 0 && profileUser.data.levelInfosMath.Any(x => x.Key.Equals(lv.id.ToString())))
                    {
                        if (profileUser.data.levelInfosMath[lv.id.ToString()].isFinishedLevel)
                        {
                            result++;
                        }
                    }
                }
            }

            return result;
        }

        return (result == 0 ? 1 : result);
    }

    /// <summary>
    /// True as soon as one config node has the event key with the "on" value. Calling Equals on the
    /// constant lets a node with a null value read as off instead of throwing.
    /// </summary>
    public bool IsShowLiXiTetEvent()
    {
        if (dataConfig != null && dataConfig.data != null)
        {
            foreach (NodeConfig nodeConfig in dataConfig.data.configs)
            {
                if (nodeConfig.key.Equals(Define.KEY_TET_EVENT_CONFIG) && Define.KEY_TET_EVENT_VALUE_ON.Equals(nodeConfig.value))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Registers a trial part in the shared static TrialPartID list. Ids of zero or less are
    /// ignored, and a part id already present keeps its first code and first/last flags, because
    /// later calls with the same id add nothing.
    /// </summary>
    private void GetListPartTrial(int partID = -1, string partCode = "A", bool isFirstNode = false, bool isLastNode = false)
    {
        if (partID > 0)
        {
            if (!TrialPartID.trialPartIDs.Any(x => x.partID == partID))
            {
                TrialPartID.trialPartIDs.Add(new TrialPartData() { partID = partID, partCode = partCode, isFirstPart = isFirstNode, isLastPart = isLastNode });
            }
        }
    }


    /// <summary>
    /// Same de-duplicating registration as GetListPartTrial, but into the math trial list.
    /// </summary>
    private void GetListPartMathTrial(int partID = -1, string partCode = "A", bool isFirstNode = false, bool isLastNode = false)
    {
        if (partID > 0)
        {
            if (!TrialPartsMath.trialPartsMathInfo.Any(x => x.partID == partID))
            {
                TrialPartsMath.trialPartsMathInfo.Add(new TrialPartData() { partID = partID, partCode = partCode, isFirstPart = isFirstNode, isLastPart = isLastNode });
            }
        }
    }

    /// <summary>
    /// True for either the assistant-mentor or the tutor type. Any other is_tutor value, including
    /// 0, is false.
    /// </summary>
    public bool IsTutorAcc()
    {
        if (profileUser.is_tutor == (int)Define.UserTutorType.ASSIS_MENTOR || profileUser.is_tutor == (int)Define.UserTutorType.TUTOR)
        {
            return true;
        }

        return false;
    }

    public bool IsVIPUser()
    {
        // If userInfo or info is null, the lifted comparison with null yields false, so a missing
        // record means non-VIP.
        if (userInfo?.info?.days_vip > 0)
        {
            return true;
        }
        return false;
    }

    public bool IsVIPMath()
    {
        if (userInfo?.info?.days_vip_math > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Free means VIP in neither English nor math.
    /// </summary>
    public bool IsAllFreeUser()
    {
        if (IsVIPUser() || IsVIPMath())
        {
            return false;
        }
        return true;
    }

    private string GetUserIdString()
    {
        // Yields "-1" when no user id has been stored.
        return PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1).ToString();
    }

    private string GetProfileIdString()
    {
        return PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1).ToString();
    }

    private string GetTokenString()
    {
        return PlayerPrefs.GetString(DataInfo.KEY_TOKEN, "");
    }

    private string GetGenderString()
    {
        // A null profile or gender_info makes the lifted comparison false, so the gender falls
        // back to the first entry of userInfo.users. The same rule is used by GetGender.
        return (profileUser?.gender_info?.gender >= 0 ? profileUser.gender_info.gender.ToString() : userInfo.users[0].gender.ToString());
    }

    /// <summary>
    /// Numeric form of GetGenderString. The result can still be negative if the fallback user's
    /// gender is.
    /// </summary>
    public int GetGender()
    {
        int genderAns = -1;
        if (profileUser?.gender_info?.gender >= 0)
        {
            genderAns = profileUser.gender_info.gender;
        }
        else
        {
            genderAns = userInfo.users[0].gender;
        }

        return genderAns;
    }

    public string GetCurrentFlow()
    {
        return profileUser?.gender_info?.flow;
    }

    /// <summary>
    /// The gender value is the index into partImagesL1New.data and the flow is the key inside that
    /// entry. A negative or out-of-range gender also yields a new empty list.
    /// </summary>
    public List<string> GetPartImagesL1New()
    {
        if (partImagesL1New != null)
        {
            int genderVal = GetGender();
            if (genderVal >= 0 && genderVal < partImagesL1New.data.Count)
            {
                string currentFlow = GetCurrentFlow();
                // A profile with no flow gets the empty list.
                if (currentFlow != null && partImagesL1New.data[genderVal].ContainsKey(currentFlow)) //Must contains key Flow, like 'schl-01'
                {
                    return partImagesL1New.data[genderVal][currentFlow];
                }
            }
        }

        return new List<string>();
    }

    private string GetSubTitleValue()
    {
        return PlayerPrefs.GetString("Sub_UnSub", "0");
    }

    public string GetTutorUserType()
    {
        return profileUser.is_tutor.ToString(); //0: none, 1: Ass.Mentor, 2: Mentor
    }

    /// <summary>
    /// A profile counts as new when it has no English level entries. Every English progress helper
    /// below checks this first, so the later indexing of levelInfos never sees null data.
    /// </summary>
    public bool IsNewProfile()
    {
        if (profileUser.data == null || profileUser.data.levelInfos == null || profileUser.data.levelInfos.Count == 0)
        {
            //Is new profile
            return true;
        }
        return false;
    }

    /// <summary>
    /// Example: a level-1 entry with one lesson point returns true, and one with two or more
    /// returns false.
    /// </summary>
    public bool IsInCurrentFirstLesson()
    {
        //Either IsNewProfile() or Incomplete first lesson
        if (IsNewProfile())
        {
            return true;
        }

        //Is exist profile in server
        int levelId = Define.GetLevelIdByLevel(1);
        // A non-positive id from the mapping, or no profile entry for level 1, is treated as
        // having left the first lesson.
        if (levelId > 0)
        {
            string levelKey = levelId.ToString();
            if (profileUser.data.levelInfos.ContainsKey(levelKey))
            {
                return profileUser.data.levelInfos[levelKey].lessonPoints.Count < 2;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns 0 for a new profile, the number of level-1 parts with a score otherwise, and -1 when
    /// the level-1 id is non-positive or the profile has no entry for it.
    /// ScheduleNotifyToFinishPartL1New reads 0 to 2 as the next part to remind about.
    /// </summary>
    public int PartNumbersHasPointInL1New()
    {
        if (IsNewProfile())
        {
            return 0;
        }
        else
        {
            int levelId = Define.GetLevelIdByLevel(1);
            if (levelId > 0)
            {
                string levelKey = levelId.ToString();
                if (profileUser.data.levelInfos.ContainsKey(levelKey))
                {
                    return profileUser.data.levelInfos[levelKey].partPoints.Count;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// The first lesson counts as completed once the level-1 entry lists any finished lesson,
    /// whichever lesson that is.
    /// </summary>
    public bool IsCompletedFirstLesson()
    {
        if (IsNewProfile())
        {
            return false;
        }
        else
        {
            int levelId = Define.GetLevelIdByLevel(1);
            if (levelId > 0)
            {
                string levelKey = levelId.ToString();
                if (profileUser.data.levelInfos.ContainsKey(levelKey))
                {
                    return profileUser.data.levelInfos[levelKey].lessonFinished.Count > 0; //ex: "lessonFinished":["8"]
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Looks up partID as a key of the level-1 part scores. A new profile, or one without a level-1
    /// entry, gives false.
    /// </summary>
    public bool IsExistL1NewPartPointInProfile(string partID)
    {
        if (IsNewProfile())
        {
            return false;
        }
        else
        {
            int levelId = Define.GetLevelIdByLevel(1);
            if (levelId > 0)
            {
                string levelKey = levelId.ToString();
                if (profileUser.data.levelInfos.ContainsKey(levelKey))
                {
                    return profileUser.data.levelInfos[levelKey].partPoints.ContainsKey(partID);
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Math counterpart of IsNewProfile, guarding the math progress helpers in the same way.
    /// </summary>
    public bool IsNewMathProfile()
    {
        if (profileUser.data == null || profileUser.data.levelInfosMath == null || profileUser.data.levelInfosMath.Count == 0)
        {
            //Is new profile
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same two-lesson-point rule as IsInCurrentFirstLesson, applied to the math level-1 entry.
    /// </summary>
    public bool IsInCurrentFirstMathLesson()
    {
        //Either IsNewProfile() or Incomplete first lesson
        if (IsNewMathProfile())
        {
            return true;
        }

        //Is exist profile in server
        int levelId = Define.getLevelIdByLevelMath(1);
        if (levelId > 0)
        {
            string levelKey = levelId.ToString();
            if (profileUser.data.levelInfosMath.ContainsKey(levelKey))
            {
                return profileUser.data.levelInfosMath[levelKey].lessonPoints.Count < 2;
            }
        }

        return false;
    }

    /// <summary>
    /// True once the math level-1 entry lists any finished lesson.
    /// </summary>
    public bool IsCompletedFirstMathLesson()
    {
        if (IsNewMathProfile()) { return false; }

        int levelId = Define.getLevelIdByLevelMath(1);
        if (levelId > 0)
        {
            string levelKey = levelId.ToString();
            if (profileUser.data.levelInfosMath.ContainsKey(levelKey))
            {
                return profileUser.data.levelInfosMath[levelKey].lessonFinished.Count > 0;
            }
        }


        return false;
    }

    public string GetFirebaseTokenString()
    {
        // Read from FileBasedPrefs, unlike the PlayerPrefs getters above. An empty string means
        // none is stored.
        return FileBasedPrefs.GetString(DataInfo.TOKEN_FIREBASE, "");
    }

    private string GetPhoneNumbersString()
    {
        return userInfo.info.phone;
    }

    private bool IsUserHasPhone()
    {
        // A null or empty phone both count as having no phone, and every reminder scheduler below
        // requires a phone.
        if (String.IsNullOrEmpty(userInfo.info.phone))
        {
            return false;
        }
        return true;
    }

    public bool IsRegisteredMHBL()
    {
        return profileUser != null && profileUser.days_register_mhbl > 0;
    }

    public bool IsUpdatedGender()
    {
        return profileUser != null && profileUser.is_updated_gender;
    }

    private bool IsCompletedL1()
    {
        return profileUser != null && profileUser.days_complete_l1 > 0;
    }

    /// <summary>
    /// Compares the same days_vip field as IsVIPUser against a far higher bound. A missing record
    /// yields false.
    /// </summary>
    public bool IsFullVIPEnglish()
    {
        if (userInfo?.info?.days_vip > 5000)
        {
            return true;
        }

        return false;
    }

    public bool OnTheDayOfSuccessfulRegistrationMath()
    {
        // Only a value of exactly 1 passes. Null, 0 or any larger value returns false.
        if (profileUser?.days_register_mhbl_math == 1)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Works out the next math level from the profile alone, without the catalogue. The first
    /// unfinished entry in the dictionary's enumeration order wins. If every entry is finished and
    /// there are fewer than 5, the lowest level from 1 to 4 with no entry is chosen. Otherwise
    /// level 5 is returned.
    /// </summary>
    public IsFinishedLevel GetNextLvMathInfomation()
    {
        if (profileUser != null && profileUser.data != null && profileUser.data.levelInfosMath != null && profileUser.data.levelInfosMath.Count > 0)
        {
            var levelInfosMath = profileUser.data.levelInfosMath;
            if (levelInfosMath.Any(x => !x.Value.isFinishedLevel))
            {
                int key = 0;
                // A non-numeric key makes TryParse fail, and the method drops to the default
                // result.
                if (Int32.TryParse(levelInfosMath.First(y => !y.Value.isFinishedLevel).Key, out key))
                {
                    int levelId = Define.getLevelByLevelIdMath(key);
                    return new IsFinishedLevel { level = levelId, idLv = key, isFinished = false };
                }
            }
            else if (levelInfosMath.Count < 5)
            {
                //Get Lv in local
                List<string> keys = levelInfosMath.Keys.ToList();

                List<int> lvIds = new List<int>();
                foreach (string key in keys)
                {
                    if (Int32.TryParse(key, out int value))
                    {
                        lvIds.Add(value);
                    }
                }

                if (lvIds.Count > 0)
                {
                    List<int> lvInLocal = new List<int>();
                    foreach (int lvId in lvIds)
                    {
                        lvInLocal.Add(Define.getLevelByLevelIdMath(lvId));
                    }
                    lvInLocal.Distinct().OrderBy(z => z);

                    if (lvInLocal.Count > 0)
                    {
                        // Except keeps the order of Range, so lvLost[0] is the smallest missing
                        // level. Example: finished entries mapping to levels 1 and 2 give lvLost
                        // [3, 4] and return level 3.
                        List<int> lvLost = Enumerable.Range(1, 4).ToList().Except(lvInLocal).ToList();
                        if (lvLost.Count > 0)
                        {
                            int level = lvLost[0];
                            int idLv = Define.getLevelIdByLevelMath(level);
                            return new IsFinishedLevel { level = level, idLv = idLv, isFinished = false };
                        }
                        else
                        {
                            //Not lost
                            int level = 5;
                            int idLv = Define.getLevelIdByLevelMath(level);
                            return new IsFinishedLevel { level = level, idLv = idLv, isFinished = false };
                        }
                    }
                }
            }
            else
            {
                //Complete all lv
                int level = 5;
                int idLv = Define.getLevelIdByLevelMath(level);
                return new IsFinishedLevel { level = level, idLv = idLv, isFinished = true };
            }
        }

        // Also reached when no key parses as an integer, or when an unfinished key fails to parse.
        return new IsFinishedLevel { level = 1, idLv = 31, isFinished = false };
    }

    /// <summary>
    /// English counterpart of GetNextLvMathInfomation, using the English id and level mappings and
    /// its own default id.
    /// </summary>
    public IsFinishedLevel GetNextLvEnglishInfomation()
    {
        if (profileUser != null && profileUser.data != null && profileUser.data.levelInfos != null && profileUser.data.levelInfos.Count > 0)
        {
            var levelInfos = profileUser.data.levelInfos;
            if (levelInfos.Any(x => !x.Value.isFinishedLevel))
            {
                int key = 0;
                if (Int32.TryParse(levelInfos.First(y => !y.Value.isFinishedLevel).Key, out key))
                {
                    int level = Define.getLevelByLevelId(key);
                    return new IsFinishedLevel { level = level, idLv = key, isFinished = false };
                }
            }
            else if (levelInfos.Count < 5)
            {
                //Get Lv in local
                List<string> keys = levelInfos.Keys.ToList();

                List<int> lvIds = new List<int>();
                foreach (string key in keys)
                {
                    if (Int32.TryParse(key, out int value))
                    {
                        lvIds.Add(value);
                    }
                }

                if (lvIds.Count > 0)
                {
                    List<int> lvInLocal = new List<int>();
                    foreach (int lvId in lvIds)
                    {
                        lvInLocal.Add(Define.getLevelByLevelId(lvId));
                    }
                    lvInLocal.Distinct().OrderBy(z => z);

                    if (lvInLocal.Count > 0)
                    {
                        List<int> lvLost = Enumerable.Range(1, 4).ToList().Except(lvInLocal).ToList();
                        if (lvLost.Count > 0)
                        {
                            int level = lvLost[0];
                            int idLv = Define.GetLevelIdByLevel(level);
                            return new IsFinishedLevel { level = level, idLv = idLv, isFinished = false };
                        }
                        else
                        {
                            //Not lost
                            int level = 5;
                            int idLv = Define.GetLevelIdByLevel(level);
                            return new IsFinishedLevel { level = level, idLv = idLv, isFinished = false };
                        }
                    }
                }
            }
            else
            {
                //Complete all lv
                int level = 5;
                int idLv = Define.GetLevelIdByLevel(level);
                return new IsFinishedLevel { level = level, idLv = idLv, isFinished = true };
            }
        }

        return new IsFinishedLevel { level = 1, idLv = 24, isFinished = false };
    }

    /// <summary>
    /// Returns the highest numeric level id in the English profile. Keys are compared as integers,
    /// so "100" beats "99", unlike an ordinal string order.
    /// </summary>
    public int GetMaxLevelIdInProfile()
    {
        if (profileUser != null && profileUser.data != null && profileUser.data.levelInfos != null && profileUser.data.levelInfos.Count > 0)
        {
            // Keys that don't parse, and entries with null values, are dropped before int.Parse
            // runs, so the parse cannot throw.
            KeyValuePair<int, LevelInfo> item = profileUser.data.levelInfos.Where(kv => Int32.TryParse(kv.Key, out _) && !ReferenceEquals(kv.Value, null))
            .Select(kv => new KeyValuePair<int, LevelInfo>(int.Parse(kv.Key), kv.Value))
            .OrderByDescending(kv => kv.Key)
            .FirstOrDefault();

            // An empty sequence leaves FirstOrDefault with the default pair, whose Value is null.
            // This check tells that case apart from a real entry.
            if (!ReferenceEquals(item.Value, null))
            {
                return item.Key;
            }
        }

        // Without usable entries, the id of level 1 is returned.
        return Define.GetLevelIdByLevel(1);
    }

    public bool IsFreeUserMathNew()
    {
        return profileUser.is_flow_math_business;
    }

    /// <summary>
    /// Returns a fresh random GUID string on each call, or an empty string if generation throws.
    /// </summary>
    private string CreateNewGUID()
    {
        string deviceId = "";
        try
        {
            deviceId = Guid.NewGuid().ToString();
        }
        catch (Exception)
        {

        }

        return deviceId;
    }

    private bool IsTablet()
    {
        return false;
    }

    public bool IsIpadAndTabletDevice()
    {
        return isIpadAndTablet;
    }

    /// <summary>
    /// Runs the four reminder schedulers and then the VIP cancellation, all synchronously. Each
    /// notify task is started with Forget and not awaited, so the method has no awaits of its own.
    /// </summary>
    private async UniTaskVoid CheckAndSetNotify()
    {
        ScheduleNotifyToUpdateGender();
        ScheduleNotifyToFinishPartL1New();
        ScheduleNotifyToRegisterMHBL();
        ScheduleNotifyToStudy();

        // Its cancellations are issued after every schedule call above, so they are the last
        // requests made for these notifications.
        CancelAllNotifyWhenIsVIP();
    }

    /// <summary>
    /// For a VIP user still in the first English lesson, cancels every first-lesson, registration
    /// and study reminder, including both study variants.
    /// </summary>
    private void CancelAllNotifyWhenIsVIP()
    {
        if (IsInCurrentFirstLesson() && IsVIPUser())
        {
            NotifyCancelTask(GENDER_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();

            NotifyCancelTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();

            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
        }
    }

    private void ScheduleNotifyToUpdateGender()
    {
        //Gender
        if (IsInCurrentFirstLesson() && IsUserHasPhone() && !IsVIPUser())
        {
            if (IsUpdatedGender())
            {
                NotifyCancelTask(GENDER_PUSH_NOTI_L1NEW_VAL).Forget();
            }
            else
            {
                NotifyScheduleTask(GENDER_PUSH_NOTI_L1NEW_VAL).Forget();
            }
        }
    }

    /// <summary>
    /// Keeps at most one part reminder active: the one for the next part to score, with the other
    /// two cancelled.
    /// </summary>
    private void ScheduleNotifyToFinishPartL1New()
    {
        //Part (L1-New)
        if (IsInCurrentFirstLesson() && IsUserHasPhone() && !IsVIPUser() && IsUpdatedGender())
        {
            int index = PartNumbersHasPointInL1New();
            // The index is the count of scored parts. Example: one scored part gives index 1, so
            // the part-2 reminder is scheduled. Index -1 (no level-1 entry) or 3 and above cancels
            // all three.
            if (index >= 0 && index < 3)
            {
                if (index == 0)
                {
                    NotifyScheduleTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
                }
                else if (index == 1)
                {
                    NotifyScheduleTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
                }
                else if (index == 2)
                {
                    NotifyScheduleTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                    NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                }
            }
            else
            {
                NotifyCancelTask(PART1_PUSH_NOTI_L1NEW_VAL).Forget();
                NotifyCancelTask(PART2_PUSH_NOTI_L1NEW_VAL).Forget();
                NotifyCancelTask(PART3_PUSH_NOTI_L1NEW_VAL).Forget();
            }
        }
    }

    private void ScheduleNotifyToRegisterMHBL()
    {
        //MHBL
        if (IsUserHasPhone() && !IsVIPUser())
        {
            if (IsRegisteredMHBL())
            {
                NotifyCancelTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
            }
            else
            {
                if (IsCompletedFirstLesson())
                {
                    if (IsRegisteredMHBL())
                    {
                        NotifyCancelTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
                    }
                    else
                    {
                        NotifyScheduleTask(MHBL_PUSH_NOTI_L1NEW_VAL).Forget();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exactly one of the two study reminders stays scheduled for a non-VIP user with a phone: the
    /// second variant once L1 is completed, the first otherwise. VIP users or users without a phone
    /// have both cancelled.
    /// </summary>
    private void ScheduleNotifyToStudy()
    {
        //To study
        if (!IsVIPUser() && IsUserHasPhone())
        {
            if (IsCompletedL1()) //Is completed L1
            {
                NotifyScheduleTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
                NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();
            }
            else
            {
                NotifyScheduleTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();
                NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
            }
        }
        else
        {
            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL).Forget();
            NotifyCancelTask(LEARN_PUSH_NOTI_L1NEW_VAL_2).Forget();
        }
    }

    //Mua thanh cong
    public void ScheduleNotifySuccessMHBLNormal()
    {
        NotifyScheduleTask(MHBL_NORMAL_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLFlashSale()
    {
        NotifyScheduleTask(MHBL_FLASHSALE_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLMath()
    {
        NotifyScheduleTask(MHBL_MATH_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLLorrorixPro()
    {
        NotifyScheduleTask(MHBL_BABIPRO_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLPackageLv2()
    {
        NotifyScheduleTask(MHBL_PACKAGELV2_SUCCESS_VAL).Forget();
    }

    public void ScheduleNotifySuccessMHBLReferreal()
    {
        NotifyScheduleTask(MHBL_REFERRAL_SUCCESS_VAL).Forget();
    }

    /// <summary>
    /// True only for a non-VIP user with a phone who is still in the first lesson and has no
    /// finished lesson in it.
    /// </summary>
    public bool IsFollowerSuggestLearnNotify()
    {
        if (IsInCurrentFirstLesson())
        {
            if (IsUserHasPhone() && !IsVIPUser() && !IsCompletedFirstLesson())
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike IsFollowerSuggestLearnNotify, this needs the first lesson finished and does not look
    /// at lesson points.
    /// </summary>
    public bool IsFollowerSuggestToMHBL()
    {
        if (IsUserHasPhone() && !IsVIPUser() && IsCompletedFirstLesson())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only while neither the English nor the math first lesson is completed. Finishing either
    /// one makes it false.
    /// </summary>
    public bool HaveNotCompletedAllL1LessonYet()
    {
        if (IsCompletedFirstLesson() || IsCompletedFirstMathLesson())
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Sticker ids are stored as strings, so the int is formatted before the exact string
    /// comparison.
    /// </summary>
    public bool IsReceivedSticker(int stickerId)
    {
        {
            if (profileUser != null && profileUser.data != null && profileUser.data.unlockedStickers != null)
            {
                string sticker = stickerId.ToString();
                if (profileUser.data.unlockedStickers.Exists((x) => x.Equals(sticker)))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Looks for lessonId among the finished lessons of the level-1 entry only. Lessons of other
    /// levels never match.
    /// </summary>
    public bool IsCompleteLessonFromId(string lessonId)
    {
        if (IsNewProfile())
        {
            return false;
        }
        else
        {
            int levelId = Define.GetLevelIdByLevel(1);
            if (levelId > 0)
            {
                string levelKey = levelId.ToString();
                if (profileUser.data.levelInfos.ContainsKey(levelKey))
                {
                    return profileUser.data.levelInfos[levelKey].lessonFinished.Exists((x) => lessonId.Equals(x)); //ex: "lessonFinished":["8"]
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Merges a cached video-call result into the in-memory profile, but only for an existing
    /// profile, only when the cached score is exactly 100, and only when key, level and lesson ids
    /// are all set.
    /// </summary>
    private void UsingVideoCallLocalCache()
    {
        if (IsNewProfile() == false)
        {
            if (!String.IsNullOrEmpty(VideoCallData.keyLesson) && VideoCallData.tempScore == 100f && !String.IsNullOrEmpty(VideoCallData.levelId) && !String.IsNullOrEmpty(VideoCallData.lessonId))
            {
                // The ids and score are copied to locals first, so clearing VideoCallData.lessonId
                // after the first update doesn't stop the lesson-points update from using the same
                // lesson.
                string levelId = VideoCallData.levelId;
                string lessonId = VideoCallData.lessonId;
                float lessonScore = VideoCallData.tempScore;

                // A level id with no profile entry leaves both the profile and the cached data
                // untouched.
                if (profileUser.data.levelInfos.ContainsKey(levelId))
                {
                    if (profileUser.data.levelInfos[levelId].lessonFinished.Exists((x) => x.Equals(lessonId)) == false)
                    {
                        profileUser.data.levelInfos[levelId].lessonFinished.Add(lessonId);
                        VideoCallData.lessonId = null;
                    }

                    // The score is added only if the lesson has none yet. tempScore is reset to -1
                    // only here, so an already scored lesson keeps the cached score.
                    if (profileUser.data.levelInfos[levelId].lessonPoints.ContainsKey(lessonId) == false)
                    {
                        profileUser.data.levelInfos[levelId].lessonPoints.Add(lessonId, lessonScore);
                        VideoCallData.lessonId = null;
                        VideoCallData.tempScore = -1f;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The cached profile counts as reusable only when it exists and its resultCode is 1.
    /// </summary>
    private bool CanUseProfileInfoCache() //Used local cache API
    {
        if (profileUser != null)
        {
            if (profileUser.resultCode == 1)
            {
                return true;
            }
        }

        return false;
    }

    //GetProfileInfo
    private void SetProfileInfoCache()
    {
        // Leaves an existing profile as it is and only fills a missing one with an empty
        // ProfileUser, so later member access has an object to read.
        if (profileUser == null)
        {
            profileUser = new ProfileUser();
        }
    }

    //GetProductInfo
    private void SetProductInfoCache()
    {
        // Same null-only fill for the English catalogue.
        if (dataHome == null)
        {
            dataHome = new DataHome();
        }
    }

    //GetProductInfoMath
    private void SetMathProductInfoCache()
    {
        // Same null-only fill for the math catalogue. GetIdNextLvMath and
        // GetCountLevelCompleteMath return defaults when dataLevelMath is null.
        if (dataLevelMath == null)
        {
            dataLevelMath = new DataLevelMath();
        }
    }

    /// <summary>
    /// The cached unit data is reusable when its first unit belongs to the requested level. A
    /// non-positive id, the default -1, or empty unit data never matches.
    /// </summary>
    private bool CanUseLevelInfoCache(int currentLevelId = -1)
    {
        if (currentLevelId > 0)
        {
            if (dataUnit != null && dataUnit.data != null && dataUnit.data.Count > 0)
            {
                InfoUnit infoUnit = dataUnit.data[0].info;
                if (currentLevelId == infoUnit.levelId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    private bool CanUseLevelInfoMathCache(string currentLevelIdString = "")
    {
        int currentLevelId = -1;
        // A non-numeric or non-positive id string, including the default empty one, returns false
        // before the cache is looked at.
        if (Int32.TryParse(currentLevelIdString, out currentLevelId) && currentLevelId > 0)
        {
            if (dataUnitMath != null && dataUnitMath.data != null && dataUnitMath.data.Count > 0)
            {
                InfoMath infoUnitMath = dataUnitMath.data[0].info;
                if (currentLevelId == infoUnitMath.levelId)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsUnlockedAll2024Sticker()
    {
        // Duplicate sticker ids are collapsed before counting against
        // Tet2024EventManager.kMaxSize. Example: ids [1, 1, 2] count as 2.
        if (profileUser != null && profileUser.event_stickers_tet != null &&
            profileUser.event_stickers_tet.dataEvent != null &&
            profileUser.event_stickers_tet.dataEvent.Count > 0 &&
            profileUser.event_stickers_tet.dataEvent.Distinct().ToList().Count >= Tet2024EventManager.kMaxSize)
        {
            return true;
        }

        return false;
    }

    public bool IsUnlockedAll2025Sticker()
    {
        // Same distinct-count rule as IsUnlockedAll2024Sticker, applied to the 2025 sticker list
        // and compared against the same kMaxSize.
        if (profileUser != null && profileUser.event_stickers_tet_2025 != null &&
            profileUser.event_stickers_tet_2025.dataEvent != null &&
            profileUser.event_stickers_tet_2025.dataEvent.Count > 0 &&
            profileUser.event_stickers_tet_2025.dataEvent.Distinct().ToList().Count >= Tet2024EventManager.kMaxSize)
        {
            return true;
        }

        return false;
    }
}
