using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app's dialogs: a title, a message and its buttons on top of the given parent (the scene's
/// canvas when none is given). An OkDialog has one button (okText, first action); a YesNoDialog
/// has two (yesText with the first action, noText with the second). A tap runs the button's
/// action, then the third (on any close), and closes the dialog.
/// </summary>
public static class PopupManager
{
    public enum DialogType
    {
        OkDialog,
        YesNoDialog,
    }

    private static readonly List<GameObject> dialogs = new List<GameObject>();

    public static void PopUpDialog(string title, string message, string okText, string yesText, string noText,
        DialogType type, Transform parent, Action first, Action second = null, Action onClose = null)
    {
        if (parent == null)
        {
            parent = UnityEngine.Object.FindObjectOfType<Canvas>()?.transform;
        }
        var dialog = new GameObject("PopupDialog", typeof(RectTransform), typeof(Image));
        dialog.transform.SetParent(parent, false);
        dialog.transform.SetAsLastSibling();
        dialogs.Add(dialog);
        AddText(dialog, "Title", title);
        AddText(dialog, "Message", message);
        if (type == DialogType.OkDialog)
        {
            AddButton(dialog, "Ok", okText, first, onClose);
        }
        else
        {
            AddButton(dialog, "Yes", yesText, first, onClose);
            AddButton(dialog, "No", noText, second, onClose);
        }
    }

    public static void HideAll()
    {
        foreach (var dialog in dialogs)
        {
            if (dialog != null) UnityEngine.Object.Destroy(dialog);
        }
        dialogs.Clear();
    }

    private static Text AddText(GameObject dialog, string name, string text)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Text));
        go.transform.SetParent(dialog.transform, false);
        var label = go.GetComponent<Text>();
        label.text = text;
        return label;
    }

    private static void AddButton(GameObject dialog, string name, string text, Action action, Action onClose)
    {
        var go = new GameObject(name, typeof(RectTransform), typeof(Image), typeof(Button));
        go.transform.SetParent(dialog.transform, false);
        AddText(go, "Text", text);
        go.GetComponent<Button>().onClick.AddListener(() =>
        {
            dialogs.Remove(dialog);
            UnityEngine.Object.Destroy(dialog);
            action?.Invoke();
            onClose?.Invoke();
        });
    }
}
