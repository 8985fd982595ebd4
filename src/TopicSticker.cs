using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One topic tile of the sticker screen (PanelSticker): locked while the profile's level is below
/// the topic's unlock level; a tap opens the topic's detail, or the parent gate when locked.
/// </summary>
public class TopicSticker : MonoBehaviour
{
    public int idTopic;
    public string nameTopic;
    public string urlBgTopicDetail;
    [SerializeField] private GameObject mLockPanel;

    private int mProfileLevel = 1;
    private int mUnlockLvl = 1;

    private void Awake()
    {
        // The tile's own button opens it.
        GetComponent<Button>().onClick.AddListener(() => OnClickTopic(false));
    }

    private void Start()
    {
        // Named after its topic, so each tile of the list can be told apart.
        gameObject.name = "Topic" + idTopic;
    }

    /// <summary>The profile's highest level id (APIRequest.GetMaxLevelIdInProfile).</summary>
    public void SetProfileLevel(int levelId)
    {
        mProfileLevel = levelId;
        ShowLock();
    }

    /// <summary>The level number from which the topic is open (DataListStickerTopic.levelUnlock).</summary>
    public void SetUnlockLvl(int level)
    {
        mUnlockLvl = level;
        ShowLock();
    }

    public bool IsLocked()
    {
        return Define.GetLevelIdByLevel(mUnlockLvl) > mProfileLevel;
    }

    private void ShowLock()
    {
        mLockPanel.SetActive(IsLocked());
    }

    /// <summary>
    /// An open topic shows its detail board with its background; a locked one asks the parent
    /// gate, unless the tap is the automatic one after an unlock.
    /// </summary>
    public void OnClickTopic(bool isAuto)
    {
        var panel = PanelSticker.instance;
        if (!IsLocked())
        {
            Debug.Log("open sticker topic " + idTopic + " " + nameTopic);
            panel.PanelStickerDetail.SetActive(true);
            Define.LoadImage(urlBgTopicDetail, panel.PanelStickerDetail);
        }
        else if (!isAuto)
        {
            Instantiate(panel.stickerParentGate, panel.Canvas2.transform).SetActive(true);
        }
    }
}
