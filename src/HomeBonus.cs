using UnityEngine;

/// <summary>
/// The bonus on the home screen, shown once the profile has loaded (Loadding).
/// </summary>
public class HomeBonus : MonoBehaviour
{
    public void ShowBonus()
    {
        gameObject.SetActive(true);
    }
}
