/*
 * Enables the Image only while a renderer on this object is visible to some camera, using Unity's
 * visibility callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

public class VisibleBackground : MonoBehaviour
{
    [SerializeField] private Image backGround;

    private void OnBecameInvisible()
    {
        backGround.enabled = false;
    }

    private void OnBecameVisible()
    {
        backGround.enabled = true;
    }
}
