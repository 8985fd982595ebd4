/*
 * Fetches remote key/value configuration from the server and spreads it across shared settings. It
 * POSTs the device, app and stored user/profile headers to the config endpoint with a five-second
 * timeout. On a network or HTTP failure it logs, returns false and changes nothing. On success it
 * parses the body into dataConfig and walks data.configs, testing every entry against each known
 * key. Matches write into DataManager.Instance sub-objects, ThemeController, FlashSale,
 * NonVipInstall, the LorrorixPro statics or this component's partImagesL1New. After the loop, a
 * few flags are read by lookup, then FlashSale, Referral and SpinGift read their own config and
 * the method returns true.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;
using Spin;
using ReferralSocial;

public partial class APIRequest : MonoBehaviour
{
  

    /// <summary>
    /// Returns false only when sending fails or the response reports a network or HTTP error;
    /// otherwise returns true once every entry has been applied. Only the send and the individual
    /// per-key parses are guarded. An exception from the outer deserialization, or from walking the
    /// parsed data, propagates to the awaiting caller.
    /// </summary>
    public async UniTask<bool> GetConfigBabilala()
    {
        // The using block disposes the request on every path out of the method, including both
        // early false returns, so native request resources are released even when the call fails.
        using (UnityWebRequest webRequest =
               new UnityWebRequest(LocalPathUtils.API_GET_CONFIG, "POST"))
        {
            // These header values come from this partial class: the device fields set in Start and
            // the gender and subtitle helpers. This method sends them exactly as they stand.
            webRequest.SetRequestHeader("deviceid", deviceID);
            webRequest.SetRequestHeader("gender", GetGenderString());
            webRequest.SetRequestHeader("subtitle", GetSubTitleValue());
            webRequest.SetRequestHeader("platformAction", platform);
            webRequest.SetRequestHeader("version", Application.version);
            webRequest.SetRequestHeader("devicetype", deviceOS);
            // PlayerPrefs returns -1 when the key was never stored, and the header is sent only
            // for a positive id. For example, a stored 42 adds "userid: 42", while a missing key
            // (-1) or a stored 0 omits the header entirely.
            var UserId = PlayerPrefs.GetInt(DataInfo.KEY_USER_ID, -1);
            if (UserId > 0)
            {
                webRequest.SetRequestHeader("userid", $"{UserId}");
            }

            // Same rule as the user id: only a positive stored profile id is sent, so a fresh
            // install with no profile sends no "profileid" header.
            var ProfileId = PlayerPrefs.GetInt(DataInfo.KEY_PROFILE_ID, -1);
            if (ProfileId > 0)
            {
                webRequest.SetRequestHeader("profileid", $"{ProfileId}");
            }

            // A request built with the URL-and-method constructor has no download handler, so
            // without this buffer the response body would not be kept and downloadHandler.text
            // below would have nothing to read.
            webRequest.downloadHandler = new DownloadHandlerBuffer();
            // Unity's timeout is in whole seconds; a server slower than five seconds aborts the
            // request, which surfaces as an error and makes the method return false.
            webRequest.timeout = 5;
            try
            {
                // Awaiting through UniTask throws UnityWebRequestException when the request ends
                // in a connection or protocol error, so most failures leave through the catch
                // below rather than the flag check.
                await webRequest.SendWebRequest();
            }
            catch (UnityWebRequestException e)
            {
                // The failure is logged at info level and the method returns before any shared
                // setting is touched, so the previously loaded configuration stays in effect.
                Debug.Log(e);
                return false;
            }

            // Second guard for a request that finishes without the await throwing but still
            // carries an error flag; either flag keeps the response body from being parsed.
            if (webRequest.isNetworkError || webRequest.isHttpError)
            {
                // The error text and the endpoint URL are joined with no separator in the log
                // line.
                Debug.Log(webRequest.error + LocalPathUtils.API_GET_CONFIG);
                return false;
            }
            else
            {
                this.dataConfig = new DataConfig();
                var json = webRequest.downloadHandler.text;
                // The whole response body is parsed into DataConfig; every key handled below is
                // read from its data.configs list.
                this.dataConfig = JsonConvert.DeserializeObject<DataConfig>(json);
                // listConfig is both iterated by the loop and searched with Find, both inside and
                // after the loop.
                var listConfig = this.dataConfig.data.configs;
                // Every entry is tested against each key block in turn. The blocks are independent
                // ifs, not an else chain, so entry order matters only when a key repeats: for
                // scalar fields the last occurrence wins, while the list keys that append rather
                // than clear add the values of every occurrence.
                foreach (var c in listConfig)
                {
                    // The value is clamped to 1..10. For example "15" stores 10, "0" or "-3"
                    // stores 1, and "7" stores 7. A non-numeric value such as "abc" makes
                    // int.Parse throw, which is logged and leaves the field as it was. The same
                    // string is parsed up to three times.
                    if (c.key.Equals("CATEGORY_GAME_LOGIN") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            if (int.Parse(c.value) > 10)
                            {
                                DataManager.Instance.babilalaCategoryConfig.categoryGameLogin = 10;
                            }
                            else if (int.Parse(c.value) <= 0)
                            {
                                DataManager.Instance.babilalaCategoryConfig.categoryGameLogin = 1;
                            }
                            else
                            {
                                DataManager.Instance.babilalaCategoryConfig.categoryGameLogin = int.Parse(c.value);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Same 1..10 clamp as the login category: above 10 becomes 10, zero or below
                    // becomes 1, and a non-numeric value is logged and leaves the field unchanged.
                    if (c.key.Equals("CATEGORY_GAME_COMPLETE_LESSON") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            if (int.Parse(c.value) > 10)
                            {
                                DataManager.Instance.babilalaCategoryConfig.categoryGameCompleteLesson = 10;
                            }
                            else if (int.Parse(c.value) <= 0)
                            {
                                DataManager.Instance.babilalaCategoryConfig.categoryGameCompleteLesson = 1;
                            }
                            else
                            {
                                DataManager.Instance.babilalaCategoryConfig.categoryGameCompleteLesson = int.Parse(c.value);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }

                    // Same 1..10 clamp, applied to the math config's content limit instead of the
                    // category config.
                    if (c.key.Equals("CATEGORY_GAME_MATH_LIMIT_CONTENT") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            if (int.Parse(c.value) > 10)
                            {
                                DataManager.Instance.babilalaMathConfig.mathGameLimitContent = 10;
                            }
                            else if (int.Parse(c.value) <= 0)
                            {
                                DataManager.Instance.babilalaMathConfig.mathGameLimitContent = 1;
                            }
                            else
                            {
                                DataManager.Instance.babilalaMathConfig.mathGameLimitContent = int.Parse(c.value);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // The comma-separated ids are appended to the first unlock entry's
                    // unitUnlocks; the list is not cleared first. Parsing stops at the first bad
                    // piece, so "1,,2" adds 1 and then fails on the empty middle piece, leaving 2
                    // unadded and logging the error. If infoUnlockLessonConfigs has no element at
                    // index 0, the indexing throws and is logged the same way.
                    if (c.key.Equals("LIST_UNIT_UNLOCK_LV1") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listUnitUnlocks = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < listUnitUnlocks.Length; i++)
                            {
                                DataManager.Instance.babilalaUnlockLessonConfig.infoUnlockLessonConfigs[0].unitUnlocks.Add(int.Parse(listUnitUnlocks[i]));
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Level two goes to index 1 with the same append-and-stop-at-first-bad-piece
                    // behaviour; the collection needs at least two entries or the indexing throws
                    // and is logged.
                    if (c.key.Equals("LIST_UNIT_UNLOCK_LV2") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listUnitUnlocks = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < listUnitUnlocks.Length; i++)
                            {
                                DataManager.Instance.babilalaUnlockLessonConfig.infoUnlockLessonConfigs[1].unitUnlocks.Add(int.Parse(listUnitUnlocks[i]));
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Level three goes to index 2; at least three unlock entries must exist for
                    // the ids to be added.
                    if (c.key.Equals("LIST_UNIT_UNLOCK_LV3") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listUnitUnlocks = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < listUnitUnlocks.Length; i++)
                            {
                                DataManager.Instance.babilalaUnlockLessonConfig.infoUnlockLessonConfigs[2].unitUnlocks.Add(int.Parse(listUnitUnlocks[i]));
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Level four goes to index 3; at least four unlock entries must exist for the
                    // ids to be added.
                    if (c.key.Equals("LIST_UNIT_UNLOCK_LV4") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listUnitUnlocks = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < listUnitUnlocks.Length; i++)
                            {
                                DataManager.Instance.babilalaUnlockLessonConfig.infoUnlockLessonConfigs[3].unitUnlocks.Add(int.Parse(listUnitUnlocks[i]));
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Level five goes to index 4; at least five unlock entries must exist for the
                    // ids to be added.
                    if (c.key.Equals("LIST_UNIT_UNLOCK_LV5") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listUnitUnlocks = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < listUnitUnlocks.Length; i++)
                            {
                                DataManager.Instance.babilalaUnlockLessonConfig.infoUnlockLessonConfigs[4].unitUnlocks.Add(int.Parse(listUnitUnlocks[i]));
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }

                    // Stored as the raw string with no parsing, trimming or format check.
                    if (c.key.Equals("VERSION_ANDROID") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            DataManager.Instance.babilalaKeyString.versionAndroidReview = c.value;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }

                    // Unlike the unit unlock lists, empty pieces are skipped, so trailing or
                    // doubled commas are tolerated. For example "3,,5," adds 3 and 5. int.Parse
                    // accepts surrounding spaces, so " 4" adds 4. Values are appended to whatever
                    // the list already holds.
                    if (c.key.Equals("CONFIG_LIST_PART_CLASSIFY_MATH") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] partClassifyStrs = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < partClassifyStrs.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(partClassifyStrs[i]))
                                {
                                    DataManager.Instance.babilalaConfigL1.listPartClassifyMath.Add(int.Parse(partClassifyStrs[i]));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                   
                    // Same skip-empty, append-only parsing as the math list, writing into the
                    // English list.
                    if (c.key.Equals("CONFIG_LIST_PART_CLASSIFY_ENGLISH") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] partClassifyStrs = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < partClassifyStrs.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(partClassifyStrs[i]))
                                {
                                    DataManager.Instance.babilalaConfigL1.listPartClassifyEnglish.Add(int.Parse(partClassifyStrs[i]));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Empty pieces are skipped and each kept piece is trimmed, so "a, b,,c" adds
                    // "a", "b" and "c". A piece of only spaces is not empty before trimming, so it
                    // is added as an empty string. The list is appended to, not cleared.
                    if (c.key.Equals("LIST_KEY_ERROR_VIDEO") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] errorKeys = c.value.Split(',', StringSplitOptions.None);
                            for (int i = 0; i < errorKeys.Length; i++)
                            {
                                if (!string.IsNullOrEmpty(errorKeys[i]))
                                {
                                    DataManager.Instance.babilalaConfigAPI.listErrorKeyVideo.Add(
                                        errorKeys[i].Trim());
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }

                    // Only the exact string "1" sets the flag; any other value leaves it as it
                    // was, and this block never sets it to false.
                    if (c.key.Equals("TRIAL_LESSON_NEW_VIEW_2") && !string.IsNullOrEmpty(c.value))
                    {
                        if ("1".Equals(c.value))
                        {
                            DataManager.Instance.babilalaKeyBool.isShowTrialLessonNewView = true;
                        }
                    }

                    // The fallback of 2 applies only when the key is present with an empty value.
                    // A non-numeric value is logged and leaves the previous number, and a missing
                    // key leaves the field untouched. The parsed number is stored without a range
                    // check.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_UN_VIP"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMath = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMath = 2;
                        }
                    }

                    // Same pattern as the non-VIP limit: an empty value gives 2, and a bad number
                    // is logged and leaves the field unchanged.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV1"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv1 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv1 = 2;
                        }
                    }
                    
                    // VIP level two weekly limit; the empty-value default is also 2.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV2"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv2 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv2 = 2;
                        }
                    }
                    
                    // VIP level three weekly limit; the empty-value default is 2.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV3"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv3 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv3 = 2;
                        }
                    }
                    
                    // VIP level four weekly limit; the empty-value default is 2.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV4"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv4 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv4 = 2;
                        }
                    }
                    
                    // VIP level five weekly limit; the empty-value default is 2.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV5"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv5 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv5 = 2;
                        }
                    }
                    
                    // From VIP level six on, the empty-value default drops to 1 instead of 2.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV6"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv6 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv6 = 1;
                        }
                    }
                    
                    // VIP level seven weekly limit; the empty-value default is 1, matching level
                    // six.
                    if (c.key.Equals("MATH_LESSON_PER_WEEK_VIP_LV7"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv7 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonPerWeekMathVipLv7 = 1;
                        }
                    }
                    
                    // An empty value gives 1; a non-numeric value is logged and the previous level
                    // is kept.
                    if (c.key.Equals("MATH_LEVEL_ACTIVE_VER2"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLevelActiveMath = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLevelActiveMath = 1;
                            
                        }
                    }
                    
                    // An empty value gives 5; a non-numeric value is logged and the previous level
                    // is kept.
                    if (c.key.Equals("MATH_LEVEL_UPLOADED_VER2"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLevelUploadedMath = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLevelUploadedMath = 5;
                        }
                    }
                    
                    // An empty value gives 40, the base content limit; later levels below use 25
                    // or 1.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMath = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMath = 40;
                        }
                    }
                    
                    // Level two content limit; an empty value gives 25 and a bad number is logged
                    // and keeps the old value.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH_LV2"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv2 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv2 = 25;
                        }
                    }
                    
                    // Level three content limit; the empty-value default is 25.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH_LV3"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv3 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv3 = 25;
                        }
                    }
                    
                    // Level four content limit; the empty-value default is 25.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH_LV4"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv4 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv4 = 25;
                        }
                    }
                    
                    // Level five content limit; the empty-value default is 25.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH_LV5"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv5 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv5 = 25;
                        }
                    }
                    
                    // From level six the empty-value default is 1 rather than 25.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH_LV6"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv6 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv6 = 1;
                        }
                    }
                    
                    // Level seven content limit; the empty-value default is 1, matching level six.
                    if (c.key.Equals("API_LESSON_LIMIT_MATH_LV7"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv7 = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.maxLessonContentProductMathLv7 = 1;
                        }
                    }
                    
                    // The comparison upper-cases first, so "on", "On" and "ON" all select ON;
                    // every other non-empty value, and an empty one, selects OFF.
                    if (c.key.Equals("IS_ON_PARENTGATE_MATH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaMathConfig.isOnParentGateMath = c.value.ToUpper().Equals("ON") ? MATH_BABILALA.IS_ON_PARENTGATE_MATH.ON : MATH_BABILALA.IS_ON_PARENTGATE_MATH.OFF;
                        }
                        else
                        {
                            DataManager.Instance.babilalaMathConfig.isOnParentGateMath = MATH_BABILALA.IS_ON_PARENTGATE_MATH.OFF;
                        }
                    }
                    // Unlike most numeric keys, a parse failure here falls back to 14 instead of
                    // keeping the previous value, and nothing is logged. An empty value also gives
                    // 14.
                    if (c.key.Equals("DAYS_AFTER_ACTIVE_ENGLISH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaConfigAPI.dayAfterVipEnglish =
                                    int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                DataManager.Instance.babilalaConfigAPI.dayAfterVipEnglish = 14;
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.dayAfterVipEnglish = 14;
                        }
                    }
                    // Both a bad number and an empty value give 1; only the bad number is logged.
                    if (c.key.Equals("NUM_LESSON_COMPLETE_ENGLISH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaConfigAPI.numLessonCompleteEnglish =
                                    int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                DataManager.Instance.babilalaConfigAPI.numLessonCompleteEnglish = 1;
                                Debug.LogError("Paser value failed: " + e);
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.numLessonCompleteEnglish = 1;
                        }
                    }

                    if (c.key.Equals("TIME_AUTO_NEXT_TRIAL_PART") && !string.IsNullOrEmpty(c.value))
                    {
                        // TryParse is used here, so nothing throws. Only a positive number is
                        // applied: "30" stores 30, while "0", "-5" or "abc" leave the previous
                        // value in place.
                        int timeAuto = -1;
                        if (int.TryParse(c.value, out timeAuto) && timeAuto > 0)
                        {
                            DataManager.Instance.babilalaKeyInt.timeAutoNextTrialPart = timeAuto;
                        }
                    }
                    
                    // bool.TryParse accepts only "true" or "false", case-insensitively and with
                    // surrounding spaces. Values such as "1" or "on" fail to parse and store
                    // false, as does an empty value.
                    if (c.key.Equals("IS_USING_MHBL_BUNDLE"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingBundle = false;
                            if (bool.TryParse(c.value, out isUsingBundle))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingMHBLBundleEnglish = isUsingBundle;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingMHBLBundleEnglish = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingMHBLBundleEnglish = false;
                        }
                    }

                    // Same bool.TryParse rule: only a text form of true enables it, and an empty
                    // value or any other text, including "1", stores false.
                    if (c.key.Equals("IS_SUGGEST_MATH_FROM_ENGLISH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingSuggestMathFromEnglish = false;
                            if (bool.TryParse(c.value, out isUsingSuggestMathFromEnglish))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSuggestMathFromEnglish = isUsingSuggestMathFromEnglish;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSuggestMathFromEnglish = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSuggestMathFromEnglish = false;
                        }
                    }
                    
                    if (c.key.Equals("IS_SHOW_SPECIAL_PACKAGE"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingSpecialPackage = false;
                            if (bool.TryParse(c.value, out isUsingSpecialPackage))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackage = false;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackage = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackage = false;
                        }
                    }

                    // Same bool.TryParse pattern; an empty or non-boolean value stores false.
                    if (c.key.Equals("IS_SHOW_SPECIAL_PACKAGE_MATH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingSpecialPackageMath = false;
                            if (bool.TryParse(c.value, out isUsingSpecialPackageMath))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackageMath = isUsingSpecialPackageMath;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackageMath = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackageMath = false;
                        }
                    }

                    // Same bool.TryParse pattern for the category package flag; anything but a
                    // parseable boolean stores false.
                    if (c.key.Equals("IS_SHOW_SPECIAL_PACKAGE_CATEGORY"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingSpecialPackageCategory = false;
                            if (bool.TryParse(c.value, out isUsingSpecialPackageCategory))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackageCategory = isUsingSpecialPackageCategory;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackageCategory = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSpecialPackageCategory = false;
                        }
                    }
                    
                    // The list is cleared before refilling, so it holds only the latest value's
                    // pieces. Pieces are kept verbatim with no trimming or empty check: "a, b,"
                    // yields "a", " b" and "".
                    if (c.key.Equals("MICRO_PERMISSION_PART") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listPart = c.value.Split(',', StringSplitOptions.None);
                            DataManager.Instance.babilalaConfigL1.skipMicroPermissionParts.Clear();
                            for (int i = 0; i < listPart.Length; i++)
                            {
                                DataManager.Instance.babilalaConfigL1.skipMicroPermissionParts.Add(listPart[i]);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Same bool.TryParse pattern; a non-boolean or empty value stores false.
                    if (c.key.Equals("IS_OFFLINE_ALERT_PHONE_B2B"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isOffHasPhoneB2B = false;
                            if (bool.TryParse(c.value, out isOffHasPhoneB2B))
                            {
                                DataManager.Instance.babilalaConfigAPI.isOffHasPhoneB2B = isOffHasPhoneB2B;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isOffHasPhoneB2B = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isOffHasPhoneB2B = false;
                        }
                    }
                    
                    // Same bool.TryParse pattern; a non-boolean or empty value stores false.
                    if (c.key.Equals("IS_USING_ADJUST_POPUP_MKT"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingAdjustPopupMKT = false;
                            if (bool.TryParse(c.value, out isUsingAdjustPopupMKT))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingAdjustPopupMKT = isUsingAdjustPopupMKT;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingAdjustPopupMKT = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingAdjustPopupMKT = false;
                        }
                    }

                    // When the key is present the theme is switched on and GetThemeEvent is called
                    // even if the value is empty; an empty value just keeps the previous theme
                    // name. The name is assigned before GetThemeEvent runs, so the call happens
                    // with the new name in place.
                    if (c.key.Equals("THEME_EVENT"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            ThemeController.Instance.mCurrentThemeName = c.value;
                        }

                        ThemeController.Instance.mIsUsingTheme = true;
                        ThemeController.Instance.GetThemeEvent();
                    }

                    // Written to a static on FlashSale rather than to DataManager;
                    // FlashSale.ReadConfigCMS runs only after the whole loop finishes.
                    if (c.key.Equals("IS_ON_FLASH_SALE"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isFlashSaleON = false;
                            if (bool.TryParse(c.value, out isFlashSaleON))
                            {
                                FlashSale.isFlashSaleON = isFlashSaleON;
                            }
                            else
                            {
                                FlashSale.isFlashSaleON = false;
                            }
                            
                        }
                        else
                        {
                            FlashSale.isFlashSaleON = false;
                        }
                    }

                    if (c.key.Equals("DAYS_FLASH_SALE") && !string.IsNullOrEmpty(c.value))
                    {
                        // A positive number is used as given; zero or a negative number falls back
                        // to 14; a non-numeric value leaves the previous count. For example "-1"
                        // stores 14, while "x" changes nothing.
                        int day = -1;
                        if (int.TryParse(c.value, out day))
                        {
                            if (day > 0)
                            {
                                FlashSale.dayFlashSale = day;
                            }
                            else
                            {
                                FlashSale.dayFlashSale = 14;
                            }
                        }
                    }
                    
                    if (c.key.Equals("DAYS_FLASH_SALE_ALIVE") && !string.IsNullOrEmpty(c.value))
                    {
                        // Same three-way rule as DAYS_FLASH_SALE: positive used, zero or negative
                        // gives 14, non-numeric keeps the old value.
                        int day = -1;
                        if (int.TryParse(c.value, out day))
                        {
                            if (day > 0)
                            {
                                FlashSale.dayFlashSaleAlive = day;
                            }
                            else
                            {
                                FlashSale.dayFlashSaleAlive = 14;
                            }
                        }
                    }

                    if (c.key.Equals("DAYS_FLASH_SALE_OFF_POPUP") && !string.IsNullOrEmpty(c.value))
                    {
                        // Same rule with a fallback of 7: for example "0" stores 7, "3" stores 3,
                        // and "abc" keeps the old value.
                        int day = -1;
                        if (int.TryParse(c.value, out day))
                        {
                            if (day > 0)
                            {
                                FlashSale.dayOffPopupFlashSale = day;
                            }
                            else
                            {
                                FlashSale.dayOffPopupFlashSale = 7;
                            }
                        }
                    }
                    
                    // Unlike TRIAL_LESSON_NEW_VIEW_2, any non-empty value other than the exact "1"
                    // sets this flag to false.
                    if (c.key.Equals("SHOW_RATING_APP") && !string.IsNullOrEmpty(c.value))
                    {
                        if ("1".Equals(c.value))
                        {
                            DataManager.Instance.babilalaKeyBool.isShowRatingApp = true;
                        }
                        else
                        {
                            DataManager.Instance.babilalaKeyBool.isShowRatingApp = false;
                        }
                    }
                    // A positive number is stored. A numeric zero or negative value keeps the old
                    // setting, while a non-numeric or empty value gives 30. For example "0"
                    // changes nothing, but "abc" stores 30.
                    if (c.key.Equals("DAY_OFF_MHBL_MATH"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            int number = -1;
                            if (int.TryParse(c.value, out number))
                            {
                                if (number > 0)
                                {
                                    DataManager.Instance.babilalaConfigAPI.dayOffMHBLMath = number;
                                }
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.dayOffMHBLMath = 30;
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.dayOffMHBLMath = 30;
                        }
                    }
                    // Find searches the whole list and does not depend on the current entry, so
                    // this block repeats once per loop entry and produces the same result each
                    // time. When no entry has the key, dayOffPopup is left unchanged.
                    var dayOffPopup = listConfig.Find(x => x.key.Equals("DAYS_NON_VIP_OFF_POPUP"));
                    if (dayOffPopup != null)
                    {
                        // An empty or non-numeric value keeps the default of 14.
                        int day = 14;
                        if (!int.TryParse(dayOffPopup.value, out day)) day = 14;
                        NonVipInstall.dayOffPopup = day;
                    }
                    // Also looked up by Find on every loop pass. The range is stored as a raw
                    // string; an empty value gives "18-100", and nothing here parses or checks the
                    // min-max text.
                    var cfgAgeForm3 = listConfig.Find(x => x.key.Equals("REMOTE_AGE_FORM_3"));
                    if (cfgAgeForm3 != null)
                    {
                        if (string.IsNullOrEmpty(cfgAgeForm3.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeForm3 = "18-100";
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeForm3 = cfgAgeForm3.value;
                        }
                    }
                    
                    // Same Find-based lookup and raw-string storage as REMOTE_AGE_FORM_3, with the
                    // same "18-100" default for an empty value.
                    var cfgAgeForm3Normal = listConfig.Find(x => x.key.Equals("NORMAL_FORM3_VERIFY_AGE"));
                    if (cfgAgeForm3Normal != null)
                    {
                        if (string.IsNullOrEmpty(cfgAgeForm3Normal.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeForm3Normal = "18-100";
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeForm3Normal = cfgAgeForm3Normal.value;
                        }
                    }
                    
                    // The match is exact and case-sensitive, unlike IS_ON_PARENTGATE_MATH, which
                    // upper-cases first. Only "ON" enables it, so "on" or "On" store false.
                    if (c.key.Equals("IS_ON_SKIPPART_P1_L1"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSkipPartL1 = false;
                        }
                        else if ("ON".Equals(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSkipPartL1 = true;
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSkipPartL1 = false;
                        }
                    }
                    
                    // Same exact "ON" rule; any other value or an empty one stores false.
                    if (c.key.Equals("IS_ON_SWAPPART_P1_L1"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP1L1 = false;
                        }
                        else if ("ON".Equals(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP1L1 = true;
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP1L1 = false;
                        }
                    }
                    
                    // Same exact "ON" rule for the second swap flag.
                    if (c.key.Equals("IS_ON_SWAPPART_P2_L1"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP2L1 = false;
                        }
                        else if ("ON".Equals(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP2L1 = true;
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP2L1 = false;
                        }
                    }
                    
                    // Same exact "ON" rule for the third swap flag.
                    if (c.key.Equals("IS_ON_SWAPPART_P3_L1"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP3L1 = false;
                        }
                        else if ("ON".Equals(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP3L1 = true;
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSwapP3L1 = false;
                        }
                    }

                    // Cleared and refilled like MICRO_PERMISSION_PART. Lesson ids are kept as
                    // untrimmed strings, so "12, 13" stores "12" and " 13".
                    if (c.key.Equals("LIST_LESSONID_FOR_L1NEW") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listLesson = c.value.Split(',', StringSplitOptions.None);
                            DataManager.Instance.babilalaConfigL1.listLessonIDForL1New.Clear();
                            for (int i = 0; i < listLesson.Length; i++)
                            {
                                DataManager.Instance.babilalaConfigL1.listLessonIDForL1New.Add(listLesson[i]);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // The value holds nested JSON. Nulls and unknown members are ignored, so a
                    // partial object still loads. Malformed JSON is logged, and the previous
                    // partImagesL1New is kept.
                    if (("PART_IMAGES_L1NEW".Equals(c.key)) && !string.IsNullOrEmpty(c.value))
                    {
                        var partImagesJson = c.value;
                        var settings = new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore,
                            MissingMemberHandling = MissingMemberHandling.Ignore
                        };
                        try
                        {
                            // The result is kept on this APIRequest component, not on
                            // DataManager.Instance, so code that needs it must reach this
                            // instance.
                            this.partImagesL1New =
                                JsonConvert.DeserializeObject<PartImagesL1New>(partImagesJson, settings);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }

                    // Same clear-then-refill, verbatim-piece behaviour as MICRO_PERMISSION_PART,
                    // writing into the list used by the new first-level lessons.
                    if (c.key.Equals("MICRO_PERMISSION_PART_L1NEW") && !string.IsNullOrEmpty(c.value))
                    {
                        try
                        {
                            string[] listPart = c.value.Split(',', StringSplitOptions.None);
                            DataManager.Instance.babilalaConfigL1.skipMicroPermissionPartsL1New.Clear();
                            for (int i = 0; i < listPart.Length; i++)
                            {
                                DataManager.Instance.babilalaConfigL1.skipMicroPermissionPartsL1New.Add(listPart[i]);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Paser value failed: " + e);
                        }
                    }
                    
                    // Same bool.TryParse pattern; a non-boolean or empty value stores false.
                    if (c.key.Equals("IS_SHOW_SPECIAL_PACKAGE_SUMMER_2024"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            bool isUsingSpecialPackageSummer2024 = false;
                            if (bool.TryParse(c.value, out isUsingSpecialPackageSummer2024))
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSummerPackage2024 = isUsingSpecialPackageSummer2024;
                            }
                            else
                            {
                                DataManager.Instance.babilalaConfigAPI.isUsingSummerPackage2024 = false;
                            }
                            
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingSummerPackage2024 = false;
                        }
                    }
                    
                    // Exact, case-sensitive "ON" enables the popup; anything else, including an
                    // empty value, disables it.
                    if (c.key.Equals("IS_ON_POPUP_RECOMMEND"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingDailyLessonsPopup = false;
                        }
                        else if ("ON".Equals(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingDailyLessonsPopup = true;
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.isUsingDailyLessonsPopup = false;
                        }
                    }
                    
                    // A non-numeric value silently falls back to 20, the same as an empty value,
                    // and nothing is logged.
                    if (c.key.Equals("DAY_ON_POPUP_RECOMMEND_KTD"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaConfigAPI.showPopupByLimitedVip = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                DataManager.Instance.babilalaConfigAPI.showPopupByLimitedVip = 20;
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.showPopupByLimitedVip = 20;
                        }
                    }
                    
                    // A non-numeric value silently falls back to 15, the same as an empty value.
                    if (c.key.Equals("DAY_ON_POPUP_RECOMMEND_TD"))
                    {
                        if (!string.IsNullOrEmpty(c.value))
                        {
                            try
                            {
                                DataManager.Instance.babilalaConfigAPI.showPopupByUnlimitedVip = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                DataManager.Instance.babilalaConfigAPI.showPopupByUnlimitedVip = 15;
                            }
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.showPopupByUnlimitedVip = 15;
                        }
                    }
                    
                    // Stored as a raw range string; an empty value gives "18-45", a narrower
                    // default than the "18-100" used by the form keys above.
                    if (c.key.Equals("RANGE_AGEGATE_MHBL_MATHFREE"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeFreeUserMathNew = "18-45";
                        }
                        else
                        {
                            DataManager.Instance.babilalaConfigAPI.rangeVerifyAgeFreeUserMathNew = c.value;
                        }
                    }
                    
                    // Both an empty value and an unparseable one give 3; the parsed number is
                    // stored without a range check.
                    if (c.key.Equals("LESSON_LIMIT_MATH_FREEUSER"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaMathConfig.numberLessonsWithinLimitForMathFree = 3;
                        }
                        else
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.numberLessonsWithinLimitForMathFree = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                DataManager.Instance.babilalaMathConfig.numberLessonsWithinLimitForMathFree = 3;
                            }
                        }
                    }
                    
                    // Both an empty value and an unparseable one give 2.
                    if (c.key.Equals("LEVEL_LIMIT_MATH_FREEUSER"))
                    {
                        if (string.IsNullOrEmpty(c.value))
                        {
                            DataManager.Instance.babilalaMathConfig.levelLimitForMathFree = 2;
                        }
                        else
                        {
                            try
                            {
                                DataManager.Instance.babilalaMathConfig.levelLimitForMathFree = int.Parse(c.value);
                            }
                            catch (Exception e)
                            {
                                DataManager.Instance.babilalaMathConfig.levelLimitForMathFree = 2;
                            }
                        }
                    }
                    
                    // Runs for every entry after all the key blocks above, whether or not any of
                    // them matched that entry.
                    SetConfigPackageLevel2(c);
                }

                // These lookups run once, after the loop. Find returns the first entry with the
                // key, so a repeated key resolves to its first occurrence here, while the in-loop
                // blocks keep the last one. A missing key leaves the static untouched, an empty
                // value turns it off, and "on" in any case turns it on.
                var isOnLorrorixProInApp = listConfig.Find(x => x.key.Equals("IS_ON_BABIPRO_INAPP"));
                if (isOnLorrorixProInApp != null)
                {
                    if (string.IsNullOrEmpty(isOnLorrorixProInApp.value))
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_BABIPRO_INAPP = false;
                    }
                    else
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_BABIPRO_INAPP = isOnLorrorixProInApp.value.ToUpper().Equals("ON") ? true : false;
                    }
                   
                }
                // Same once-only lookup and case-insensitive "ON" rule; an empty value turns the
                // spin icon flag off.
                var isOnSpinLorrorixProInApp = listConfig.Find(x => x.key.Equals("IS_ON_SPIN_ICON_BABIPRO_INAPP"));
                if (isOnSpinLorrorixProInApp != null)
                {
                    if (string.IsNullOrEmpty(isOnSpinLorrorixProInApp.value))
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_SPIN_ICON_BABIPRO_INAPP = false;
                    }
                    else
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_SPIN_ICON_BABIPRO_INAPP = isOnSpinLorrorixProInApp.value.ToUpper().Equals("ON") ? true : false;
                    }
                   
                }
                // Same rule for the English popup flag: empty gives false and case-insensitive
                // "ON" gives true.
                var isOnPopupEnglishLorrorixProInApp = listConfig.Find(x => x.key.Equals("IS_ON_POPUP_ENG_BABIPRO_INAPP"));
                if (isOnPopupEnglishLorrorixProInApp != null)
                {
                    if (string.IsNullOrEmpty(isOnPopupEnglishLorrorixProInApp.value))
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_POPUP_ENG_BABIPRO_INAPP = false;
                    }
                    else
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_POPUP_ENG_BABIPRO_INAPP = isOnPopupEnglishLorrorixProInApp.value.ToUpper().Equals("ON") ? true : false;
                    }
                   
                }
                // Same rule for the math popup flag: empty gives false and case-insensitive "ON"
                // gives true.
                var isOnPopupMathLorrorixProInApp = listConfig.Find(x => x.key.Equals("IS_ON_POPUP_MATH_BABIPRO_INAPP"));
                if (isOnPopupMathLorrorixProInApp != null)
                {
                    if (string.IsNullOrEmpty(isOnPopupMathLorrorixProInApp.value))
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_POPUP_MATH_BABIPRO_INAPP = false;
                    }
                    else
                    {
                        MHBLLorrorixPro.MHBLBabilalaPro.IS_ON_POPUP_MATH_BABIPRO_INAPP = isOnPopupMathLorrorixProInApp.value.ToUpper().Equals("ON") ? true : false;
                    }
                }
                
                // Same lookup rule, but the result goes to the math config on DataManager rather
                // than to a static.
                var isOnScreenMathWhenVipMath = listConfig.Find(x => x.key.Equals("IS_ON_ONSCREEN_HOMEMATH"));
                if (isOnScreenMathWhenVipMath != null)
                {
                    if (string.IsNullOrEmpty(isOnScreenMathWhenVipMath.value))
                    {
                        DataManager.Instance.babilalaMathConfig.isOnScreenMathWhenVipMath = false;
                    }
                    else
                    {
                        DataManager.Instance.babilalaMathConfig.isOnScreenMathWhenVipMath = isOnScreenMathWhenVipMath.value.ToUpper().Equals("ON") ? true : false;
                    }
                   
                }
                
                // An empty value defaults to ON here, unlike the LorrorixPro flags above, which
                // default to off.
                var popupReportNew = listConfig.Find(x => x.key.Equals("IS_ON_POPUPREPORTNEW"));
                if (popupReportNew != null)
                {
                    if (string.IsNullOrEmpty(popupReportNew.value))
                    {
                        NonVipInstall.IS_ON_POPUPREPORTNEW = true;
                    }
                    else
                    {
                        NonVipInstall.IS_ON_POPUPREPORTNEW = popupReportNew.value.ToUpper().Equals("ON");
                    }
                   
                }

                // Same default-on rule as IS_ON_POPUPREPORTNEW: empty gives true, and otherwise
                // only case-insensitive "ON" gives true.
                var popupReportNewIspeakL1 = listConfig.Find(x => x.key.Equals("IS_ON_POPUPREPORTISPEAKL1"));
                if (popupReportNewIspeakL1 != null)
                {
                    if (string.IsNullOrEmpty(popupReportNewIspeakL1.value))
                    {
                        NonVipInstall.IS_ON_POPUPREPORTISPEAKL1 = true;
                    }
                    else
                    {
                        NonVipInstall.IS_ON_POPUPREPORTISPEAKL1 = popupReportNewIspeakL1.value.ToUpper().Equals("ON");
                    }
                   
                }
                
                // An empty value clears the stored version to string.Empty; a missing key leaves
                // the previous value untouched.
                var verisonSuggestApp = listConfig.Find(x => x.key.Equals("ICON_VERSION_SUGGEST_UPDATE"));
                if (verisonSuggestApp != null)
                {
                    if (string.IsNullOrEmpty(verisonSuggestApp.value))
                    {
                        DataManager.Instance.babilalaKeyString.verisonSuggestApp = string.Empty;
                    }
                    else
                    {
                        DataManager.Instance.babilalaKeyString.verisonSuggestApp = verisonSuggestApp.value;
                    }
                }
                
                // The result is inverted: "ON" in any case makes isIgnoreNewOnboarding false, any
                // other non-empty text makes it true, and an empty value makes it false. For
                // example "on" gives false, "OFF" gives true, and "" gives false.
                var NewOnboardingTestActive = listConfig.Find(x => x.key.Equals("ONBOARDING_NEW_TEST_ACTIVE"));
                if (NewOnboardingTestActive != null)
                {
                    if (string.IsNullOrEmpty(NewOnboardingTestActive.value))
                    {
                        DataManager.Instance.babilalaKeyBool.isIgnoreNewOnboarding = false;
                    }
                    else
                    {
                        DataManager.Instance.babilalaKeyBool.isIgnoreNewOnboarding = NewOnboardingTestActive.value.ToUpper().Equals("ON") ? false : true;
                    }
                   
                }

                // These readers run only on a successful response and only after every entry has
                // been applied; SpinGift receives the parsed list directly.
                FlashSale.ReadConfigCMS();
                Referral.ReadConfigCMS();
                SpinGift.ReadConfigCMS(listConfig);
                // True means the response arrived and was walked, even if some individual values
                // failed to parse and were only logged.
                return true;
            }
        }
    }
}
