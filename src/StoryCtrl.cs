using UnityEngine;

namespace StoryGame
{
    /// <summary>
    /// Base of the level-3 stories a lesson step builds from a pack ("StoryGameCtrl" asset); the
    /// story reads its pages from the pack.
    /// </summary>
    public class StoryCtrl : LessonStepGame
    {
        public delegate void GameEndCallback(int gameId);
        public delegate void UpPointHanler(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut);
        public delegate void UpFinalPointHanler(int gameId, int finalScore, int time, string typeGame, string rateTimeOut);

        public CustomSpeechRecognizer customSpeechRecognizer;
        public AssetBundle bundle;
        public bool isPaused;

        public void AssignBundle(AssetBundle assetBundle) => bundle = assetBundle;
        public void SetGameID(int id) => gameId = id;
        public void RegisterEndgame(GameEndCallback callback) => endCallback = callback.Invoke;
        public void RegisterUpPointHandler(UpPointHanler callback) => upPointCallback = callback.Invoke;
        public void RegisterUpFinalPointHandler(UpFinalPointHanler callback) => upFinalPointCallback = callback.Invoke;
        public void OnPauseGame() => isPaused = true;
        public void OnResumeGame() => isPaused = false;
    }
}
