using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// One sector of the fortune wheel: its weight in the pick, the fade shown when another sector
/// wins, the reward callback and the reward image.
/// </summary>
[Serializable]
public class FortuneWheelSector
{
    public int Probability = 100;
    public GameObject BackgroundFade;
    public UnityEvent RewardCallback = new UnityEvent();
    public Sprite ImageReward;
}
