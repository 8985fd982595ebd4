/*
 * Lets a lesson step set up a tracing game built from a pack: it hands over the asset bundle and
 * the game id, and registers the end, per-turn score and final score callbacks, each stored in a
 * LessonStepGame field by wrapping the delegate's Invoke.
 */
using UnityEngine;

namespace TracingGame
{
    /// <summary>
    /// Base of the extra tracing games a lesson step builds from a pack ("TracingGame" asset).
    /// </summary>
    public class GameManager : LessonStepGame
    {
        public delegate void GameEndCallback(int gameId);
        public delegate void UpPointHanler(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut);
        public delegate void UpFinalPointHanler(int gameId, int finalScore, int time, string typeGame, string rateTimeOut);

        public AssetBundle bundle;

        public void SetBundleData(AssetBundle assetBundle) => bundle = assetBundle;
        public void SetGameID(int id) => gameId = id;
        /// <summary>
        /// Each Register call assigns the field, replacing the earlier callback rather than adding
        /// to it.
        /// </summary>
        public void RegisterEndgame(GameEndCallback callback) => endCallback = callback.Invoke;
        public void RegisterUpPointHandler(UpPointHanler callback) => upPointCallback = callback.Invoke;
        public void RegisterUpFinalPointHandler(UpFinalPointHanler callback) => upFinalPointCallback = callback.Invoke;
    }
}
