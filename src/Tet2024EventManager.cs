/*
 * Keeps the static state of the envelope-and-sticker event: whether it is on, the player's owned
 * sticker ids and envelopes left, and how the scene was entered. CheckAndEnableEvent decides
 * availability and, on its first pass, builds the pool of drawable ids 0 to 17.
 * FetchTet2024EventData copies the server profile into LocalProfile. OpenLixi then draws an
 * unowned id, spends one envelope, records the id locally and posts it to the server without
 * awaiting. Both earlier steps must run before OpenLixi, since the draw reads the pool and the
 * profile.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

public class Tet2024EventManager
{
    #region Member

    /// <summary>
    /// Entry point into the event scene; TetEventManager.Start reads it and then resets it to
    /// DEFAULT.
    /// </summary>
    public enum CURRENT_PROCESS
    {
        ICON_HOME = 1,
        DEFAULT = 0,
        POPUP_HOME = 2,
        
    }

    /// <summary>
    /// The 18 drawable ids (0 to 17) plus the special id 99 give 19 stickers in all.
    /// </summary>
    public static readonly int kMaxSize = 19;

    public static string KEY_OPEN_NEW_DAY = "key_open_new_day";
    public static string KEY_COMPLETED_A_PART = "key_completed_a_part";

    public static string TET2025_SHOW_RATING = "tet2025_show_rating";
    public static string TET2025_SHOW_RATING_DAY = "tet2025_show_rating_day";
    
    private static bool mIsEventAvalable = false;
    private static bool mIsInitDone = false;
    
    private static bool mOpenStickerScene = false;

    private static CURRENT_PROCESS currentInput = CURRENT_PROCESS.DEFAULT;

    private static TetEvent2024 localProfile;
    private static List<int> originalListID;

    #endregion

    #region Getter - Setter

    public static bool MIsEventAvalable
    {
        get { return mIsEventAvalable; }
        set { mIsEventAvalable = value; }
    }
    
    public static TetEvent2024 LocalProfile
    {
        set { localProfile = value; }
        get { return localProfile; }
    }

    public static CURRENT_PROCESS CurrentInput
    {
        set { currentInput = value; }
        get { return currentInput; }
    }

    public static bool MIsInitDone
    {
        set { mIsInitDone = value; }
        get { return mIsInitDone; }
    }
    
    public static bool MOpenStickerScene
    {
        set { mOpenStickerScene = value; }
        get { return mOpenStickerScene; }
    }
    #endregion
    
    #region Methods
    public static void CheckAndEnableEvent()
    {
        // When userInfo or info is null, the lifted comparison with 0 is false, so control falls
        // through to the region test instead of turning the event off.
        if(APIRequest.instance?.userInfo?.info?.days_vip <=0)
        {
            mIsEventAvalable = false;
        }
        else if (Define.isVietNamVersion())
        {
            // After the first init, the event flag is not recomputed on this path.
            if (mIsInitDone == false)
            {
                InitProfile();
            }
        }
        else
        {
            mIsEventAvalable = false;
        }
    }
    
    private static void InitProfile()
    {
        // check dieu kien hien thi event
        if(APIRequest.instance.IsShowLiXiTetEvent())
        {
            mIsEventAvalable = true;
        }
        else
        {
            mIsEventAvalable = false;
        }

        // Range(0, 18) yields 0 to 17; 99 is never in the pool and comes only from the fallback or
        // a forced value in OpenLixi.
        originalListID= Enumerable.Range(0, 18).ToList();
        mIsInitDone = true;
    }
    
    public static void FetchTet2024EventData()
    {
        // Replaces any previous profile; with no server data it keeps zero counts and an empty
        // list.
        localProfile = new TetEvent2024()
        {
            dataEvent =  new List<int>()
        };
        
        if (APIRequest.instance.profileUser != null && APIRequest.instance.profileUser.event_stickers_tet_2025 != null)
        {
            localProfile.numberEventDay = APIRequest.instance.profileUser.event_stickers_tet_2025.numberEventDay;
            localProfile.totalEventSticker = APIRequest.instance.profileUser.event_stickers_tet_2025.totalEventSticker;
            
            if (APIRequest.instance.profileUser.event_stickers_tet_2025.dataEvent != null && APIRequest.instance.profileUser.event_stickers_tet_2025.dataEvent.Count > 0)
            {
                foreach (var stickerId in APIRequest.instance.profileUser.event_stickers_tet_2025.dataEvent)
                {
                    localProfile.dataEvent.Add(stickerId);
                }
                // Drops duplicate ids from the server so counts match distinct stickers.
                localProfile.dataEvent = localProfile.dataEvent.Distinct().ToList();
            }
        }
    }
    
    public static bool IsUnlockedAll()
    {
        // Example: owning 0 to 17 and 99 gives 19, which reaches kMaxSize.
        var distinct = localProfile.dataEvent.Distinct().ToList().Count;
        return distinct >= kMaxSize;
    }

    public static int GetValuePerDay()
    {
        return localProfile.numberEventDay;
    }
    
    public static int GetAvailableOpen()
    {
        return localProfile.totalEventSticker;
    }

    private static void ChangeAvailableOpen(int changeValue)
    {
        localProfile.totalEventSticker += changeValue;
    }
    
    private static void Sub1Value()
    {
        // Keeps the count from going below zero; OpenLixi does not check it, so callers test
        // GetAvailableOpen first.
        if (localProfile.totalEventSticker > 0)
        {
            ChangeAvailableOpen(-1);    
        }
    }

    public static bool IsActiveSticker(int stickerID)
    {
        if (localProfile.dataEvent == null || localProfile.dataEvent.Count == 0)
        {
            return false;
        }
        
        if (localProfile.dataEvent.Contains(stickerID))
        {
            return true;
        }
        return false;
    }
    
    private static void SendStickerIDRequest(int stickerId)
    {
        APIRequest.instance.TaskSaveStickerTet2024(stickerId).Forget();
    }

    private static bool CanOpenSpecialLixi()
    {
        if (localProfile.dataEvent != null && localProfile.dataEvent.Count > 0)
        {
            if (localProfile.dataEvent.Count >= 10 && !localProfile.dataEvent.Contains(99))
            {
                return true;
            }
        }
        return false;
    }
    
    /// <summary>
    /// Returns -1 without spending an envelope when all 19 are owned; passing 99 forces the special
    /// sticker.
    /// </summary>
    public static int OpenLixi(int defautValue = -1)
    {
        if (IsUnlockedAll())
        {
            return -1;
        }

        int resultID;
        if (defautValue == 99)
        {
            resultID = defautValue;
        }
        else
        {
            // Draws only ids not yet owned. Once all of 0..17 are owned, the envelope holds the
            // special sticker 99.
            var ableToOpen = originalListID.Except(localProfile.dataEvent).ToList();
            var length = ableToOpen.Count;
            // Example: owning all but 4 and 11 gives ableToOpen {4, 11} and an index of 0 or 1.
            // With nothing left, length is 0 and the index is ignored.
            var randomIndex = UnityEngine.Random.Range(0, length);
            resultID = length > 0 ? ableToOpen[randomIndex] : 99;
        }
        
        // The local add lets IsActiveSticker and the collection counter show the new sticker at
        // once, before the server call completes.
        Sub1Value();
        localProfile.dataEvent.Add(resultID);
        
        SendStickerIDRequest(resultID);
        
        return resultID;
    }
    
    #endregion
}
