using System;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace LobbyGame
{
    /// <summary>
    /// Base of the supermarket's mini-games (a prefab, or the "LorrorixGame" asset of a pack): the
    /// lobby sets the character and game ids, starts it with InitGame and binds its end; the game
    /// calls OnGameEnd when it is over, which reports the play and removes the game.
    /// </summary>
    public class ILorrorixGame : MonoBehaviour
    {
        public int _characterId;
        public int _gameId;

        Action<int, float, bool> endGameCallback;
        float startTime;

        public virtual UniTask InitGame(int level)
        {
            startTime = Time.time;
            gameObject.SetActive(true);
            Debug.Log("lobby game " + _gameId + " started at level " + level + " with character " + _characterId);
            return UniTask.CompletedTask;
        }

        public void BindEndGameCallback(Action<int, float, bool> callback)
        {
            endGameCallback = callback;
        }

        /// <summary>The game is over (isDone: played to the end): back to the lobby.</summary>
        public void OnGameEnd(bool isDone)
        {
            endGameCallback?.Invoke(_gameId, Time.time - startTime, isDone);
            Destroy(gameObject);
        }
    }
}
