using UnityEngine;

/// <summary>
/// The English home screen. Only what the push reminders need from it is here: the instance of the
/// open home screen and the handling of a tapped flash-sale reminder.
/// </summary>
public class HomeManager : MonoBehaviour
{
    /// <summary>The home screen now open; null on every other scene.</summary>
    public static HomeManager instance;

    /// <summary>The parent lock (a PanelBoMe behind it) and the popup canvas it opens on.</summary>
    public GameObject PanelParentLock;
    public Canvas canvas2;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// Called when the user opened the app from a flash-sale reminder. The reminder's number is
    /// read (and its tap tracked) by CasePushNotificationCtrls; while the sale still runs for this
    /// user, the flash-sale registration screen opens. A reminder of a sale that is over leaves the
    /// user on the home screen.
    /// </summary>
    public void ProcessDataNotiFlashSale()
    {
        var push = CasePushNotificationCtrls.instance;
        if (push == null) return;

        if (push.IsShowFlashSaleFromNoti() && FlashSale.isFlashSale())
        {
            Define.loadScene(Define.SCENE_MHBL_FLASH_SALE);
        }
    }
}
