using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sample class that allows user to perform a single speech to text recognition session.
/// </summary>
public class MobileSpeechToTextListener : MonoBehaviour, ISpeechToTextListener
{
    public TMP_Text SpeechText;
    public Button StartSpeechToTextButton;
    public Button StopSpeechToTextButton;
    public bool PreferOfflineRecognition = true;

    float normalizedVoiceLevel = 0f;

    // Callback triggered when speech to text session has been started and it expects user to speak.
    public void OnBeginningOfSpeech()
    {
        Debug.Log("OnBeginningOfSpeech");
    }

    // Callback triggered when speech to text session has been just started and it is started listening to speech.
    public void OnReadyForSpeech()
    {
        Debug.Log("OnReadyForSpeech");
    }

    // Callback triggered when speech to text API has returned partial text result during speaking.
    public void OnPartialResultReceived(string spokenText)
    {
        Debug.Log("OnPartialResultReceived: " + spokenText);
        SpeechText.text = spokenText;
    }

    // Callback triggered when speech to text API returns successfully the final text result or some speech recognition error has occured.
    public void OnResultReceived(string spokenText, int? errorCode)
    {
        // Appends the error code only when one is present; otherwise the concatenation adds null,
        // which leaves the message unchanged.
        Debug.Log("OnResultReceived: " + spokenText + (errorCode.HasValue ? " --- Error: " + errorCode : null));
        // On an error the returned text is still written, so the label may show partial or empty
        // text.
        SpeechText.text = spokenText;
        // Resets the stored level because the session has ended.
        normalizedVoiceLevel = 0f;

    }

    // Callback triggered when there is a noticeable change in the user's voice level.
    public void OnVoiceLevelChanged(float normalizedVoiceLevel)
    {
        this.normalizedVoiceLevel = normalizedVoiceLevel;
    }

    // Use this for initialization
    void Start()
    {
        // Initialize to Vietnamese
        SpeechToText.Initialize("vi-VN");

        StartSpeechToTextButton.onClick.AddListener(StartSpeechToText);
        StopSpeechToTextButton.onClick.AddListener(StopSpeechToText);

        // Permission is requested after Start returns, so the buttons can be enabled by Update
        // before the user has answered.
        StartCoroutine(GrantPermission());
    }

    IEnumerator GrantPermission()
    {
        // Allow half a second to pass to ensure smooth animations
        yield return new WaitForSeconds(0.5f);

        // Request user permission to record audio
        SpeechToText.RequestPermissionAsync((permission) =>
        {
            // Any result other than Granted, including one the user may later change, is reported
            // as denied.
            if (permission == SpeechToText.Permission.Granted)
            {
                SpeechText.text = "Permission granted";
            }
            else
            {
                SpeechText.text = "Permission is denied!";
            }
        });
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame so both buttons follow the service state without extra callbacks;
        // Start is disabled while a session runs, Stop is enabled only then.
        StartSpeechToTextButton.interactable = SpeechToText.IsServiceAvailable(PreferOfflineRecognition) && !SpeechToText.IsBusy();
        StopSpeechToTextButton.interactable = SpeechToText.IsBusy();
    }

    // Start speech to text session, if not already started.
    public void StartSpeechToText()
    {
        // A false return means no session began, so no callbacks will arrive and the label keeps
        // this message.
        if (!SpeechToText.Start(this, useFreeFormLanguageModel: true, preferOfflineRecognition: PreferOfflineRecognition))
        {
            SpeechText.text = "Couldn't start speech recognition session!";
        }
        else
        {
            // Clears the old text so partial results start on an empty label.
            SpeechText.text = "";
        }
    }

    // Stop the speech to text session, if not already stopped.
    public void StopSpeechToText()
    {
        SpeechToText.ForceStop();
    }
}
