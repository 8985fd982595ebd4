/*
 * Makes a UI pin draggable and shows a looping hint of where to drag it. Each enable returns the
 * pin to the anchored position saved in Awake and, after 3 seconds, plays a hint that pulses,
 * moves from the pin to mStickerTarget and pulses again. ActivePinFearture must therefore have set
 * the target before then. Pressing the pin stops the hint until the next enable. Update then keeps
 * the pin under the pointer until the left button is released.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TetUnpinSticker : MonoBehaviour
{
    public GameObject mVFX;
    private bool mIsMoving;
    public Vector3  mTarget = Vector3.zero;
    private Vector3 mPreviosMousePos = Vector3.zero;
    private Vector3 mStartTouchPos = Vector3.zero;
    private Vector2 mDefaultPos;
    
    private Vector3 _offsetPosition;
    private Canvas _mainCanvas;
    private TetStickerCtrl mStickerTarget;
    public GameObject mPinPanel;
    
    public GameObject mGuildingObj;
    
    private void Awake()
    {
        // The parent is taken as the pin panel, and the anchored position saved here is restored
        // on every enable.
        mPinPanel = gameObject.transform.parent.gameObject;
        mDefaultPos = GetComponent<RectTransform>().anchoredPosition;
    }

    public float AjustX = 0;
    public float mDistance;

    public void OnEnable()
    {
        GetComponent<RectTransform>().anchoredPosition = mDefaultPos;
        // Clearing the flag lets the hint show again after each enable; a press before the 3 s are
        // up makes ShowGuilding return early.
        mIsGuildingShow = false;
        Invoke(nameof(ShowGuilding),3);
    }

    private void OnDisable()
    {
        mGuildingSequence?.Kill();
    }

    public void ActivePinFearture(TetStickerCtrl item)
    {
        mStickerTarget = item;
    }
    private Sequence mGuildingSequence;
    private bool mIsGuildingShow;

    private void ShowGuilding()
    {
        if (mIsGuildingShow)
        {
            return;
        }

        mGuildingObj.SetActive(true);
        Vector3 pos = gameObject.transform.position;
        mGuildingObj.transform.position = pos;
        mGuildingObj.SetActive(true);
        Vector3 target = mStickerTarget.transform.position;

        if (mGuildingSequence != null && mGuildingSequence.IsPlaying())
        {
            mGuildingSequence.Kill(false);
        }
        mGuildingObj.GetComponent<RectTransform>().localScale = Vector3.one;
        mGuildingSequence = DOTween.Sequence();
        // Travel time grows with distance: 10 world units give 1.4 s.
        float timdelay = Vector3.Distance(target, pos)*0.14f;
        // Four yoyo loops of 0.39 s pulse the hint to 0.8 and back to 1 in 1.56 s; the whole
        // sequence then restarts without end.
        mGuildingSequence.Append(mGuildingObj.GetComponent<RectTransform>().DOScale(new Vector3(0.8f,0.8f,0.8f),0.39f).SetLoops(4,LoopType.Yoyo).SetEase(Ease.InOutSine))
            .Append(mGuildingObj.transform.DOMove(target,timdelay).SetEase(Ease.InOutSine))
            .Append(mGuildingObj.GetComponent<RectTransform>().DOScale(new Vector3(0.8f,0.8f,0.8f),0.3f).SetLoops(4,LoopType.Yoyo).SetEase(Ease.InOutSine))
            .SetLoops(-1,LoopType.Restart);
    }
    
    public void OnPointerDown()
    {
        mIsGuildingShow = true;
        mGuildingObj.SetActive(false);
        mGuildingSequence?.Kill();
        
        mIsMoving = true;
        if (_mainCanvas == null)
        {
            // The canvas is looked up by the name Canvas once and cached for Update.
            _mainCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();
        }
        RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform) _mainCanvas.transform,Input.mousePosition,_mainCanvas.worldCamera,out var position);
        // The offset keeps the grab point under the pointer so the pin does not jump to centre on
        // it.
        _offsetPosition =  _mainCanvas.transform.TransformPoint(position) - transform.position;
    }

    private void Update()
    {
        if (mIsMoving)
        {
            RectTransformUtility.ScreenPointToLocalPointInRectangle((RectTransform) _mainCanvas.transform,Input.mousePosition,_mainCanvas.worldCamera,out var position);
            transform.position = _mainCanvas.transform.TransformPoint(position) - _offsetPosition;
            // Dragging stops on the frame mouse button 0 is released, after OnUserReleased runs.
            if (Input.GetMouseButtonUp(0))
            {
                OnUserReleased();
                mIsMoving = false;
            }
        }
    }
    
    public void OnUserReleased()
    {
    }

    public void OnReturnFinish()
    {
    }
}
