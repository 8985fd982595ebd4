using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The spinner shown while a request runs: one at a time, on top of the given parent (the
/// scene's canvas when none is given), until HideCycle.
/// </summary>
public static class WaitingCycle
{
    private static GameObject cycle;

    public static void WaitingForResponse(Transform parent = null)
    {
        HideCycle();
        if (parent == null)
        {
            parent = Object.FindObjectOfType<Canvas>()?.transform;
        }
        cycle = new GameObject("WaitingCycle", typeof(RectTransform), typeof(Image));
        cycle.transform.SetParent(parent, false);
        cycle.transform.SetAsLastSibling();
    }

    public static void HideCycle()
    {
        if (cycle != null)
        {
            Object.Destroy(cycle);
        }
        cycle = null;
    }
}
