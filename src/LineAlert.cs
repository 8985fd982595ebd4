/*
 * Scrolls one alert across the screen as part of a ring of alerts. The first StartRun makes a
 * linear 12-second tween of the content's anchored x to -1200 and, after a delay of 4, starts the
 * next line. Each lap's end moves the content back to x 1200 and calls StartRun again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LineAlert : MonoBehaviour
{
    [SerializeField] private Text txtAlert;
    [SerializeField] private float speedMove = 0;
    [SerializeField] private RectTransform rectContent;
    public LineAlert objNext;
    private Tween mTween;
    public void InitData(string _text)
    {
        txtAlert.text = _text;
    }

    public void StartRun()
    {
        if (mTween == null)
        {
            mTween = rectContent.DOAnchorPos(new Vector2(-1200, rectContent.anchoredPosition.y), 12).SetEase(Ease.Linear).OnComplete(OnCompeteOK);
            // This is scheduled only when the tween is first made, so each line starts its
            // successor once.
            TaskUtil.Delay(this, () => { objNext.StartRun(); }, 4);
        }
        else if (mTween.IsComplete())
        {
            // Only the lap's end restarts it; the ring's call to a line still moving leaves it.
            mTween.Restart();
        }
    }

    private void OnCompeteOK()
    {
        rectContent.anchoredPosition = new Vector3(1200,rectContent.anchoredPosition.y,1);
        StartRun();
    }

    public void SetObjNext(LineAlert _objNext)
    {
        objNext = _objNext;
    }
}
