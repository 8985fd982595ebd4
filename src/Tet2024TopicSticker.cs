using System;
using UnityEngine;

/// <summary>
/// A Tet year's tile on the sticker screen's Tet tab: a tap hands its year ("2024" or "2025") to
/// the action PanelSticker registered.
/// </summary>
public class Tet2024TopicSticker : MonoBehaviour
{
    [SerializeField] private string year;
    private Action<string> onClick;

    public void RegisterAction(Action<string> action)
    {
        onClick = action;
    }

    public string GetYear()
    {
        return year;
    }

    public void OnClickTopic()
    {
        onClick?.Invoke(year);
    }
}
