using UnityEngine;

namespace Spin
{
    /// <summary>
    /// In builds that download the gift popup's videos ahead of the popup, it sits on the
    /// DataManager object and the home's first load starts it. No file of this build names those
    /// videos, so the DataManager object does not carry it and Loadding skips the call.
    /// </summary>
    public class PopupVideoDownloadForce : MonoBehaviour
    {
        public void StartDownloadTotal()
        {
        }
    }
}
