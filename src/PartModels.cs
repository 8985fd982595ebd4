using System;

/// <summary>
/// A part of a free-trial lesson (TrialPartID, TrialPartsMath), with whether it is the lesson's
/// first or last part.
/// </summary>
[Serializable]
public class TrialPartData
{
    public int partID;
    public string partCode;
    public bool isFirstPart;
    public bool isLastPart;
}

/// <summary>
/// A part whose files are on the device (the local list of downloaded parts).
/// </summary>
[Serializable]
public class InfoDownloadPart
{
    public string idLesson;
    public string idPart;
    public bool isDownloaded;
}
