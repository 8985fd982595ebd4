/*
 * Home-screen popup that offers an envelope either for a new day or for a finished part. IsNewDay
 * must be set before Start runs, because Start reads it once to pick the title, sound and
 * analytics event. Opening logs the matching click event, destroys the popup and asks HomeManager
 * to enter the event; closing only destroys it.
 */
using TMPro;
using UnityEngine;

public class TetEventPopupMenu : MonoBehaviour
{
    [SerializeField] private AudioClip newDayClip;
    [SerializeField] private AudioClip completePartClip;
    [SerializeField] private AudioSource audioSource;
    [SerializeField] private TMP_Text title;
    
    private bool isNewDay;
    private readonly string newdayString = string.Format("Năm mới vui vẻ! Mr.Pink tặng \n con một lì xì!");
    private readonly string completePartString = string.Format("Mr.Pink tặng con một lì xì vì đã \n hoàn thành bài học mới!");

    public bool IsNewDay
    {
        get => isNewDay;
        set => isNewDay = value;
    }

    private void Start()
    {
        if (isNewDay)
        {
            title.text = newdayString;
            PlayClip(newDayClip);
            UsingFirebaseAnalytic.instance.Tet2024ShowNewDayPopup();
        }
        else
        {
            title.text = completePartString;
            PlayClip(completePartClip);
            UsingFirebaseAnalytic.instance.Tet2024ShowFinishPartPopup();
        }
    }

    public void OnOpenLixi()
    {
        if (isNewDay)
        {
            UsingFirebaseAnalytic.instance.Tet2024ClickNewDayPopup();
        }
        else
        {
            UsingFirebaseAnalytic.instance.Tet2024ClickFinishPartPopup();
        }
        
        Destroy(gameObject);
        HomeManager.instance.OnGotoTet2024FromHome(true);
    }

    public void OnClose()
    {
        Destroy(gameObject);
    }

    private void PlayClip(AudioClip audioClip)
    {
        // A missing source or clip skips the sound without error.
        if (audioSource != null && audioClip != null)
        {
            audioSource.clip = audioClip;
            audioSource.Play();    
        }
    }
}
