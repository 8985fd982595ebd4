using System.Linq;
using TMPro;
using UnityEngine;

/// <summary>
/// Envelope list panel. Back returns to the main event menu.
/// </summary>
public class TetEventListLixiMenu : MonoBehaviour
{

    public TextMeshProUGUI mText;
    
    public GameObject mOpenLixiMenu;
    public GameObject mMainEventMenu;

    public void OnEnable()
    {

    }
    
    public void OnlickBack()
    {
        gameObject.SetActive(false);
        mMainEventMenu.SetActive(true);
    }

    public void OnClickLixi()
    {
        
    }

    /// <summary>Set by TetEventManager when the scene was opened from the home popup's envelope.</summary>
    public bool IsFromPopupHome { get; set; }

    /// <summary>
    /// Opens one envelope (Tet2024EventManager.OpenLixi) when the event is on and one is left,
    /// shows the count left, and hands the sticker won to the opening panel; "0" with nothing
    /// opened otherwise.
    /// </summary>
    public void PlayARound()
    {
        if (Tet2024EventManager.LocalProfile == null) Tet2024EventManager.FetchTet2024EventData();
        if (!Tet2024EventManager.MIsEventAvalable || Tet2024EventManager.GetAvailableOpen() <= 0)
        {
            mText.text = "0";
            return;
        }
        // Once every drawable sticker (0 to 17) is owned, the envelope holds the special one.
        bool onlySpecialLeft = Enumerable.Range(0, 18).All(Tet2024EventManager.IsActiveSticker);
        int stickerId = Tet2024EventManager.OpenLixi(onlySpecialLeft ? 99 : -1);
        mText.text = Tet2024EventManager.GetAvailableOpen().ToString();
        if (stickerId >= 0)
        {
            mOpenLixiMenu.SetActive(true);
            mOpenLixiMenu.GetComponent<TetEventOpenLixiMenu>().SetUnlockedSticker(stickerId);
        }
    }
    
}
