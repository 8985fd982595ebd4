using UnityEngine;

namespace Game_4
{
    /// <summary>
    /// The data binding of mini-game 4 (a built-in lesson step). The game screen sets the step id it plays.
    /// </summary>
    public class BindingDatasGame4 : MonoBehaviour
    {
        public int gameID;
    }
}
