/*
 * Minimal dialog view for framework tests; its close-button handler does nothing.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;

/// <summary>
/// SimpleDialog for view test.
/// </summary>
public class DialogSimple : AY_DialogView
{
    public void OnCloseBtnClick()
    {
    }
}
