/*
 * Holds the scene references for a two-phase game screen. Callers can swap the background sprite
 * and fire a named Animator trigger on the first-phase hippo object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
public class Game19Form : MonoBehaviour
{
    [SerializeField]
    Image bg;
    [SerializeField]
    GameObject itemRoot;
    [SerializeField]
    GameObject itemPrefab;
    [SerializeField]
    GameObject phase1Panel;
    [SerializeField]
    GameObject phase2Panel;
    [SerializeField]
    GameObject phase1_hippo;
    [SerializeField]
    GameObject phase2_hippo;

    List<GameObject> items = new List<GameObject>();
    public void Initialize()
    {
    }
    public void SetBg(Sprite mBGSprite)
    {
        bg.sprite = mBGSprite;
    }
    public void SetPhase1HippoAnim(string animationString)
    {
        // phase1_hippo must carry an Animator, and animationString must name a trigger defined in
        // that Animator's controller.
        phase1_hippo.GetComponent<Animator>().SetTrigger(animationString);
    }
}
