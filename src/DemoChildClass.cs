/*
 * Extends FillBar, giving outside code read and write access to its protected maximum time through
 * TimeMax.
 */
using Game_1_Demo;
using UnityEngine;
public class DemoChildClass : FillBar 
{
    public BindingDatasGame1 controller;

    public float TimeMax
    { 
        get 
        { 
            return timeMax;
        }
        set 
        {
            timeMax = value;
        }
    }

    private void Start()
    {
    }
}
