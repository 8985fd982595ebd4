/*
 * Runs the English-mode home loading intro and then loads the user profile. Start launches the
 * coroutine only when Define.isBabilaEnglish() is true. The coroutine stops early if
 * HomeManager.instance or PanelHome is missing. Otherwise it hides the home panel, plays a short
 * bird animation, switches to landscape, starts the home data loads and requests the profile.
 * CallbackApiProfileUser shows the panel and starts the follow-up loads on success, or asks
 * HomeManager for the notice popup on failure.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class Loadding : MonoBehaviour
{
    public GameObject PanelHome;
    public HomeBonus homeBonus;
    void Start()
    {
        StartLoadding();
    }

    void StartLoadding()
    {
        if (Define.isBabilaEnglish())
        {
            StartCoroutine(EnglishLoaddingTime());
        }
    }
    IEnumerator EnglishLoaddingTime()
    {
        if (HomeManager.instance == null)
        {
            yield break;
        }
        if (PanelHome == null)
        {
            yield break;
        }
        PanelHome.SetActive(false);
        if (Screen.orientation == ScreenOrientation.Portrait)
        {
            // In portrait, the first canvas scaler matches height fully during the intro, since a
            // value of 1 means height.
            FullScreen.instance.scalers[0].matchWidthOrHeight = 1;
        }
        HomeManager.instance.BGRepeat.SetActive(false);
        HomeManager.instance.Bird.SetActive(true);
        HomeManager.instance.Bird.transform.position = HomeManager.instance.PointCheckBot.position;
        // A zero-duration tween resets the bird's rotation before it slides to the local origin
        // over 0.65 s; the 0.75 s wait lets that slide finish.
        HomeManager.instance.Bird.transform.DOLocalRotate(Vector3.zero, 0);
        HomeManager.instance.Bird.transform.DOLocalMove(Vector3.zero, 0.65f);
        yield return new WaitForSeconds(0.75f);
        // The 0.2 s turn followed by the 0.35 s move takes 0.55 s, while the bird is hidden 0.5 s
        // after the turn begins.
        HomeManager.instance.Bird.transform.DOLocalRotate(new Vector3(0, 0, -90), 0.2f).OnComplete(
            () =>
            {
                HomeManager.instance.Bird.transform.DOLocalMove(HomeManager.instance.PointCheckRight.localPosition,
                    0.35f);
            });
        yield return new WaitForSeconds(0.5f);
        HomeManager.instance.Bird.SetActive(false);
        yield return new WaitForSeconds(0.05f);
        // Landscape is shown 0.05 s after the bird is hidden.
        FullScreen.instance.ShowLandScapeLeft(true);
        yield return new WaitForSeconds(0.6f);
        HomeManager.instance.BGRepeat.SetActive(true);
        HomeManager.instance.Loadding2.SetActive(true);
        HomeManager.instance.GetCategoryAutomatic();
        HomeManager.instance.CheckUserInfomationExist();
        StartCoroutine(APIRequest.instance.ApiProfileUser(CallbackApiProfileUser));
    }

    public void CallbackApiProfileUser(bool isSuccess)
    {
        if (isSuccess)
        {
            PanelHome.SetActive(true);
            // When data is present but has no entry for the current level id, totalWordLearned
            // keeps its earlier value; only null data resets it to 0.
            if (APIRequest.instance.profileUser.data != null)
            {
                if (APIRequest.instance.profileUser.data.levelInfos.ContainsKey(DataManager.Instance.getIdLevel().ToString()))
                {
                    HomeManager.instance.totalWordLearned = APIRequest.instance.profileUser.data
                        .levelInfos[DataManager.Instance.getIdLevel().ToString()].totalWordLearned;
                    
                }
            }
            else
            {
                HomeManager.instance.totalWordLearned = 0;
            }
            HomeManager.instance.CallApiListStickerTopic(HomeManager.instance.CallbackListStickerTopic);
            HomeManager.instance.CheckStatusLevelCurrent();
            HomeManager.instance.CallApiListLevel(HomeManager.instance.CallbackListLevel);
            HomeManager.instance.ActionNotify();
            // The flag is set true before the calls, so later successful callbacks skip this block
            // until something clears the flag.
            if (DataManager.Instance.babilalaCategoryConfig.isCheckNewDayOnly == false)
            {
                DataManager.Instance.babilalaCategoryConfig.isCheckNewDayOnly = true;
                DataManager.Instance.GetValueRemoteMHBL3FlashSale();
                DataManager.Instance.GetRemoteConfigBabilala();
                Define.checkNewDay();
                FlashSale.Tracking_FlashSale_UserLogin_NotDoneForm3();
                if (MHBLLorrorixPro.MHBLBabilalaPro.isON())
                {
                    MHBLLorrorixPro.MHBLBabilalaPro.ReadConfigCMS();
                }
                DataManager.Instance.GetComponent<MHBLDownloadForce>()?.InitData();
                DataManager.Instance.GetComponent<Spin.PopupVideoDownloadForce>()?.StartDownloadTotal();
            }

            // homeBonus may be left unassigned, in which case the bonus is skipped.
            if (homeBonus)
            {
                homeBonus.ShowBonus();
            }

            
            PanelUnitIconsController.instance.ShowTheme();
            CasePushNotificationCtrls.instance.HandlerNotiFlashSale();
            CasePushNotificationCtrls.instance.CancelNotificationTet2024();
            ReferralSocial.Referral.CheckConfigWithVipUser();
        }
        else
        {
            // PanelHome stays hidden on failure, since only the success branch turns it back on.
            HomeManager.instance.CheckShowPopupPanelThongBao(false);
        }
    }
}
