using System.Collections;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Kept on the DataManager object: downloads the registration (MHBL) bundle ahead of the
/// registration screen, when getConfig's IS_USING_MHBL_BUNDLE is on. The home's first load starts
/// it; MHBLClass.stateDownload tells how far it got and versionForce which version is on the
/// device.
/// </summary>
public class MHBLDownloadForce : MonoBehaviour
{
    public void InitData()
    {
        if (!DataManager.Instance.babilalaConfigAPI.isUsingMHBLBundleEnglish) return;
        if (MHBLClass.stateDownload == MHBLClass.MHBL_STATE_DOWNLOAD.DOWNLOADING || MHBLClass.stateDownload == MHBLClass.MHBL_STATE_DOWNLOAD.SUCCESS) return;
        StartCoroutine(DownloadBundle());
    }

    private IEnumerator DownloadBundle()
    {
        MHBLClass.stateDownload = MHBLClass.MHBL_STATE_DOWNLOAD.DOWNLOADING;
        MHBLClass.Bundle bundle = null;
        using (UnityWebRequest www = UnityWebRequest.Post(LocalPathUtils.API_GET_BUNDLE_MHBL, new WWWForm()))
        {
            www.SetRequestHeader("platform", APIRequest.instance.platform);
            www.SetRequestHeader("version", Application.version);
            yield return www.SendWebRequest();
            if (!www.isNetworkError && !www.isHttpError)
            {
                try
                {
                    bundle = JsonConvert.DeserializeObject<MHBLClass.BundleMHBL>(www.downloadHandler.text)?.data?.bundle?.FirstOrDefault();
                }
                catch (JsonException e)
                {
                    Debug.Log(e.Message);
                }
            }
        }
        if (bundle == null || string.IsNullOrEmpty(bundle.pc))
        {
            MHBLClass.stateDownload = MHBLClass.MHBL_STATE_DOWNLOAD.ERROR;
            yield break;
        }

        // One file per version: a version already on the device is not downloaded again.
        string path = Path.Combine(Application.persistentDataPath, "mhbl", bundle.name + "_" + bundle.version);
        if (!File.Exists(path))
        {
            using (UnityWebRequest www = new UnityWebRequest(bundle.pc, "GET", new DownloadHandlerFile(path), null))
            {
                yield return www.SendWebRequest();
                if (www.isNetworkError || www.isHttpError)
                {
                    Debug.Log(www.error + bundle.pc);
                    MHBLClass.stateDownload = MHBLClass.MHBL_STATE_DOWNLOAD.ERROR;
                    yield break;
                }
            }
        }
        MHBLClass.versionForce = bundle.version;
        MHBLClass.stateDownload = MHBLClass.MHBL_STATE_DOWNLOAD.SUCCESS;
    }
}
