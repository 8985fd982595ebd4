using UnityEngine;

/// <summary>
/// The registration and login screen. Only the request to open it on the login panel is here: a
/// dynamic link ending in "toLoginPanel" sets it (UsingFirebaseAuth), and the screen shows the
/// login panel first when it opens.
/// </summary>
public class RegisterLoginController : MonoBehaviour
{
    public static bool isShowLoginPanelNow;
}
