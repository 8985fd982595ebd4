using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The local list of downloaded parts, saved as JSON in PlayerPrefs so that a part downloaded once
/// is not downloaded again after a restart. DataManager.Start loads it; the game screen asks
/// hasPartInfo before a download and calls addPartInfo after one.
/// </summary>
[Serializable]
public class LocalDownloadPart
{
    private const string KEY_LOCAL_DOWNLOAD_PART = "KEY_LOCAL_DOWNLOAD_PART";

    public List<InfoDownloadPart> infoDownloadParts = new List<InfoDownloadPart>();

    /// <summary>
    /// Replaces the list with the one saved on the device and returns it. Nothing saved, or a
    /// saved text that does not parse, gives an empty list.
    /// </summary>
    public List<InfoDownloadPart> getInfoDowloadPart()
    {
        var json = PlayerPrefs.GetString(KEY_LOCAL_DOWNLOAD_PART, string.Empty);
        List<InfoDownloadPart> saved = null;
        if (!string.IsNullOrEmpty(json))
        {
            try
            {
                saved = JsonConvert.DeserializeObject<List<InfoDownloadPart>>(json);
            }
            catch (JsonException e)
            {
                Debug.LogWarning("Local download list unreadable: " + e.Message);
            }
        }

        infoDownloadParts = saved ?? new List<InfoDownloadPart>();
        return infoDownloadParts;
    }

    /// <summary>
    /// True when the part with this id is in the list and marked downloaded.
    /// </summary>
    public bool hasPartInfo(string idPart)
    {
        if (string.IsNullOrEmpty(idPart) || infoDownloadParts == null) return false;
        return infoDownloadParts.Exists(x => x != null && idPart.Equals(x.idPart) && x.isDownloaded);
    }

    /// <summary>
    /// Adds the part, or replaces the entry with the same part id, and saves the list.
    /// </summary>
    public void addPartInfo(InfoDownloadPart info)
    {
        if (info == null || string.IsNullOrEmpty(info.idPart)) return;
        if (infoDownloadParts == null) infoDownloadParts = new List<InfoDownloadPart>();

        int index = infoDownloadParts.FindIndex(x => x != null && info.idPart.Equals(x.idPart));
        if (index >= 0)
        {
            infoDownloadParts[index] = info;
        }
        else
        {
            infoDownloadParts.Add(info);
        }

        PlayerPrefs.SetString(KEY_LOCAL_DOWNLOAD_PART, JsonConvert.SerializeObject(infoDownloadParts));
    }
}
