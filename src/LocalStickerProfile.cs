/*
 * Keeps the player's sticker state in one shared instance: the unlocked sticker ids, a pending
 * user choice, and the id picked by the latest unlock, stored as JSON in sp.json under
 * Application.persistentDataPath. LoadProfile replaces Instance with the file's contents. The
 * unlock methods pick an id, add it to the unlocked list and then save through SaveChooseSticker.
 * OverideProfileFromServer swaps in the server's list and saves. SaveProfile always writes
 * Instance, so only changes made on Instance reach disk.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using System;
using System.IO;

[System.Serializable]
public class LocalStickerProfile
{
    public static LocalStickerProfile Instance = new ();
    /// <summary>
    /// Unlocked sticker ids; IsStickerUnlocked scans it linearly, and the unlock paths add an id
    /// only when it is not already present.
    /// </summary>
    public List<int> mListUnlockedSticker;
    /// <summary>
    /// Id the user picked for the next unlock, or -1 for none; DoUnlockSticker uses it and then
    /// resets it to -1.
    /// </summary>
    public int mChoosedSticker = -1;
    /// <summary>
    /// Id chosen by the latest unlock, with -1 for none; it keeps its old value when no new sticker
    /// can be picked.
    /// </summary>
    public int mUnpinedSticker = -1;
    public bool mIsEnterLastLession;
    /// <summary>
    /// Private and not marked SerializeField, so JsonUtility leaves it out of the saved JSON.
    /// </summary>
    string DATA_PATH = "sp.json";

    private LocalStickerProfile()
    {
        mListUnlockedSticker = new List<int>();
    }

    public void LoadProfile()
    {

        var finalPath = Path.Combine(Application.persistentDataPath, DATA_PATH);
        if (File.Exists(finalPath))
        {
            var json = File.ReadAllText(finalPath);
            // A parsed profile replaces the shared Instance, not this object, so callers must read
            // Instance again after loading.
            var localProfileNew = JsonUtility.FromJson<LocalStickerProfile>(json);
            if (localProfileNew != null)
                Instance = localProfileNew;
        }

    }

    /// <summary>
    /// Resets the fields of this object, but SaveProfile writes Instance; the two match only when
    /// called on Instance.
    /// </summary>
    public void ResetDataLocalStickerData()
    {
        mListUnlockedSticker.Clear();
        mChoosedSticker = -1;
        mUnpinedSticker = -1;
        mIsEnterLastLession = false;
        SaveProfile();
    }

    public void SaveProfile()
    {
        var json = JsonUtility.ToJson(Instance);
        var finalPath = Path.Combine(Application.persistentDataPath, DATA_PATH);
        File.WriteAllText(finalPath, json);
    }

    public bool IsStickerUnlocked(int id)
    {
        foreach (var item in mListUnlockedSticker)
        {
            if (id == item)
                return true;
        }
        return false;
    }

    public void SaveChooseSticker(int stickerId)
    {
        mChoosedSticker = stickerId;
        SaveProfile();
    }

    public void OverideProfileFromServer(List<int> listUnlockedSticker)
    {
        // The caller's list is kept by reference, not copied, so later additions here also change
        // that list.
        mListUnlockedSticker = listUnlockedSticker;

        // A pending id that the server list lacks is added back locally, then the pending marker
        // is cleared; an id of 0 is not added back because the test is > 0.
        if(mUnpinedSticker > 0 && !mListUnlockedSticker.Contains(mUnpinedSticker))
        {
            mListUnlockedSticker.Add(mUnpinedSticker);
            mUnpinedSticker = -1;
        }

        // When the unlock came from the call flow and the video-call status is still set, both
        // that status and the pending id are cleared.
        if ( StickerManager.Instance.mIsUnlockStickerFromLorrorixCall  && VideoCallData.GetUnpinedStickerStatus())
        {
            VideoCallData.SetUnpinedStickerStatus(false);
            mUnpinedSticker = -1;
        }

        SaveProfile();
    }

    public int GetChooseSticker()
    {
        return mChoosedSticker;
    }

    /// <summary>
    /// Returns the first id, in topic then sticker order, that is not yet unlocked, skipping topics
    /// with no sticker list; returns -1 when all are unlocked. Example: topics [[12, 15], [20]]
    /// with 12 unlocked returns 15.
    /// </summary>
    private int GetAvailableSticker()
    {
        for (int i = 0; i < APIRequest.instance.dataListStickerTopic.Count; i++)
        {      
            if (APIRequest.instance.dataListStickerTopic[i].stickers != null)
            {
                foreach (Sticker sticker in APIRequest.instance.dataListStickerTopic[i].stickers)
                {
                    if (!IsStickerUnlocked(sticker.id))
                    {
                        return sticker.id;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Same scan as GetAvailableSticker, over the math topic list instead.
    /// </summary>
    private int GetAvailableStickerMath()
    {
        for (int i = 0; i < APIRequest.instance.listStickerTopicsMath.Count; i++)
        {
            if (APIRequest.instance.listStickerTopicsMath[i].stickers != null)
            {
                foreach (Sticker sticker in APIRequest.instance.listStickerTopicsMath[i].stickers)
                {
                    if (!IsStickerUnlocked(sticker.id))
                    {
                        return sticker.id;
                    }
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Picks the sticker to unlock in priority order: the user's pending choice, else the current
    /// lesson's sticker, else the first still-locked sticker. Example: no choice, lesson sticker 12
    /// already unlocked, topics [[12, 15]] picks 15 and tracks RandomSticker.
    /// </summary>
    public void DoUnlockSticker()
    {
        int choosedStickerId = GetChooseSticker();
        string keyTracking = "";

        // Only a user choice increments the weekly and total unlock counters in PlayerPrefs.
        if (choosedStickerId != -1)
        {
            mUnpinedSticker = choosedStickerId;
            keyTracking = "UserChoose";

            // sticker promotion - weekly sticker count
            int weeklyStickerCount = PlayerPrefs.GetInt("WeeklyStickerCount", 0);
            weeklyStickerCount++;
            PlayerPrefs.SetInt("WeeklyStickerCount", weeklyStickerCount);

            int unlockStickerCount = PlayerPrefs.GetInt("numOfUnlockSticker", 0);
            unlockStickerCount++;
            PlayerPrefs.SetInt("numOfUnlockSticker", unlockStickerCount);
        }
        else
        {
            int stickerFromLession = DataManager.Instance.babilalaKeyInt.idSticker;
            if (IsStickerUnlocked(stickerFromLession))
            {
                int freeSticker = GetAvailableSticker();
                if (freeSticker != -1)
                {
                    mUnpinedSticker = freeSticker;
                    keyTracking = "RandomSticker";
                }
                else
                {
                    // Nothing new was picked, so mUnpinedSticker keeps its previous value, which
                    // is not added to the list again below.
                    keyTracking = "NoStickerLeft";
                }
            }
            else
            {
                mUnpinedSticker = stickerFromLession;
                keyTracking = "LesionSticker";
            }
        }

        // Analytics gets the id even when it is -1 or unchanged from an earlier unlock.
        UsingFirebaseAnalytic.instance.UnlockSticker(mUnpinedSticker, keyTracking);
        if (mUnpinedSticker != -1 && !IsStickerUnlocked(mUnpinedSticker))
            mListUnlockedSticker.Add(mUnpinedSticker);

        // Clears the pending choice and saves the whole profile, including the id added above.
        SaveChooseSticker(-1);
    }

    /// <summary>
    /// Same order as DoUnlockSticker without a user choice or tracking; if no math sticker is left,
    /// nothing is added.
    /// </summary>
    public void DoUnlockStickerMath()
    {
        int stickerFromLession = DataManager.Instance.babilalaMathConfig.idSticker;
        if (IsStickerUnlocked(stickerFromLession))
        {
            int freeSticker = GetAvailableStickerMath();
            if (freeSticker != -1)
            {
                mUnpinedSticker = freeSticker;
            }
        }
        else
        {
            mUnpinedSticker = stickerFromLession;
        }

        if (mUnpinedSticker != -1 && !IsStickerUnlocked(mUnpinedSticker))
            mListUnlockedSticker.Add(mUnpinedSticker);

        SaveChooseSticker(-1);
    }

}
