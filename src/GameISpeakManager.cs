using UnityEngine;

/// <summary>
/// The iSpeak game (built-in lesson step 8): the child repeats what is said. Its guide shows on
/// the first iSpeak steps of a device; the quit panel is not opened while it is up.
/// </summary>
public class GameISpeakManager : MonoBehaviour
{
    public bool isShowGuide;
    public GameObject guide;

    void Start()
    {
        guide.SetActive(isShowGuide);
    }
}
