/*
 * Fits this RectTransform to the device safe area in Awake, turning pixel bounds into 0–1 anchor
 * fractions.
 */
using UnityEngine;

namespace MHBLNormalNew
{
    public class MHBLSafeArea : MonoBehaviour
    {
        private void Awake()
        {
            var rt = GetComponent<RectTransform>();
            var safeArea = Screen.safeArea;
            Vector2 anchorMin = safeArea.position;
            Vector2 anchorMax = safeArea.position + safeArea.size;
            // For example, a safe area starting at x 40 on a 1080-wide screen gives a min anchor
            // of about 0.037. The bottom stays at 0, so the panel reaches the screen's lower edge.
            anchorMin.x /= Screen.width;
            anchorMin.y = 0; 
            anchorMax.x /= Screen.width;
            anchorMax.y /= Screen.height;
            rt.anchorMin = anchorMin;
            rt.anchorMax = anchorMax;
        }
    }
}
