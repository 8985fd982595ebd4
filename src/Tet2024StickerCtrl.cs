/*
 * Draggable sticker on the collection board that shows itself only when Tet2024EventManager
 * reports its id as owned. PlayBeginAnim, called by the list menu, starts a short delayed
 * coroutine. That coroutine places the sticker at the point given through SetPosition, or at a
 * random spot inside its parent when none was given, and then starts a looping pulse. Pointer down
 * plays the menu's sound and firework and a random tween. Dragging moves the sticker in canvas
 * units, and the menu reads anchoredPosition back when saving.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tet2024StickerCtrl : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField] private int stickerId = -1;
    
    private RectTransform rectransform;
    private RectTransform parentRectTransform;
    private Canvas canvas;
    private Tet2024StickerListMenu stickersMenu;
    /// <summary>
    /// Zero means no saved position and triggers random placement.
    /// </summary>
    private Vector2 postionSticker;
    
    private void Awake()
    {
        stickersMenu = GetComponentInParent<Tet2024StickerListMenu>();
        rectransform = GetComponent<RectTransform>();
        parentRectTransform = transform.parent.GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    public int GetStickerID()
    {
        return stickerId;
    }

    public string GetStickerIDString()
    {
        return stickerId.ToString();
    }

    private void OnDisable()
    {
        // Stops the looping pulse and any click tween so none keep running on a hidden object.
        transform.DOKill();
    }

    public void PlayBeginAnim()
    {
        if (Tet2024EventManager.IsActiveSticker(stickerId))
        {
            gameObject.SetActive(true);
            // The delay lets the menu call SetPosition in the same frame before the coroutine
            // reads the position.
            StartCoroutine(WaitToStartMove());
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void SetPosition(Vector2 vector)
    {
        postionSticker = vector;
    }

    IEnumerator WaitToStartMove()
    {
        yield return new WaitForSeconds(0.1f);
        SetInitPosition();
        transform.DOKill();
        // Resets scale before the pulse so it loops between 1 and 1.1 rather than starting from a
        // leftover value.
        rectransform.localScale = new Vector3(1f,1f,1f);
        transform.DOScale(1.1f, 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
    }

    private void SetInitPosition()
    {
        if (postionSticker == Vector2.zero)
        {
            Vector2 itemSize = rectransform.rect.size;
            Vector2 sizeParent = parentRectTransform.rect.size;
            // The bounds keep the whole rect inside the parent, measured from the parent's center.
            // Example: a parent of 800 by 600 and an item of 100 by 100 give x in -350..350 and y
            // in -250..250.
            float minX = -sizeParent.x / 2f + itemSize.x / 2f;
            float maxX = sizeParent.x / 2f - itemSize.x / 2f;
            float minY = -sizeParent.y / 2f + itemSize.y / 2f;
            float maxY = sizeParent.y / 2f - itemSize.y / 2f;
            
            float randomX = UnityEngine.Random.Range(minX, maxX);
            float randomY = UnityEngine.Random.Range(minY, maxY);
            rectransform.anchoredPosition = new Vector2(randomX, randomY);

        }
        else
        {
            rectransform.anchoredPosition = postionSticker;
        }
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        // The delta is in screen pixels; dividing by scaleFactor converts it to canvas units, so
        // with a factor of 2 a 10-pixel drag moves 5 units.
        rectransform.anchoredPosition += eventData.delta/canvas.scaleFactor;
    }   

    public void OnPointerUp(PointerEventData eventData)
    {
        var position = rectransform.anchoredPosition;
        rectransform.anchoredPosition = position;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Passing true completes running tweens, including the pulse loop, before the click tween
        // starts; the pulse is not restarted here.
        transform.DOKill(true);
        stickersMenu.PlayTing();
        PlayAnimOnClick();
        var worldPosition = Camera.main.ScreenToWorldPoint(eventData.position);
        stickersMenu.PlayFireworkEffect(worldPosition);
    }

    private void PlayAnimOnClick()
    {
        // The integer Range excludes the upper bound, so 0, 1 or 2 picks one of the three tweens.
        int randomNum = UnityEngine.Random.Range(0, 3);
        switch (randomNum)
        {
            case 0:
                transform.DOShakePosition(2f, new Vector3(20, 20, 1), 17, 44, false);
                break;
            case 1:
                transform.DOPunchPosition(new Vector3(0,100, 1), 2, 5, 0).SetEase(Ease.OutBounce);
                break;
            case 2:
                transform.DOPunchScale(new Vector3(0.2f, 0.2f, 1), 1, 1).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo);
                break;
        }
    }
}
