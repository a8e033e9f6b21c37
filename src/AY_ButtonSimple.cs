/*
 * Selectable that uses a scale tween in place of the usual transition: pressing shrinks the object
 * to 0.7, and the next state restores scale 1.
 */
using UnityEngine;
using RalbeVex.Public;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SYVORIX.UIFrame;

public class AY_ButtonSimple : Selectable
{

    private bool pressed = false;

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        if(state == SelectionState.Pressed)
        {
            AY_Tween.ScaleTo(gameObject, AY_Tween.Hash("x",0.7,"y", 0.7, "easytype", AY_Tween.EaseType.easeOutBack));
            // The flag makes the restore tween run once after a press, not on every highlight or
            // normal transition.
            pressed = true;
        }
        else if (pressed)
        {
            AY_Tween.ScaleTo(gameObject, AY_Tween.Hash("x", 1, "y", 1, "easytype", AY_Tween.EaseType.easeOutBack));
            pressed = false;
        }
        
    }


}
