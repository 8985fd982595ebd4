using System;
using UnityEngine;

/// <summary>
/// What the game frameworks' base classes (EduMiniGame, StoryCtrl, the tracing and racing
/// GameManagers, IBigGame) share: the step id, and the host's callbacks that they keep and raise
/// when their game reports a turn, its final score and its end.
/// </summary>
public abstract class LessonStepGame : MonoBehaviour
{
    protected int gameId;
    /// <summary>The kind of game the host records with the scores.</summary>
    public string typeGame = "minigame";
    /// <summary>The share of turns that ran out of time, as the host records it.</summary>
    public string rateTimeOut = "0";

    protected Action<int> endCallback;
    protected Action<int, int, string, int, int, string, string> upPointCallback;
    protected Action<int, int, int, string, string> upFinalPointCallback;

    public int GetGameID()
    {
        return gameId;
    }

    /// <summary>The game reports a turn: its number, what it asked, its score and seconds.</summary>
    public void ReportTurn(int turn, string turnContent, int score, int time)
    {
        upPointCallback?.Invoke(gameId, turn, turnContent, score, time, typeGame, rateTimeOut);
    }

    /// <summary>The game reports its final score and seconds.</summary>
    public void ReportFinalScore(int finalScore, int time)
    {
        upFinalPointCallback?.Invoke(gameId, finalScore, time, typeGame, rateTimeOut);
    }

    /// <summary>The game has ended: the host moves on.</summary>
    public void EndGame()
    {
        endCallback?.Invoke(gameId);
    }
}
