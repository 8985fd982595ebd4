using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A sticker topic (getStickerTopics / getStickerTopicsMath) and its stickers.
/// </summary>
[Serializable]
public class DataListStickerTopic
{
    public int id;
    public string name;
    /// <summary>The topic's detail background, icon and the icon shown instead when set (URLs).</summary>
    public string background;
    public string icon;
    public string icon2;
    /// <summary>The level from which the topic is open.</summary>
    public int levelUnlock;
    public List<Sticker> stickers;
}

[Serializable]
public class Sticker
{
    public int id;
    /// <summary>The sticker image's file URL.</summary>
    public string filePath;
}

/// <summary>
/// A loaded sticker sprite, with its id and its topic's id (StickerManager's cache).
/// </summary>
public class StickerDef
{
    public Sprite mSprite;
    public int mID;
    public int mTopicId;

    public StickerDef(Sprite s, int id, int topicId)
    {
        mSprite = s;
        mID = id;
        mTopicId = topicId;
    }
}
