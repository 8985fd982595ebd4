using UnityEngine;

namespace Game_1_Demo
{
    /// <summary>
    /// The data binding of mini-game 1, referenced by the game's fill bar.
    /// </summary>
    public class BindingDatasGame1 : MonoBehaviour
    {
    }
}
