using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The ranking panel after a live class's game: step 1 praises the child (ImgKhen from
/// ListSpriteKhen by the score, and the stars of ListSao lit), step 2 lists the top children's
/// avatars and names.
/// </summary>
public class PanelXepHangLiveClass : MonoBehaviour
{
    public GameObject step1;
    public GameObject step2;
    public Image ImgKhen;
    public Sprite[] ListSpriteKhen;
    /// <summary>The stars; each lights its first child.</summary>
    public GameObject[] ListSao;
    public GameObject[] ListImgAvata;
    public Text[] listTextName;
}
