/*
 * Holds a sticker id, a gray material and an unlocked flag; SetUnlock only stores the flag.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TetStickerCtrl : MonoBehaviour
{
    public Material mGrayMat;
    
    public int mStickerID;

    private bool mIsunlocked = false;
    
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void SetUnlock(bool unlock)
    {
        mIsunlocked = unlock;
    }

    public void UpdateState()
    {
        
    }

    public void PinSticker()
    {
        
    }
}
