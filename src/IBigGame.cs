using UnityEngine;

/// <summary>
/// Base of the big games (platform 200 and up) that GameLoader builds from a pack.
/// </summary>
public class IBigGame : LessonStepGame
{
    public delegate void GameEndCallback(int gameId);
    public delegate void UpPointHanler(int gameId, int turn, string turnContent, int score, int time, string typeGame, string rateTimeOut);
    public delegate void UpFinalPointHanler(int gameId, int finalScore, int time, string typeGame, string rateTimeOut);

    public AssetBundle bundle;

    public void SetGameID(int id) => gameId = id;
    public void SetAssetBundle(AssetBundle assetBundle) => bundle = assetBundle;
    public void RegisterEndgame(GameEndCallback callback) => endCallback = callback.Invoke;
    public void RegisterUpPointHandler(UpPointHanler callback) => upPointCallback = callback.Invoke;
    public void RegisterUpFinalPointHandler(UpFinalPointHanler callback) => upFinalPointCallback = callback.Invoke;

    /// <summary>Prepares the game once its id, pack and callbacks are set.</summary>
    public virtual void SetupGame()
    {
        Debug.Log(name + " " + gameId + " set up");
    }
}
