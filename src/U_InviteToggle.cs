/*
 * An invite checkbox built on a pointer trigger. Init registers SelectThis for press and OnClick
 * for click. Every change of state swaps the sprite and dispatches SetDoInviteBtn to the main view
 * manager.
 */
using UnityEngine;
using SYVORIX;
using UnityEngine.UI;
using RalbeVex.Public;

public class U_InviteToggle : U_MonoSelectItem
{
    public bool isSelected;
    public Image mImage;
    public Sprite tog_selected;
    public Sprite tog_unselected;

    public static void Init(U_InviteToggle toggle)
    {
        toggle.Trigger.Add(toggle.SelectThis, P_EventType.OnDown);
        toggle.Trigger.Add(toggle.OnClick, P_EventType.OnClick);
    }

    public void OnClick()
    {
        SetSelected(this,!isSelected);
        mImage.sprite = isSelected ? tog_selected : tog_unselected;
    }

    public static void SetSelected(U_InviteToggle toggle, bool ifSelected)
    {
        toggle.isSelected = ifSelected;
        toggle.mImage.sprite = toggle.isSelected ? toggle.tog_selected : toggle.tog_unselected;
        OnChangeInvitePrefabToggle();
    }

    public static void OnChangeInvitePrefabToggle()
    {
        // Sent on every set, including the reset in U_InvitePrefab.Update, so the invite button is
        // checked again each time a row is filled.
        SYVORIX.UIFrame.AY_ViewManager.main.Dispatch("SetDoInviteBtn");
    }
}
