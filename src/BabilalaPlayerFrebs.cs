using System;

/// <summary>
/// What the player keeps on the device between sessions: the parts whose files are already
/// downloaded.
/// </summary>
[Serializable]
public class BabilalaPlayerFrebs
{
    public LocalDownloadPart localDownloadPart = new LocalDownloadPart();
}
