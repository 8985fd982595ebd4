/*
 * Collection board that shows the owned stickers, restores their saved positions and saves them
 * again on leaving. InitCollection starts each sticker's delayed animation. In the same frame it
 * takes the position dictionary loaded by TetEventManager and hands each sticker its saved point
 * before the delay ends. OnClickBack writes every sticker's anchoredPosition into that dictionary,
 * stores it on TetEventManager and sends it as JSON to the user-setting API before returning to
 * the main menu. Stickers call back into this board for the tap sound and firework.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class Tet2024StickerListMenu : MonoBehaviour
{
    [SerializeField] private TMP_Text stickerNumber;
    [SerializeField] private AudioSource fxSource;
    [SerializeField] private AudioClip ting;
    [SerializeField] private ParticleSystem fireworkObject; 
    
    [SerializeField] private List<Tet2024StickerCtrl> items;
    
    /// <summary>
    /// Keyed by sticker id as a string, with each value holding x, y and a third entry of 0. It
    /// refers to the same instance as TetEventManager.dataTet2025.
    /// </summary>
    private Dictionary<string, float[]> posSticker;
    
    public void InitCollection()
    {
        if (items != null && items.Count > 0)
        {
            foreach (var sticker in items)
            {
                sticker?.PlayBeginAnim();
            }
        }

        posSticker = TetEventManager.Instance?.dataTet2025;
        // Counts owned ids, including 99, with two digits: 5 owned shows 05/19.
        stickerNumber.text = $"{Tet2024EventManager.LocalProfile.dataEvent.Count.ToString("00")}/{Tet2024EventManager.kMaxSize}";
        SetItemsPosition();
    }

    public void PlayTing()
    {
        fxSource.Play();
    }

    public void PlayFireworkEffect(Vector3 pos = default)
    {
        fireworkObject.transform.position = pos;
        fireworkObject.Play();
    }

    public Sprite GetSpriteByID(int stickerId)
    {
        if (stickerId >= 0)
        {
            // Returns null for a negative id or an id that no item carries.
            return items.FirstOrDefault(x => stickerId == x.GetStickerID())?.GetComponent<Image>().sprite;
        }
        return null;
    }

    #region OnClickEvents

    public void OnClickBack()
    {
        SaveStickersPosition();
        SetOffItems();
        TetEventManager.Instance?.ShowMainMenu();
    }

    #endregion

    #region Private Methods

    private void SetOffItems()
    {
        if (items != null && items.Count > 0)
        {
          foreach (var tempSticker in items)
          {
              tempSticker?.gameObject.SetActive(false);
          }   
        }
    }

    private void SetItemsPosition()
    {
        // Stays null until TetEventManager's fetch returns. A sticker not given a point here keeps
        // its earlier one or, if it never had one, is placed randomly.
        if (posSticker != null && posSticker.Count > 0)
        {
            foreach (var t in items)
            {
                int id = t.GetStickerID();
                string stickerIDString = t.GetStickerIDString();
                if (id >= 0 && posSticker.ContainsKey(stickerIDString))
                {
                    var pos = posSticker[id.ToString()];
                    // Only x and y are used; the third value is ignored.
                    if (pos.Length >= 2)
                    {
                        Vector2 requiredPos = new Vector2(pos[0], pos[1]);
                        t.SetPosition(requiredPos);
                    }
                }
            }
        }
    }

    private void SaveStickersPosition()
    {
        if (posSticker != null)
        {
            // Clearing in place also empties TetEventManager.dataTet2025, since both refer to the
            // same dictionary.
            posSticker.Clear();
        }
        else
        {
            posSticker = new Dictionary<string, float[]>();
        }
        
        // Hidden, unowned stickers are saved too, at whatever position they last had.
        for (var i = 0; i < items.Count; i++)
        {
            var localPos = items[i]?.GetComponent<RectTransform>().anchoredPosition;
            Vector2 currentPos = localPos.Value;
            float[] stickerPos = new float[3]
            {
                currentPos.x,
                currentPos.y,
                0.0f
            };
            
            var currentKey = items[i].GetStickerIDString();
            if (posSticker.ContainsKey(currentKey))
            {
                posSticker[currentKey] = stickerPos;
            }
            else
            {
                posSticker.Add(currentKey, stickerPos);   
            }
        }

        // The serialized form is an object such as {"3":[120.0,-40.0,0.0]}.
        string posJSON = JsonConvert.SerializeObject(posSticker);
        if (posSticker.Count > 0)
        {
            TetEventManager.Instance.dataTet2025 = posSticker;
            StartCoroutine(APIRequest.instance.ApiUpdateUserSetting(PanelSticker.EVENT2025_POSITION, "1", posJSON,
                CallbackApiUpdateUserSetting));
        }
        else
        {
            // Reached only when items is empty.
            CallbackApiUpdateUserSetting(false);
        }

    }

    private void CallbackApiUpdateUserSetting(bool isSuccess)
    {
        
    }
    #endregion

}
