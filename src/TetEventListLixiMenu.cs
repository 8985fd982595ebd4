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
    
}
