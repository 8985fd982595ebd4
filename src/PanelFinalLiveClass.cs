using UnityEngine;

/// <summary>The end of a live class: one of three trophies (listCupFinal), by the average score.</summary>
public class PanelFinalLiveClass : MonoBehaviour
{
    public GameObject[] listCupFinal;
}
