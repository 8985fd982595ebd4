using UnityEngine;

namespace MiniGameFrameWork
{
    /// <summary>
    /// Base of the mini-games a lesson step builds from a downloaded pack ("MiniGame" asset).
    /// </summary>
    public class EduMiniGame : LessonStepGame
    {
        public delegate void GameEndCallback(int gameId);
        public delegate void UpPointHanler(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut);
        public delegate void UpFinalPointHanler(int gameId, int finalScore, int time, string typeGame, string rateTimeOut);

        /// <summary>The game's speaking part, when it has one; it gets the screen's recogniser.</summary>
        public ISpeakHandler mIspeakHandler;

        public bool isPaused;

        /// <summary>The seconds the game allows (a live class sets 10), and the second left when its
        /// own countdown shows (a live class sets 999, so the live class's bar shows instead).</summary>
        public float mLimitTime;
        public float mStartShowCountdownTime;

        public void SetGameId(int id) => gameId = id;
        public void RegisterEndgame(GameEndCallback callback) => endCallback = callback.Invoke;
        public void RegisterUpPointHandler(UpPointHanler callback) => upPointCallback = callback.Invoke;
        public void RegisterUpFinalPointHandler(UpFinalPointHanler callback) => upFinalPointCallback = callback.Invoke;

        /// <summary>The game's opening, when its step is shown.</summary>
        public virtual void StartIntro()
        {
            Debug.Log(name + " " + gameId + " intro");
        }

        public virtual void OnPauseGame() => isPaused = true;
        public virtual void OnResumeGame() => isPaused = false;
    }
}
