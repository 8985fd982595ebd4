using UnityEngine;

namespace RacingGame
{
    /// <summary>
    /// Base of the extra racing games a lesson step builds from a pack ("GameExtra" asset); its
    /// end ends the part.
    /// </summary>
    public class GameManager : LessonStepGame
    {
        public delegate void GameEndCallback(int gameId);

        public AssetBundle bundle;

        public void SetBundleData(AssetBundle assetBundle) => bundle = assetBundle;
        public void SetGameID(int id) => gameId = id;
        public void RegisterEndgame(GameEndCallback callback) => endCallback = callback.Invoke;
        public void RegisterUpPointHandler(QuestionController.UpPointHanler callback) => upPointCallback = callback.Invoke;
        public void RegisterUpFinalPointHandler(QuestionController.UpFinalPointHanler callback) => upFinalPointCallback = callback.Invoke;
    }

    /// <summary>The racing game's questions; their scores go to the host through these.</summary>
    public class QuestionController
    {
        public delegate void UpPointHanler(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut);
        public delegate void UpFinalPointHanler(int gameId, int finalScore, int time, string typeGame, string rateTimeOut);
    }
}
