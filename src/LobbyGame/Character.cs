using UnityEngine;

namespace LobbyGame
{
    /// <summary>
    /// A supermarket character: it walks in when a game starts and shows how the game ended (its
    /// Animator's "happy" trigger for a game played to the end, "sad" otherwise).
    /// </summary>
    public class Character : MonoBehaviour
    {
        public int m_characterID;

        public void EndGame(int gameID, float playTime, bool isDone)
        {
            GetComponent<Animator>()?.SetTrigger(isDone ? "happy" : "sad");
            Debug.Log("character " + m_characterID + " ends game " + gameID + (isDone ? " happy" : " sad") + " after " + Mathf.RoundToInt(playTime) + " s");
        }
    }
}
