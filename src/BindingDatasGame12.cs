using UnityEngine;

/// <summary>
/// The data binding of mini-game 12 (a built-in lesson step). The game screen sets the step id it plays.
/// </summary>
public class BindingDatasGame12 : MonoBehaviour
{
    public int gameID;
}
