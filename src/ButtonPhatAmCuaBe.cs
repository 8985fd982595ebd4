/*
 * Plays the user's own recording from urlUser. The first click downloads and caches the clip,
 * later clicks replay the cache, and a failure or a missing URL shows an alert image. The
 * coroutine reports through a bool callback, which either plays the clip or shows the error
 * sprite.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ButtonPhatAmCuaBe : MonoBehaviour
{
    [SerializeField] private AudioSource source;
    [SerializeField] private GameObject speakAlert;
    [SerializeField] private Sprite spError, spNotAvailable;
    [SerializeField] private Image imgSpeakAlert;
    public string urlUser = string.Empty;
    private AudioClip audioClipUser;
    public void SetURLAudio(string _urlUser)
    {
        urlUser = _urlUser;
    }
    public void OnClickUSerSpeak()
    {
        if (!string.IsNullOrEmpty(urlUser))
        {
            // Once a clip is cached, clicks replay it without another request.
            if (audioClipUser == null)
            {
                StartCoroutine(LoadAudioClip(urlUser, CallbackDownloadAudio));
                return;
            }

            source.clip = audioClipUser;
            source.Play();
        }
        else
        {
            Debug.Log("url user null");
            if (speakAlert)
            {
                speakAlert.SetActive(true);
                // A missing URL shows spNotAvailable, as opposed to spError for a failed download.
                imgSpeakAlert.sprite = spNotAvailable;
                imgSpeakAlert.SetNativeSize();
            }

        }
    }

    private void CallbackDownloadAudio(bool isDone)
    {
        if (isDone)
        {
            Debug.Log("download done");
            source.clip = audioClipUser;
            source.Play();
        }
        else
        {
            if (speakAlert)
            {
                speakAlert.SetActive(true);
                imgSpeakAlert.sprite = spError;
                imgSpeakAlert.SetNativeSize();
            }
        }
    }

    IEnumerator LoadAudioClip(string urlClip, System.Action<bool> callback)
    {
        // The type defaults to WAV and only a .mp3 ending switches it to MPEG, so URLs with any
        // other ending are requested as WAV.
        AudioType _audioType = AudioType.WAV;
        if (urlClip.EndsWith(".mp3"))
        {
            _audioType = AudioType.MPEG;
        }

        if (urlClip.EndsWith(".wav"))
        {
            _audioType = AudioType.WAV;
        }

        using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(urlClip, _audioType))
        {
            yield return www.SendWebRequest();
            // Network and HTTP errors report false without touching the cached clip.
            if (www.isNetworkError || www.isHttpError)
            {
                callback(false);
            }
            else
            {
                if (_audioType == AudioType.MPEG)
                {
                    // MPEG data is decoded from the raw bytes through NAudioPlayer instead of
                    // being taken from the audio download handler.
                    audioClipUser = NAudioPlayer.FromMp3Data(www.downloadHandler.data);
                }
                else
                {
                    audioClipUser = DownloadHandlerAudioClip.GetContent(www);
                }

                // A request that succeeds but yields no clip still reports false.
                if (audioClipUser)
                {
                    callback(true);
                }
                else
                {
                    callback(false);
                }
            }

            www.Dispose();
        }
    }
}
