using System;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace AdjustMKTPopup
{
    /// <summary>
    /// A marketing popup (or banner) filled from the server's popupMKT list: the entry under its
    /// key gives the image and the sound; the close button hides it. With no entry under the key
    /// (or no list) it stays hidden.
    /// </summary>
    public class MarketingPopup : MonoBehaviour
    {
        public Image imgBackground;
        public Button imgClose;
        public AudioSource audioSource;

        /// <summary>
        /// Fetches the popup list when the core has not yet, then shows the entry of key: its image
        /// on background, its sound on audio; close hides the popup and calls onClose.
        /// </summary>
        protected async UniTaskVoid FetchDataPopup(string key, Image background, Button close, AudioSource audio, Action onClose)
        {
            if (APIRequest.instance.popupMKTList == null)
            {
                await APIRequest.instance.TaskGetPopupMKT();
            }
            PopupMKT popup = APIRequest.instance.popupMKTList?.data?.Find(x => x != null && key.Equals(x.key));
            if (popup == null || this == null)
            {
                if (this != null) gameObject.SetActive(false);
                return;
            }

            close.onClick.AddListener(() =>
            {
                gameObject.SetActive(false);
                onClose?.Invoke();
            });
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(popup.image))
            {
                if (await Download(www) && this != null)
                {
                    background.sprite = DownloadHandlerTexture.GetContent(www).ToSprite();
                }
            }
            if (string.IsNullOrEmpty(popup.sound) || audio == null) return;
            using (UnityWebRequest www = UnityWebRequestMultimedia.GetAudioClip(popup.sound, AudioType.MPEG))
            {
                if (await Download(www) && this != null)
                {
                    audio.clip = DownloadHandlerAudioClip.GetContent(www);
                    audio.Play();
                }
            }
        }

        /// <summary>False, with the reason logged, when the file could not be had.</summary>
        private static async UniTask<bool> Download(UnityWebRequest www)
        {
            try
            {
                await www.SendWebRequest();
            }
            catch (UnityWebRequestException e)
            {
                Debug.Log(e.Message);
                return false;
            }
            return !www.isNetworkError && !www.isHttpError;
        }
    }
}
