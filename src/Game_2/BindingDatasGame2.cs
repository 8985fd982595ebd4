using UnityEngine;

namespace Game_2
{
    /// <summary>
    /// The data binding of mini-game 2 (a built-in lesson step). The game screen sets the step id it plays.
    /// </summary>
    public class BindingDatasGame2 : MonoBehaviour
    {
        public int gameID;
    }
}
