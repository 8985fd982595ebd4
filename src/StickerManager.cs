/*
 * Holds a shared in-memory cache of sticker sprites keyed by id, and finds sticker file paths by
 * scanning the regular or math topic lists held by APIRequest.instance.
 */
using System.Collections.Generic;
using UnityEngine;


public class StickerManager
{
    public static StickerManager Instance = new StickerManager();
    public bool mIsUnlockStickerFromLorrorixCall = false;
    List<StickerDef> mListSticker = new List<StickerDef>();

    /// <summary>
    /// Keeps only the first definition for an id; later calls with the same id leave the stored
    /// sprite and topic as they are.
    /// </summary>
    public void AddSticker(Sprite s, int id, int topicId)
    {
        StickerDef stickerDef = mListSticker.Find(x => x.mID == id);
        if (stickerDef == null)
        {
            stickerDef = new StickerDef(s, id, topicId);
            mListSticker.Add(stickerDef);
        }

    }

    public StickerDef GetStickerDefById(int id)
    {
        return mListSticker.Find(x => x.mID == id);
    }

    /// <summary>
    /// Returns the filePath of the first matching sticker in topic order, or null when no topic
    /// contains the id.
    /// </summary>
    public string GetStickerUrlById(int id)
    {
        foreach (var itemTopic in APIRequest.instance.dataListStickerTopic)
        {
            foreach (var itemSticker in itemTopic.stickers)
            {
                if (itemSticker.id == id)
                    return itemSticker.filePath;
            }     
        }
        return null;
    }

    public string GetMathStickerUrlById(int id)
    {
        foreach (var itemTopic in APIRequest.instance.listStickerTopicsMath)
        {
            foreach (var itemSticker in itemTopic.stickers)
            {
                if (itemSticker.id == id)
                    return itemSticker.filePath;
            }
        }
        return null;
    }

    public void ClearAllSticker()
    {
        mListSticker.Clear();

    }
}
