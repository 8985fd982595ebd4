using System;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads one file to a local path (a category item's video or pack, a lobby game's pack). A
/// file already there is not fetched again. The callback gets whether the file is there, its path
/// and the caller's asset id; a failed or cancelled download leaves no file behind.
/// </summary>
public class Downloader
{
    public static Downloader Instance { get; } = new Downloader();

    public async UniTask DownloadFile(string url, string localPath, CancellationTokenSource cancellation, Action<bool, string, int> callback, int assetId)
    {
        bool ok = File.Exists(localPath);
        if (!ok)
        {
            CancellationToken token = cancellation != null ? cancellation.Token : CancellationToken.None;
            using (UnityWebRequest www = UnityWebRequest.Get(url))
            {
                www.downloadHandler = new DownloadHandlerFile(localPath) { removeFileOnAbort = true };
                try
                {
                    await www.SendWebRequest().WithCancellation(token);
                }
                catch (Exception e) when (e is UnityWebRequestException || e is OperationCanceledException)
                {
                }
                ok = !token.IsCancellationRequested && www.result == UnityWebRequest.Result.Success;
                if (!ok)
                {
                    Debug.Log("download failed: " + url + " " + www.error);
                    if (File.Exists(localPath)) File.Delete(localPath);
                }
            }
        }
        callback?.Invoke(ok, localPath, assetId);
    }
}
