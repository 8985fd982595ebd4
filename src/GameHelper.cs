/*
 * Groups scene objects used for the hand, circle and line guides.
 */
using UnityEngine;

public class GameHelper : MonoBehaviour
{
    public GameObject handPoint;
    public GameObject handGuide;
    public GameObject circleGuide;
    public GameObject lineRenderer;
}
