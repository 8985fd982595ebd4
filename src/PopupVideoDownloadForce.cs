using UnityEngine;

namespace Spin
{
    /// <summary>
    /// Kept on the DataManager object in builds that download the gift popup's videos ahead of the
    /// popup; the home's first load starts it.
    /// </summary>
    public class PopupVideoDownloadForce : MonoBehaviour
    {
        public void StartDownloadTotal()
        {
        }
    }
}
