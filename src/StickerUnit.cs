/*
 * Each time it is enabled, sets every character image to the boy or girl sprite at the same index,
 * based on the Gender preference.
 */
using UnityEngine;
using UnityEngine.UI;

public class StickerUnit : MonoBehaviour
{
    public Text Title;
    public GameObject StickerLesonPrefab;
    public GameObject StickerParent;

    public AudioClip AudioSticker;
    public GameObject[] listCharacter;
    public Sprite[] listBoy;
    public Sprite[] listGirl;

    void OnEnable()
    {
        // A missing Gender key counts as "0" and picks the girl set; listGirl and listBoy must be
        // at least as long as listCharacter.
        if (PlayerPrefs.GetString("Gender", "0") == "0")
        {
            for (int i = 0; i < listCharacter.Length; i++)
            {
                listCharacter[i].GetComponent<Image>().sprite = listGirl[i];
            }
        }
        else
        {
            for (int i = 0; i < listCharacter.Length; i++)
            {
                listCharacter[i].GetComponent<Image>().sprite = listBoy[i];
            }
        }
    }
}
