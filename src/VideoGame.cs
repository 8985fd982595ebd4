using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// A video step of a lesson (built-in step 7, or 16 for a song): it plays the step's video (the
/// subtitled one when subtitles are on) and moves the lesson on at its end.
/// </summary>
public class VideoGame : MonoBehaviour
{
    public int gameId;
    /// <summary>0: the trial part's first video, which may be skipped; 1: a lesson video; 2: a song.</summary>
    public int typeVideo;
    public VideoPlayer videoPlayer;

    StatusManagerWhilePlayingGame host;

    void Start()
    {
        host = GetComponentInParent<StatusManagerWhilePlayingGame>();
        Data data = APIRequest.instance.dicData[gameId.ToString()];
        bool subtitled = PlayerPrefs.GetString("Sub_UnSub", "0").Equals("1") && !string.IsNullOrEmpty(data.sub_video);
        videoPlayer.url = LocalPathUtils.domain + (subtitled ? data.sub_video : data.video);
        videoPlayer.loopPointReached += OnVideoEnded;
        PlayVideo();
        if (typeVideo == 0)
        {
            host.ShowSkipVideoButton();
        }
    }

    public void PlayVideo()
    {
        videoPlayer.Play();
    }

    public void PauseVideo()
    {
        videoPlayer.Pause();
    }

    void OnVideoEnded(VideoPlayer source)
    {
        host.HideSkipVideoButton();
        host.NextStep(gameId);
    }
}
