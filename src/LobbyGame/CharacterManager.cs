using System.Collections.Generic;
using UnityEngine;

namespace LobbyGame
{
    /// <summary>
    /// The lobby's characters: a random one enters when a game starts; they step aside while the
    /// game plays and come back when it ends, the character playing the game's end.
    /// </summary>
    public class CharacterManager : MonoBehaviour
    {
        public List<Character> characters = new List<Character>();

        public Character RandomCharacterEnterSection()
        {
            if (characters.Count == 0) return null;
            Character character = characters[Random.Range(0, characters.Count)];
            foreach (Character other in characters)
            {
                other.gameObject.SetActive(false);
            }
            character.gameObject.SetActive(true);
            character.GetComponent<Animator>()?.SetTrigger("enter");
            Debug.Log("character " + character.m_characterID + " enters");
            return character;
        }

        public void OnStartGame()
        {
            gameObject.SetActive(false);
        }

        public void EndGame(int gameID, float playTime, bool isDone)
        {
            gameObject.SetActive(true);
        }
    }
}
