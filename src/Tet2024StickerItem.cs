using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// One collected sticker on the Tet detail board of the sticker screen (Tet2024DetailPanel): it can
/// be dragged; a tap plays the sound and the firework and marks it as tapped. The panel sets the
/// start animation and the saved position after activating it, so both are read in Start.
/// </summary>
public class Tet2024StickerItem : MonoBehaviour, IDragHandler, IPointerDownHandler
{
    public bool PlayScaleAnimOnStart { get; set; }

    private int stickerId = -1;
    private Vector2 position;

    private void Start()
    {
        if (position != Vector2.zero)
        {
            GetComponent<RectTransform>().anchoredPosition = position;
        }

        if (PlayScaleAnimOnStart)
        {
            transform.localScale = Vector3.zero;
            transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
        }
    }

    public void SetId(int id)
    {
        stickerId = id;
    }

    public void SetSprite(Sprite sprite)
    {
        GetComponent<Image>().sprite = sprite;
    }

    public int GetStickerID()
    {
        return stickerId;
    }

    public string GetStickerIDString()
    {
        return stickerId.ToString();
    }

    public void SetPosition(Vector2 pos)
    {
        position = pos;
    }

    public void OnDrag(PointerEventData eventData)
    {
        GetComponent<RectTransform>().anchoredPosition += eventData.delta / GetComponentInParent<Canvas>().scaleFactor;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        var panel = GetComponentInParent<Tet2024DetailPanel>();
        panel.SetClickItem(stickerId);
        panel.PlayTing();
        panel.PlayFireworkEffect(transform.position);
    }
}
