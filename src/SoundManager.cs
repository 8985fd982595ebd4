using UnityEngine;

/// <summary>
/// The app's sound player, kept across scenes: one source for music, one for effects.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager instance;
    public AudioSource musicSource;
    public AudioSource fxSource;
    public AudioClip BM_MO_KHOA;
    public AudioClip SIEU_TAP_STICKER;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void PlayClip(AudioClip clip)
    {
        fxSource.PlayOneShot(clip);
    }

    public void PlayFxSound(AudioClip clip)
    {
        fxSource.clip = clip;
        fxSource.Play();
    }

    public void StopfxSource()
    {
        fxSource.Stop();
    }

    public void StopMusic()
    {
        musicSource.Stop();
    }

    public void PauseFxAndMusic()
    {
        fxSource.Pause();
        musicSource.Pause();
    }

    public void PlayFxAndMusic()
    {
        fxSource.UnPause();
        musicSource.UnPause();
    }

    /// <summary>
    /// True pauses the background music, false plays it on.
    /// </summary>
    public void PauseIsPlayMusicBackGround(bool pause)
    {
        if (pause)
        {
            musicSource.Pause();
        }
        else
        {
            musicSource.UnPause();
        }
    }
}
