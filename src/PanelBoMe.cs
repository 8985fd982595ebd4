using UnityEngine;

/// <summary>
/// The parents' corner, opened behind the parent lock; indexChild is the page it opens on (14 is
/// the registration the Benefit popup asks for).
/// </summary>
public class PanelBoMe : MonoBehaviour
{
    public int indexChild;
}
