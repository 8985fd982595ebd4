using UnityEngine;

/// <summary>
/// Tells whether a UI rect is on screen: its four corners, as the camera sees them (as they are,
/// for an overlay canvas with no camera), inside the screen.
/// </summary>
public static class RectTransformExtension
{
    private static int CountCornersVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        Rect screenBounds = new Rect(0f, 0f, Screen.width, Screen.height);
        Vector3[] corners = new Vector3[4];
        rectTransform.GetWorldCorners(corners);
        int visibleCorners = 0;
        for (int i = 0; i < corners.Length; i++)
        {
            Vector3 screenCorner = camera != null ? camera.WorldToScreenPoint(corners[i]) : corners[i];
            if (screenBounds.Contains(screenCorner))
            {
                visibleCorners++;
            }
        }
        return visibleCorners;
    }

    public static bool IsFullyVisibleFrom(this RectTransform rectTransform, Camera camera)
    {
        return CountCornersVisibleFrom(rectTransform, camera) == 4;
    }
}
