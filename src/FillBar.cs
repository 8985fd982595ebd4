/*
 * A Unity component that tracks a countdown value against a maximum time. On Start it creates its
 * event if none exists, adds a listener that logs, and sets the remaining time to the maximum.
 */
using UnityEngine;
using UnityEngine.Events;

public class FillBar : MonoBehaviour
{
    private UnityEvent onProgressToZero;
    [HideInInspector]
    public float timeRemaining;
    protected float timeMax;
    public GameObject progress; 

    private void Start()
    {
        if (onProgressToZero == null)
            onProgressToZero = new UnityEvent();

        onProgressToZero.AddListener(OnProgressToZero);
        SetTimeToMax();
    }


    private float CalculateSliderValue()
    {
        // Returns the remaining share of the maximum time; for example, 3 remaining out of 12
        // gives 0.25.
        return timeRemaining / timeMax;
    }

    public void SetTimeToMax()
    {
        timeRemaining = timeMax;
    }

    bool stop = true;
    public void SetValueRun(bool status)
    {
        stop = status;
    }

    void OnProgressToZero()
    {
        Debug.Log("");
    }
}
