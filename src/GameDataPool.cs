using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The downloaded resources of the lesson steps, keyed by step id as text. DataGameMapper fills an
/// entry for each step of a part it downloads; the game screen and the step games read them.
/// </summary>
public static class GameDataPool
{
    public static Dictionary<string, GameResources> resources = new Dictionary<string, GameResources>();
}

/// <summary>
/// One step's resources: the asset bundle file of a step built from a bundle (empty for a
/// built-in step), and the sprites and audio of its resource pack by group ("bg", "step1", ...).
/// </summary>
[Serializable]
public class GameResources
{
    public string mBundleDataPath;
    public Dictionary<string, List<Sprite_Details>> allSprite = new Dictionary<string, List<Sprite_Details>>();
    public Dictionary<string, List<Audio_Details>> allAudio = new Dictionary<string, List<Audio_Details>>();
}

[Serializable]
public class Sprite_Details
{
    public Sprite sprite;
    public string resourceName;
}

[Serializable]
public class Audio_Details
{
    public AudioClip audio;
    public string resourceName;
}
