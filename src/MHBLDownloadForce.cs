using UnityEngine;

/// <summary>
/// Kept on the DataManager object in builds that download the registration (MHBL) bundle ahead
/// of the registration screen; the home's first load starts it.
/// </summary>
public class MHBLDownloadForce : MonoBehaviour
{
    public void InitData()
    {
    }
}
