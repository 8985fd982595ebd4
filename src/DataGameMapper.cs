using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Downloads a lesson part for the game screen: the part's activities (APIRequest.GetListGame, or
/// TaskGetListGameNgam for a background part), then each step's packs into the data folder
/// (LocalPathUtils.GetMiniGameData). A step's pack_file is its resource pack, whose sprites and
/// audio go to GameDataPool.resources by group and name; its pack_file_window is the asset bundle
/// the step is built from (mBundleDataPath). A pack already on the device is not fetched again.
/// When all are there the part's statusDoneResources is set and the success callbacks run; a
/// failed request runs the error callbacks with its URL, status and error.
/// </summary>
public class DataGameMapper
{
    static readonly List<DataGameMapper> instances = new List<DataGameMapper>();
    static CancellationTokenSource cancellation = new CancellationTokenSource();

    Action<string, int, string> onError;
    Action<string, int, string> onSuccess;

    /// <summary>The share of the part's steps whose packs are on the device, 0 to 1.</summary>
    public float progress;

    public void AddInstance(DataGameMapper mapper)
    {
        instances.Add(mapper);
    }

    /// <summary>Cancels every download running and forgets the mappers.</summary>
    public static void UseCancellationTokenSource()
    {
        cancellation.Cancel();
        cancellation = new CancellationTokenSource();
        instances.Clear();
    }

    public void RegisterDownloadError(Action<string, int, string> callback)
    {
        onError += callback;
    }

    public void RegisterDownloadSuccess(Action<string, int, string> callback)
    {
        onSuccess += callback;
    }

    /// <summary>
    /// Downloads the part the game screen plays (an entry of LessonAndPartIdentity.partIdentity).
    /// isRetry marks a download again after a corrupt pack was deleted.
    /// </summary>
    public async UniTask StartNewData(int partId, bool isRetry = false)
    {
        var part = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == partId);
        if (part == null || (!part.statusDoneDataPart && !await APIRequest.instance.GetListGame(partId)))
        {
            onError?.Invoke(partId.ToString(), 0, "activities not loaded");
            return;
        }
        if (await DownloadSteps(DataManager.Instance.getIdLesson(), part.listStepsId))
        {
            part.statusDoneResources = true;
            onSuccess?.Invoke(partId.ToString(), 200, "");
        }
    }

    /// <summary>
    /// Downloads a part in the background (an entry of LessonAndPartIdentity.partIdentityNgam that
    /// TaskGetListGameNgam filled), so that it starts at once later.
    /// </summary>
    public async UniTaskVoid StartNewDataNgam(int idLesson, int idPart, bool downForCurrentLevel)
    {
        var part = LessonAndPartIdentity.partIdentityNgam.Find(x => x.partIdentity == idPart);
        if (part == null || !await DownloadSteps(idLesson, part.listStepsId)) return;
        part.statusDoneResources = true;
        var current = LessonAndPartIdentity.partIdentity.Find(x => x.partIdentity == idPart);
        if (current != null) current.statusDoneResources = true;
        Debug.Log("part " + idPart + " downloaded in the background");
        onSuccess?.Invoke(idPart.ToString(), 200, "");
    }

    async UniTask<bool> DownloadSteps(int idLesson, List<int> steps)
    {
        var token = cancellation.Token;
        for (int i = 0; i < steps.Count; i++)
        {
            string id = steps[i].ToString();
            Data data = APIRequest.instance.dicData[id];
            var res = new GameResources();
            if (!string.IsNullOrEmpty(data.pack_file))
            {
                string pack = await Download(idLesson, id, data.pack_file, token);
                if (pack == null) return false;
                ReadPack(pack, res);
            }
            if (!string.IsNullOrEmpty(data.pack_file_window))
            {
                res.mBundleDataPath = await Download(idLesson, id, data.pack_file_window, token);
                if (res.mBundleDataPath == null) return false;
            }
            GameDataPool.resources[id] = res;
            LessonAndPartIdentity.statusDownloadStep[id] = true;
            progress = (i + 1f) / steps.Count;
        }
        return true;
    }

    async UniTask<string> Download(int idLesson, string stepId, string url, CancellationToken token)
    {
        string path = LocalPathUtils.GetMiniGameData(idLesson.ToString(), stepId) + "/" + Path.GetFileName(url);
        if (File.Exists(path)) return path;
        using (var www = UnityWebRequest.Get(LocalPathUtils.domain + url))
        {
            www.downloadHandler = new DownloadHandlerFile(path) { removeFileOnAbort = true };
            try
            {
                await www.SendWebRequest().WithCancellation(token);
            }
            catch (Exception e) when (e is UnityWebRequestException || e is OperationCanceledException)
            {
            }
            if (token.IsCancellationRequested) return null;
            if (www.result != UnityWebRequest.Result.Success)
            {
                if (File.Exists(path)) File.Delete(path);
                onError?.Invoke(url, (int)www.responseCode, www.error);
                return null;
            }
        }
        return path;
    }

    /// <summary>Puts the pack's sprites and audio, named "group/resourceName", into res; a name may hold both.</summary>
    static void ReadPack(string path, GameResources res)
    {
        AssetBundle pack = AssetBundle.LoadFromFile(path);
        if (pack == null) return;
        foreach (string name in pack.GetAllAssetNames().Distinct())
        {
            int slash = name.IndexOf('/');
            if (slash < 0) continue;
            string group = name.Substring(0, slash), resourceName = name.Substring(slash + 1);
            Sprite sprite = pack.LoadAsset<Sprite>(name);
            AudioClip audio = pack.LoadAsset<AudioClip>(name);
            if (sprite != null) Add(res.allSprite, group, new Sprite_Details { sprite = sprite, resourceName = resourceName });
            if (audio != null) Add(res.allAudio, group, new Audio_Details { audio = audio, resourceName = resourceName });
        }
        pack.Unload(false);
    }

    static void Add<T>(Dictionary<string, List<T>> table, string group, T item)
    {
        if (!table.TryGetValue(group, out var list)) table[group] = list = new List<T>();
        list.Add(item);
    }
}
