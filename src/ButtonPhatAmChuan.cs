/*
 * Plays a reference pronunciation clip by downloading an MPEG file from LocalPathUtils.domain plus
 * urlAudio on every click.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ButtonPhatAmChuan : MonoBehaviour
{
    public AudioSource audioSource;
    public string urlAudio;
    IEnumerator LoadAudioClip(string urlClip)
    {
        var www1 = UnityWebRequestMultimedia.GetAudioClip(urlClip, AudioType.MPEG);
        yield return www1.SendWebRequest();
        AudioClip audioClip = DownloadHandlerAudioClip.GetContent(www1);
        audioSource.clip = audioClip;
        audioSource.Play();
        www1.Dispose();
    }

    public void OnClickOpenAudio()
    {
        // Only a null URL is skipped; an empty one still requests the bare domain.
        if (urlAudio != null)
        {
            StartCoroutine(LoadAudioClip(LocalPathUtils.domain + urlAudio));
        }
    }
}
