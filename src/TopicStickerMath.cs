/*
 * Fills one sticker-topic card. GetTopicData stores the topic, activates the card, decides whether
 * it is locked, then draws its name, images and unlocked count. Tapping the card opens the topic
 * detail through PanelStickerMath when it is unlocked, or the register popup when it is locked and
 * tapped by hand. SetIndex has to be called before GetTopicData, because the lock check reads the
 * index.
 */
using UnityEngine;
using TMPro;


public class TopicStickerMath : MonoBehaviour
{
    string urlBgTopicDetail;
    string nameTopic;
    int idTopic;
    /// <summary>
    /// Stays -1 until SetIndex runs, which leaves the card locked for users without math VIP.
    /// </summary>
    int indexInList = -1;
    private int mLevelUnlockSticker = 1;
    private int curentProfileUnlockLevel = 1;
    [SerializeField] TMP_Text topicNameText;
    [SerializeField] TMP_Text stickersCount;
    [SerializeField] GameObject mLockPanel;


    DataListStickerTopic currentTopicInfomation;
    private bool mUnclocked = false;
    public void GetTopicData(DataListStickerTopic dataTopic)
    {
        currentTopicInfomation = dataTopic;
        idTopic = dataTopic.id;
        nameTopic = dataTopic.name;
        urlBgTopicDetail = dataTopic.background;
        mLevelUnlockSticker = dataTopic.levelUnlock;

        this.gameObject.SetActive(true);
        GetCurrentLockedStatus();

        ShowTopicUI();//cái này hiển thị ui
    }
    public void SetProfileUnlockLevel(int level)
    {
        curentProfileUnlockLevel = level;
    }
    public void SetIndex(int index)//nó gắn chỉ số index tại đây cho topic, 1234
    {
        indexInList = index;
    }
    private int mTotalSticker = 0;
    private int mUnlockedSticker = 0;
    public int GetTopicId()
    {
        return idTopic;
    }
    /// <summary>
    /// Math VIP unlocks every topic; otherwise only index 0 is open. The method returns -1, 0 or 1
    /// for those three cases.
    /// </summary>
    private int GetCurrentLockedStatus()
    {
        //neu user vip thi mo sticker luon
        if (APIRequest.instance.IsVIPMath() == true)
        {
            mUnclocked = true;
            return -1;
        }

        if (indexInList == 0)
        {
            mUnclocked = true;
            return 0;
        }
        else
        {
            mUnclocked = false;
            return 1;
        }

    }
    private void ShowTopicUI()//set ui hiển thị
    {

        if (mUnclocked) mLockPanel.SetActive(false);
        else mLockPanel.SetActive(true);
        //phần này dùng gọi hàm load image từ link, bg to, icontopic tròn, name topic
        Define.LoadImage(urlBgTopicDetail, null);
        // icon2 is preferred, and icon is the fallback when icon2 is null or empty.
        if (string.IsNullOrEmpty(currentTopicInfomation.icon2))
        {
            Define.LoadImage(currentTopicInfomation.icon, this.gameObject);
        }
        else
        {
            Define.LoadImage(currentTopicInfomation.icon2, this.gameObject);
        }

        topicNameText.text = nameTopic;


        // Counts the stickers unlocked in the local profile; with 3 of 10 unlocked the label reads
        // "3/10", and both numbers are kept for ShowTopicDetail.
        int stickerUnlocked = 0;
        if (currentTopicInfomation != null && currentTopicInfomation.stickers != null)
        {
            for (int i = 0; i < currentTopicInfomation.stickers.Count; ++i)
            {
                if (LocalStickerProfile.Instance.IsStickerUnlocked(currentTopicInfomation.stickers[i].id))
                { stickerUnlocked++; }
            }
            stickersCount.text = stickerUnlocked + "/" + currentTopicInfomation.stickers.Count;
            mTotalSticker = currentTopicInfomation.stickers.Count;
            mUnlockedSticker = stickerUnlocked;
        }

    }
    public void OnClickTopic(bool isAuto)
    {
        // Automatic opens only act on unlocked topics; a locked topic does nothing here instead of
        // showing the register popup.
        if (isAuto)
        {
            if (mUnclocked)
            {
                PanelStickerMath.instance.ShowTopicDetail(currentTopicInfomation, mUnclocked, mTotalSticker, mUnlockedSticker);
            }
        }
        else
        {
            if (mUnclocked)
            {
                PanelStickerMath.instance.ShowTopicDetail(currentTopicInfomation, mUnclocked, mTotalSticker, mUnlockedSticker);
            }
            else
            {
                //hien thi popup
                PanelStickerMath.instance.ShowRegisterMHBLPopup();
            }
        }
    }

}
