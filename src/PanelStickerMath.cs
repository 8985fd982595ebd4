using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen controller of the math sticker topics: one TopicStickerMath tile per server math topic;
/// an open tile shows its topic's detail, a locked one the register popup, whose register leads a
/// free Math user to the age gate and any other user to the registration.
/// </summary>
public class PanelStickerMath : MonoBehaviour
{
    public static PanelStickerMath instance;

    [SerializeField] private GameObject mTopicPrefab;
    [SerializeField] private Transform mTopicParent;
    [SerializeField] private Transform mCanvasPopup;
    [SerializeField] private GameObject mTopicDetail;
    [SerializeField] private GameObject mRegisterPopup;
    [SerializeField] private GameObject mAgeGate;

    private readonly List<TopicStickerMath> topics = new List<TopicStickerMath>();

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(APIRequest.instance.ApiGetStickerTopicMath(OnTopics));
    }

    private void OnDestroy()
    {
        instance = null;
    }

    private void OnTopics(bool ok)
    {
        if (!ok) return;
        var list = APIRequest.instance.listStickerTopicsMath;
        for (int i = 0; i < list.Count; i++)
        {
            var tile = Instantiate(mTopicPrefab, mTopicParent).GetComponent<TopicStickerMath>();
            tile.gameObject.name = "Topic" + list[i].id;
            tile.GetComponent<Button>().onClick.AddListener(() => tile.OnClickTopic(false));
            tile.SetIndex(i);
            tile.GetTopicData(list[i]);
            topics.Add(tile);
        }
    }

    public Transform GetCanvasPopupTransform()
    {
        return mCanvasPopup;
    }

    public void ShowTopicDetail(DataListStickerTopic topic, bool unlocked, int total, int unlockedCount)
    {
        Debug.Log("open math sticker topic " + topic.id + " " + topic.name + " " + unlockedCount + "/" + total);
        mTopicDetail.SetActive(true);
        Define.LoadImage(topic.background, mTopicDetail);
    }

    public void ShowRegisterMHBLPopup()
    {
        Instantiate(mRegisterPopup, mCanvasPopup);
    }

    /// <summary>A free user in the free Math flow gets the age gate; any other user the registration, and leaving it comes back to the Math screens.</summary>
    public void GoToMHBL()
    {
        if (RemindLessonsForFreeUser.IsFreeUserMathNew())
        {
            mAgeGate.SetActive(true);
            return;
        }
        DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.MATH;
        MHBLClass.MoveMHBL();
    }

    public void BackToHome()
    {
        Define.loadScene(Define.SCENE_HOME);
    }
}
