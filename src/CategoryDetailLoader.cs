/*
 * Drives the loading screen for one category detail item. Start begins downloading the item's file
 * through Downloader, runs the inherited fake-progress coroutine and records the start time.
 * Update then watches three timers: 30 seconds offline with the panel shown brings the disconnect
 * notice, 50 seconds of loading switches the progress to its slow form, and 60 seconds at 99% or
 * more offers to quit or keep waiting. When Downloader reports success, FinishedDownloading sends
 * load-done and download-time analytics for the selected story, game or video tab. After 1.3
 * seconds it then flags DetailController to start instantiating the item.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
public class CategoryDetailLoader : LoadingPanelController
{
    /// <summary>
    /// The detail this screen loads for: its token source is handed to the download, it is unloaded
    /// when the disconnect notice is shown, and it is told to start instantiating once the download
    /// has finished.
    /// </summary>
    public CategoryDetailController DetailController;
    private void Start()
    {
        // The item id and URL are read from the APIRequest singleton, so they must be set before
        // this Start runs. DownloadAsset only starts the download, and the result comes back later
        // through the FinishedDownloading callback.
        DownloadAsset(APIRequest.instance.CategoryExerciseID, APIRequest.instance.CategoryURL).Forget();
        
        // Each timer below counts up (the offline one starts again once its notice is shown); the
        // values set here are the starting points for the thresholds checked in Update.
        timerNetworkError = 0;
        timerLoading = 0;
        timerLoad99 = 0;

        // The handle is kept so that Update can stop this run and start the slow-network run in
        // its place.
        cortinFakeLoading = StartCoroutine(FakeLoading());
        // The elapsed time sent to analytics is measured from here to the success callback, so it
        // includes time spent in the download queue.
        begin = System.DateTime.Now;
    }
    private void Update()
    {
        // Runs every frame. The offline count only grows while the loading panel is shown, and it
        // is not reset when the connection returns, so seconds from separate drops add up toward
        // 30.
        if (!CheckInternetConnection.CheckConnectionNow())
        {
            if (panelLoading.gameObject.activeSelf)
            {
                timerNetworkError += Time.deltaTime;
                // The count starts again once reached, so the notice is shown and the detail
                // unloaded once, not on every frame while the unload runs.
                if (timerNetworkError >= 30)
                {
                    timerNetworkError = 0;
                    ShowMessageLostInternetConnection();
                }
            }
        }
        if (isStartGetResourcesGame)
        {
            timerLoading += Time.deltaTime;
            // The isSlowNetworkSpeed flag makes this switch happen once: after 50 seconds of
            // loading, the fake progress restarts as FakeLoading(true).
            if (!isSlowNetworkSpeed && timerLoading > 50)
            {
                isSlowNetworkSpeed = true;
                StopCoroutine(cortinFakeLoading);
                cortinFakeLoading = StartCoroutine(FakeLoading(true));
            }
            // Only frames with the slider at 0.99 or higher are counted, and the count is not
            // reset if the slider drops below that. Once the count reaches 60, the next frame
            // finds it above 60 and skips this block, so the dialog is not raised a second time.
            if (panelLoading._slider.value >= 0.99 && timerLoad99 <= 60)
            {
                timerLoad99 += Time.deltaTime;
                if (timerLoad99 >= 60)
                {
                    ShowPanelQuitOrContinueWaiting();
                }
            }
        }
        // The label is refreshed on every frame, loading or not; a slider value of 0.456 gives
        // 45.6, which floors to "Loading...45%".
        panelLoading.textLoading.text =
            "Loading..." + ((int)Mathf.Floor(panelLoading._slider.value * 100)).ToString() + "%";
        
    }
    async UniTaskVoid DownloadAsset(int exerciseID, string url)
    {
        // The local file name comes from the exercise id. When the item has no pack_file_window,
        // ".mp4" is appended; otherwise the path is used as returned.
        string path = LocalPathUtils.GetCategoryDetailItemData(exerciseID.ToString());
        var cancelDownload = DetailController.CancellationTokenSource;
        int throwIfErrorWithAssetID = 0;

        var itemData = APIRequest.instance.dicData[exerciseID.ToString()];
        if (string.IsNullOrEmpty(itemData.pack_file_window))
        {
            path += string.IsNullOrEmpty(itemData.pack_file_window) ? ".mp4" : "";
        }

        // The full URL is the domain plus the relative url. The download shares DetailController's
        // token source, which is the same one the quit choice uses, and 0 is passed as the asset
        // id argument.
        Downloader.Instance.DownloadFile(LocalPathUtils.domain + url, path, cancelDownload, FinishedDownloading, throwIfErrorWithAssetID).Forget();

    }
    /// <summary>
    /// Only a true result is acted on here. After a failure the screen stays as it is, and Update's
    /// offline and 99% checks still run.
    /// </summary>
    private void FinishedDownloading(bool result, string fileLocalPath, int assetID)
    {
        if (result)
        {
            end = System.DateTime.Now;
            // The elapsed time is truncated to whole seconds, so 2 minutes 5.8 seconds gives 125.
            int timeResultDownloadSuccess = (int)((end - begin).TotalSeconds);

            // Each tab is tested separately, but only the one that matches typeTabCategory sends
            // its load-done event with that tab's selected id.
            if (DataManager.Instance.babilalaState.typeTabCategory == TYPE_TAB_CATEGORY.STORY)
            {
                System.Collections.Generic.Dictionary<string,string> para = new System.Collections.Generic.Dictionary<string, string>();
                para["PartId"] = DataManager.Instance.babilalaCategoryConfig.idStorySelected.ToString();
                UsingFirebaseAnalytic.instance.TriggerStoryLoadDoneNewdownloaded(para);
            }
            if (DataManager.Instance.babilalaState.typeTabCategory == TYPE_TAB_CATEGORY.GAME)
            {
                System.Collections.Generic.Dictionary<string,string> para = new System.Collections.Generic.Dictionary<string, string>();
                para["PartId"] = DataManager.Instance.babilalaCategoryConfig.idGameSelected.ToString();
                UsingFirebaseAnalytic.instance.TriggerGameLoadDoneNewdownloaded(para);
            }
            if (DataManager.Instance.babilalaState.typeTabCategory == TYPE_TAB_CATEGORY.VIDEO)
            {
                System.Collections.Generic.Dictionary<string,string> para = new System.Collections.Generic.Dictionary<string, string>();
                para["PartId"] = DataManager.Instance.babilalaCategoryConfig.idVideoSelected.ToString();
                UsingFirebaseAnalytic.instance.TriggerVideoLoadDoneNewdownloaded(para);
            }

            
            string stringTimeDownloadFirebase = string.Empty;
            // Times up to 100 seconds are sent exactly and longer ones in ranges. For example, 42
            // gives "New_42", 250 gives "New_100-300", 5000 gives "New_1000-100000", and anything
            // above 1,000,000 gives "New_1m". A negative elapsed time, which happens if the clock
            // was set back, also lands in the first branch.
            if (timeResultDownloadSuccess <= 100)
            {
                stringTimeDownloadFirebase = "New_" + timeResultDownloadSuccess;
            }else if (timeResultDownloadSuccess > 100 && timeResultDownloadSuccess <= 300)
            {
                stringTimeDownloadFirebase = "New_" + 100 + "-" + 300;
            }else if (timeResultDownloadSuccess > 300 && timeResultDownloadSuccess <= 1000)
            {
                stringTimeDownloadFirebase = "New_" + 300 + "-" + 1000;
            }else if (timeResultDownloadSuccess > 1000 && timeResultDownloadSuccess <= 100000)
            {
                stringTimeDownloadFirebase = "New_" + 1000 + "-" + 100000;
            }else if (timeResultDownloadSuccess > 100000 && timeResultDownloadSuccess <= 1000000)
            {
                stringTimeDownloadFirebase = "New_" + 100000 + "-" + 1000000;
            }
            else
            {
                stringTimeDownloadFirebase = "New_1m";
            }

            // The second event per tab gets the raw seconds plus the begin and end timestamps as
            // strings, instead of the bucket.
            string stringTimeDownloadBabilala = timeResultDownloadSuccess.ToString();

            if (DataManager.Instance.babilalaState.typeTabCategory == TYPE_TAB_CATEGORY.STORY)
            {
                string partid = DataManager.Instance.babilalaCategoryConfig.idStorySelected.ToString();
                System.Collections.Generic.Dictionary<string,string> para = new System.Collections.Generic.Dictionary<string, string>();
                para["PartId"] = partid;
                para["DownloadTime"] = stringTimeDownloadFirebase;
                UsingFirebaseAnalytic.instance.TriggerTimeDownloadStoryFirebase(para);
                
                System.Collections.Generic.Dictionary<string,string> paraBabilala = new System.Collections.Generic.Dictionary<string, string>();
                paraBabilala["PartId"] = partid;
                paraBabilala["DownloadTime"] = stringTimeDownloadBabilala;
                UsingFirebaseAnalytic.instance.TriggerTimeDownloadStoryBabilala(paraBabilala, this.begin.ToString(), this.end.ToString());
            }
            if (DataManager.Instance.babilalaState.typeTabCategory == TYPE_TAB_CATEGORY.GAME)
            {
                string partid = DataManager.Instance.babilalaCategoryConfig.idGameSelected.ToString();
                System.Collections.Generic.Dictionary<string,string> para = new System.Collections.Generic.Dictionary<string, string>();
                para["PartId"] = partid;
                para["DownloadTime"] = stringTimeDownloadFirebase;
                UsingFirebaseAnalytic.instance.TriggerTimeDownloadGameFirebase(para);
                
                System.Collections.Generic.Dictionary<string,string> paraBabilala = new System.Collections.Generic.Dictionary<string, string>();
                paraBabilala["PartId"] = partid;
                paraBabilala["DownloadTime"] = stringTimeDownloadBabilala;
                UsingFirebaseAnalytic.instance.TriggerTimeDownloadGameBabilala(paraBabilala, this.begin.ToString(), this.end.ToString());
            }
            if (DataManager.Instance.babilalaState.typeTabCategory == TYPE_TAB_CATEGORY.VIDEO)
            {
                string partid = DataManager.Instance.babilalaCategoryConfig.idVideoSelected.ToString();
                System.Collections.Generic.Dictionary<string,string> para = new System.Collections.Generic.Dictionary<string, string>();
                para["PartId"] = partid;
                para["DownloadTime"] = stringTimeDownloadFirebase;
                UsingFirebaseAnalytic.instance.TriggerTimeDownloadVideoFirebase(para);
                
                System.Collections.Generic.Dictionary<string,string> paraBabilala = new System.Collections.Generic.Dictionary<string, string>();
                paraBabilala["PartId"] = partid;
                paraBabilala["DownloadTime"] = stringTimeDownloadBabilala;
                UsingFirebaseAnalytic.instance.TriggerTimeDownloadVideoBabilala(paraBabilala, this.begin.ToString(), this.end.ToString());
            }
            
            // Started only after all the analytics calls, so the flag is set 1.3 seconds after
            // they are sent.
            StartCoroutine(FinishedLoading());
        }
    }
    /// <summary>
    /// begin is set in Start and end on a successful download; nothing else here changes them.
    /// </summary>
    private System.DateTime begin,end;

    IEnumerator FinishedLoading()
    {
        // The loading label keeps updating during this 1.3-second delay, because the flag is not
        // set until it ends.
        yield return new WaitForSeconds(1.3f);
        // An exception here is only logged by its stack trace, and the coroutine then ends
        // normally.
        try
        {
               
            if (DetailController != null)
            {
                DetailController._StartInstantiateGames = true;
            }
         
        }
        catch (Exception e)
        {
            Debug.Log(e.StackTrace);
        }
    }
    private void ShowMessageLostInternetConnection()
    {
        // The notice is parented under the object tagged PopupRoot, and moving it to the last
        // sibling draws it above that root's other children.
        GameObject noticePanel = Instantiate(PanelPopUpPanelThongBao,
            GameObject.FindGameObjectWithTag("PopupRoot").transform);
        noticePanel.transform.SetAsLastSibling();
        PanelPopUpThongBaoUnLock panelPopUpNotice = noticePanel.GetComponent<PanelPopUpThongBaoUnLock>();
        panelPopUpNotice.ShowPopupDisconnectNetwork();
        // Falls back to the text "Download failed." when the popup's first text is empty or
        // whitespace after ShowPopupDisconnectNetwork has run.
        if (panelPopUpNotice.textPopUp1.text.Trim().Equals(string.Empty))
        {
            panelPopUpNotice.textPopUp1.text = "Download failed.";
        }
        // The detail is unloaded after the notice is created, each time this method runs.
        DetailController.UnloadCategoryDetail();
    }

    private void ShowPanelQuitOrContinueWaiting()
    {
        // The first callback stops loading and goes back to the categories scene; the second
        // starts the extra wait.
        PopupManager.PopUpDialog(Lean.Localization.LeanLocalization.GetTranslationText("common/notification"), Lean.Localization.LeanLocalization.GetTranslationText("message/retryConnection"),"", Lean.Localization.LeanLocalization.GetTranslationText("common/close"), Lean.Localization.LeanLocalization.GetTranslationText("common/wait"), PopupManager.DialogType.YesNoDialog, gameplayController.canvas_2,
            delegate ()
            {
                // Clearing this flag stops Update's loading timers and makes a pending extra wait
                // skip its notice.
                isStartGetResourcesGame = false;
                DetailController.UseCancellationTokenSource();
                Define.loadScene(Define.SCENE_CATEGORIES);
            }, delegate ()
            {
                // Choosing to wait gives 120 more seconds; then the disconnect message is shown
                // if the item is still loading.
                coroutineContinueWaiting = StartCoroutine(WaitMoreTimesToLoadResource());
            });
    }

    private IEnumerator WaitMoreTimesToLoadResource()
    {
        yield return new WaitForSeconds(120f);
        // The disconnect notice is shown only if the item is still loading when the 120 seconds
        // end.
        if (isStartGetResourcesGame)
        {
            ShowMessageLostInternetConnection();
        }
    }
}
