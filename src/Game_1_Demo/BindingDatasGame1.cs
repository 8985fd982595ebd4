using UnityEngine;

namespace Game_1_Demo
{
    /// <summary>
    /// The data binding of mini-game 1, referenced by the game's fill bar (built-in lesson step 1).
    /// </summary>
    public class BindingDatasGame1 : MonoBehaviour
    {
        /// <summary>The lesson step it plays (the game screen sets it).</summary>
        public int gameID;
    }
}
