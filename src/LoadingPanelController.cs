using System.Collections;
using UnityEngine;

/// <summary>
/// The game screen's loading panel: it shows the download of the part (the DataGameMapper's
/// progress, with a slow fake progress while a pack is still coming) and, once the part's
/// resources are on the device, starts building its steps (_StartInstantiateGames). The game
/// screen calls OnListGameLoadingDone when the steps are built.
/// </summary>
public class LoadingPanelController : MonoBehaviour
{
    public PanelLoading panelLoading;
    public StatusManagerWhilePlayingGame gameplayController;
    public bool isStartGetResourcesGame;
    /// <summary>The notice popup shown when the connection is lost.</summary>
    public GameObject PanelPopUpPanelThongBao;

    protected DataGameMapper currentDownload;
    protected float timerNetworkError, timerLoading, timerLoad99;
    protected bool isSlowNetworkSpeed;
    protected Coroutine cortinFakeLoading, coroutineContinueWaiting;
    bool isGamesStarted;
    float fakeProgress;

    public void SetCurrentDownloadGames(DataGameMapper download)
    {
        currentDownload = download;
    }

    void Start()
    {
        cortinFakeLoading = StartCoroutine(FakeLoading());
    }

    void Update()
    {
        float progress = Mathf.Max(fakeProgress, currentDownload != null ? currentDownload.progress : 0);
        var part = LessonAndPartIdentity.partIdentity.Find(a => a.partIdentity == DataManager.Instance.getIdPart());
        if (!isGamesStarted && part != null && part.statusDoneResources)
        {
            isGamesStarted = true;
            progress = 1;
            gameplayController._StartInstantiateGames = true;
        }
        panelLoading._slider.value = progress;
        panelLoading.textLoading.text = "Loading..." + Mathf.FloorToInt(progress * 100) + "%";
    }

    /// <summary>Creeps the bar towards 99% (more slowly on a slow network) while the download runs.</summary>
    protected IEnumerator FakeLoading(bool isSlow = false)
    {
        while (fakeProgress < 0.99f)
        {
            fakeProgress = Mathf.Min(0.99f, fakeProgress + (isSlow ? 0.01f : 0.05f));
            panelLoading._slider.value = Mathf.Max(panelLoading._slider.value, fakeProgress);
            yield return new WaitForSeconds(0.5f);
        }
    }

    public void OnListGameLoadingDone()
    {
        if (cortinFakeLoading != null) StopCoroutine(cortinFakeLoading);
        isStartGetResourcesGame = false;
        panelLoading._slider.value = 1;
        panelLoading.textLoading.text = "Loading...100%";
    }
}
