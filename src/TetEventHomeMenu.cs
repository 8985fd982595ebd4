/*
 * Event main menu that switches to the envelope list or the sticker list by hiding itself and
 * activating the target object. It stops the shared music through SoundManager whenever it is
 * disabled.
 */
using UnityEngine;

public class TetEventHomeMenu : MonoBehaviour
{

    public GameObject mStickerListMenu;
    public GameObject mListLixiMenu;
    public GameObject mOpenLixiBtn;
    public Sprite mActiveBtnSprite;
    public Sprite mDeActiveBtnSprite;
    public AudioClip mAudio1;
    public AudioClip mAudio2;
    public AudioClip mAudio3;
    public GameObject mOwlAnim;

    public void OnEnable()
    {
    }

    private void OnDisable()
    {
        SoundManager.instance.StopMusic();
    }

    public void OnclickOpenLixi()
    {
        gameObject.SetActive(false);
        mListLixiMenu.SetActive(true);
    }

    public void OnClickBack()
    {
        
    }
    
    public void OnClickOpenStickerList()
    {
        gameObject.SetActive(false);
        mStickerListMenu.SetActive(true);
    }
    
}
