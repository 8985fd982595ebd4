/*
 * Shows a parent check in which three random digits appear as localized words and the user must
 * type them on a keypad built from the child buttons of Input. Each OnEnable draws new digits,
 * clears the entry slots, and wires up the keypad and back button. UserInput and Delete edit the
 * shared answer list, and Oke compares it with the drawn digits. A match hides the panel, shows a
 * waiting indicator and, after half a second, moves on to the account flow. Any other outcome
 * scales the panel to zero and destroys it.
 */
using System;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

public class StickerParentGate : MonoBehaviour
{
    /// <summary>
    /// Entry slots; UserInput writes answer digit i into NUM[i], so at least three entries are
    /// needed.
    /// </summary>
    public List<Text> NUM = new List<Text>();
    public Text TextNum_1;
    public Text TextNum_2;
    public Text TextNum_3;

    /// <summary>
    /// Digits drawn in OnEnable, in display order.
    /// </summary>
    List<int> listDA = new List<int>();
    /// <summary>
    /// Digits typed so far, at most three.
    /// </summary>
    List<int> listANS = new List<int>();

    public GameObject Input;
    public int indexChild;

    public Button btnBack;

    void OnEnable()
    {
        // The show-up event is tracked only outside a flash sale.
        if (!FlashSale.isFlashSale())
        {
            UsingFirebaseAnalytic.instance.TrackingParentGate_Showup();
        }

        SoundManager.instance.PlayFxSound(SoundManager.instance.BM_MO_KHOA);

        // Animates the first child, the panel body, up to full size over 0.3 s.
        transform.GetChild(0).DOScale(new Vector3(1, 1, 1), 0.3f).SetEase(Ease.InQuad).OnComplete(() =>
        {

        });


        // Two spaces mark an empty slot.
        foreach (var item in NUM)
        {
            item.text = "  ";
        }


        listDA = new List<int>();
        listANS = new List<int>();
        // Random.Range with int bounds excludes the upper bound, so each digit is 0 to 9.
        int DA1 = UnityEngine.Random.Range(0, 10);
        listDA.Add(DA1);
        TextNum_1.text = ChangeNumToText(DA1);

        int DA2 = UnityEngine.Random.Range(0, 10);
        listDA.Add(DA2);
        TextNum_2.text = ChangeNumToText(DA2);

        int DA3 = UnityEngine.Random.Range(0, 10);
        listDA.Add(DA3);
        TextNum_3.text = ChangeNumToText(DA3);


        // Buttons are matched by GameObject name, and a child with any other name gets no
        // listener. AddListener adds to any listeners the button already has.
        foreach (Transform item in Input.transform)
        {

            if (item.name == "1")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(1);
                });
            }
            if (item.name == "2")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(2);
                });
            }
            if (item.name == "3")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(3);
                });
            }
            if (item.name == "4")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(4);
                });
            }
            if (item.name == "5")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(5);
                });
            }
            if (item.name == "6")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(6);
                });
            }
            if (item.name == "7")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(7);
                });
            }
            if (item.name == "8")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(8);
                });
            }
            if (item.name == "9")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(9);
                });
            }
            if (item.name == "0")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    UserInput(0);
                });
            }
            if (item.name == "Delete")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    Delete();
                });
            }
            if (item.name == "OK")
            {
                item.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    Oke();
                });
            }
        }

        // Back stops music and effects and shrinks the panel; once the animation ends it tracks
        // the close and destroys the gate.
        btnBack.onClick.AddListener(delegate ()
        {
            SoundManager.instance.musicSource.clip = null;
            SoundManager.instance.StopfxSource();
            transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).OnComplete(() =>
            {
                DataManager.Instance.Tracking_ParentGate_Close();
                Destroy(gameObject);
            });
        });


    }


    /// <summary>
    /// Ignores input once three digits are in. After each digit all slots are blanked and refilled
    /// from the answer, and the third digit submits at once. Example: typing 4 then 7 shows 4, 7
    /// and one empty slot.
    /// </summary>
    void UserInput(int _num)
    {
        if (listANS.Count < 3)
        {
            listANS.Add(_num);
            foreach (var item in NUM)
            {
                item.text = "  ";
            }

            for (int i = 0; i < listANS.Count; i++)
            {
                NUM[i].text = listANS[i].ToString();
            }

            if (listANS.Count == 3)
            {
                Oke();
            }
        }
    }

    /// <summary>
    /// Removes the last digit. With none left, the slots go back to the two-space empty mark;
    /// otherwise the unused slots are set to an empty string.
    /// </summary>
    void Delete()
    {
        if (listANS.Count > 0)
        {
            listANS.RemoveAt(listANS.Count - 1);

            if (listANS.Count == 0)
            {
                foreach (var item in NUM)
                {
                    item.text = "  ";
                }
            }
            else
            {
                foreach (var item in NUM)
                {
                    item.text = "";
                }

                for (int i = 0; i < listANS.Count; i++)
                {
                    NUM[i].text = listANS[i].ToString();
                }
            }
        }
    }

    /// <summary>
    /// Compares digit by digit in order, and any mismatch tracks a failed check and closes.
    /// Example: drawn 3, 0, 8 and typed 3, 1, 8 fails at the second digit.
    /// </summary>
    void Oke()
    {

        // Pressing OK with fewer than three digits closes the gate without tracking.
        if (listANS.Count == listDA.Count)
        {
            if (listANS[0] == listDA[0])
            {
                if (listANS[1] == listDA[1])
                {
                    if (listANS[2] == listDA[2])
                    {
                        DataManager.Instance.Tracking_ParentGate_Verify();
                        // The gate is hidden at once but stays alive so the coroutine below can
                        // run.
                        transform.localScale = Vector3.zero;
                        // The waiting indicator is placed under PanelSticker's Canvas2 while the
                        // next scene is prepared.
                        WaitingCycle.WaitingForResponse(PanelSticker.instance.Canvas2.transform);
                        StartCoroutine(DelayGoSceneAccount());
                    }
                    else
                    {
                        DataManager.Instance.Tracking_ParentGate_NoneVerify();
                        transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
                        {
                            Destroy(gameObject);
                        });
                    }
                }
                else
                {
                    DataManager.Instance.Tracking_ParentGate_NoneVerify();
                    transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                }
            }
            else
            {
                DataManager.Instance.Tracking_ParentGate_NoneVerify();
                transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    Destroy(gameObject);
                });
            }
        }
        else
        {

            transform.GetChild(0).DOScale(new Vector3(0, 0, 0), 0.3f).SetEase(Ease.OutQuad).OnComplete(() =>
            {
                Destroy(gameObject);
            });
        }
    }

    /// <summary>
    /// Records the register source, the channel state and the parent-info id before leaving, so the
    /// next screen knows it was reached from the sticker lock popup.
    /// </summary>
    private IEnumerator DelayGoSceneAccount()
    {
        // Waits half a second of scaled game time, so a time scale of zero would hold it here.
        yield return new WaitForSeconds(0.5f);
       
        UsingFirebaseAnalytic.instance.SetSourceRegisterResult(REGISTER_RESULT_SOURCE.PopUpLockSticker);
        DataManager.Instance.babilalaState.channelMHBLFromAnother = CHANNEL_TO_MHBL_FROM_SCENE.STICKER;
        DataManager.Instance.babilalaState.channelInfoParent = CHANNEL_INFO_PARENT.PopUpLockSticker;
        DataManager.Instance.babilalaKeyInt.idInfoParent = 1;
        if (FlashSale.isFlashSale())
        {
            FlashSale.MoveMHBL();
            yield return null;
        }
        MHBLClass.MoveMHBL();
    }

    /// <summary>
    /// Maps 0 to 9 to localized number words through LeanLocalization keys; any other value returns
    /// an empty string.
    /// </summary>
    string ChangeNumToText(int num)
    {
        string _text = "";

        switch (num)
        {
            case 0:
                _text = LeanLocalization.GetTranslationText("number/zero");
                break;
            case 1:
                _text = LeanLocalization.GetTranslationText("number/one");
                break;
            case 2:
                _text = LeanLocalization.GetTranslationText("number/two");
                break;
            case 3:
                _text = LeanLocalization.GetTranslationText("number/three");
                break;
            case 4:
                _text = LeanLocalization.GetTranslationText("number/four");
                break;
            case 5:
                _text = LeanLocalization.GetTranslationText("number/five");
                break;
            case 6:
                _text = LeanLocalization.GetTranslationText("number/six");
                break;
            case 7:
                _text = LeanLocalization.GetTranslationText("number/seven");
                break;
            case 8:
                _text = LeanLocalization.GetTranslationText("number/eight");
                break;
            case 9:
                _text = LeanLocalization.GetTranslationText("number/nine");
                break;
            default:
                break;
        }

        return _text;
    }
}
