/*
 * Touch input module that turns multi-touch off globally when it starts, so only one touch is
 * reported.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Hame to controll doesn't respond to other touches.
/// </summary>
public class AY_TouchModule : TouchInputModule
{
    void Start()
    {
        Input.multiTouchEnabled = false;
    }
}
