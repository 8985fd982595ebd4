/*
 * Envelope-opening animation panel. SetUnlockedSticker records the id, looks up its sprite on the
 * collection board (inactive objects included) and runs a timed sequence. After 2.6 s the sticker
 * slides in, 0.2 s later the effect replaces the envelope animation, and 4 s after that this panel
 * closes and the sticker list reopens, about 6.8 s in total.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

public class TetEventOpenLixiMenu : MonoBehaviour
{
    public int mUnlockedStickerID;
    public GameObject mListStickerMenu;
    public GameObject mStickerImage;
    public GameObject mEffectObj;
    public GameObject mLixiAnim;

    public void SetUnlockedSticker(int id)
    {
        mUnlockedStickerID = id;
        Debug.Log("envelope opened: sticker " + id);
        // The sticker won shows with its picture from the collection board.
        mStickerImage.GetComponent<Image>().sprite = FindObjectOfType<Tet2024StickerListMenu>(true)?.GetSpriteByID(id);
        StartCoroutine(DoUnlock());
    }

    public void OnEnable()
    {
    }

    
    
    IEnumerator DoUnlock()
    {
        yield return new WaitForSeconds(2.6f);
        mStickerImage.SetActive(true);
        mStickerImage.GetComponent<RectTransform>().DOAnchorPos(new Vector2(0f, -34f),0.5f).SetEase(Ease.OutBack);
        yield return new WaitForSeconds(0.2f);
        mEffectObj.SetActive(true);
        mLixiAnim.SetActive(false);
        yield return new WaitForSeconds(4);
        gameObject.SetActive(false);
        mListStickerMenu.SetActive(true);
    }
}
