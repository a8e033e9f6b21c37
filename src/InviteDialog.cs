/*
 * Lists the player's invitable Facebook friends as selectable rows and sends a Facebook invite to
 * the ones selected. OnLoad shows the loading HUD and subscribes SetDoInviteBtn to the view
 * manager's SetDoInviteBtn event. The rows are built only after the enter transition ends, and
 * that step also hides the HUD. SetDoInviteBtn shows the invite button when any row is selected
 * and a mask otherwise. DoInvite gathers the selected IDs, closes the dialog and passes the IDs to
 * Invite.
 */
using UnityEngine;
using UnityEngine.UI;
using SYVORIX.UIFrame;
using RalbeVex.Public;
using System.Collections.Generic;
using System.Linq;

public class InviteDialog : AY_DialogView
{
	public RectTransform InvitePool;
	public GameObject InvitePrefab;
	public GameObject Invitebtn;
	public GameObject InviteMask;

	[SerializeField] private Text m_NonInvitableText;

	private List<string> inviteIDs = new List<string>();
	private List<U_InvitePrefab> AllInvitePrefabs = new List<U_InvitePrefab>();

	public override void OnLoad(object args)
	{
		base.OnLoad(args);
		AY_ViewUtil.TransformFullParent(rectTransform);

		AY_ViewManager.SetLoadingHud(true);

		viewManager.AddListener("SetDoInviteBtn", SetDoInviteBtn);

		m_NonInvitableText.gameObject.SetActive(false);
		m_NonInvitableText.text = AY_Localization.GetText("NonInvitableFriends");
	}

	public override void OnEnterEnd()
	{
		base.OnEnterEnd();
		UpdateInvitePanel();

	}

	protected override void InitButton()
	{
			BtnActions.Add("btn_DoInvite", BtnDoInvite);

		base.InitButton();
	}

	private void BtnDoInvite()
	{
		DoInvite();
	}

	// Private & Protected Methods.
	private void UpdateInvitePanel()
	{
		AllInvitePrefabs.Clear();
		AY_ViewManager.main.SetEnable();
		AY_ViewManager.SetLoadingHud(false);

		FBFriend[] friends = AY_Facebook.fbInvitableFriends.Values.ToArray();

		// A player test flag forces an empty list, so the no-friends prompt can appear even when
		// friends exist.
		if (GameApp.player._non_invitable_friends_test) {
			friends = new FBFriend[0];
		}

		// If there are no invitable friends, show a prompt.
		if (friends.Length < 1) {
			m_NonInvitableText.gameObject.SetActive(true);
		} else {
			m_NonInvitableText.gameObject.SetActive(false);
		}

		U_InvitePrefab tempInviteObj = null;
		for (int i = 0, imax = friends.Length; i < imax; i++)
		{
			tempInviteObj = Object.Instantiate(InvitePrefab).GetComponent<U_InvitePrefab>();
			U_InvitePrefab.Init(tempInviteObj);
			// worldPositionStays is true here, so the scale is reset to one right after parenting.
			tempInviteObj.transform.SetParent(InvitePool, true);
			tempInviteObj.transform.localScale = Vector3.one;
			U_InvitePrefab.Update(tempInviteObj, friends[i]);

			AllInvitePrefabs.Add(tempInviteObj);
		}
		InvitePool.anchoredPosition = new Vector2(InvitePool.sizeDelta.x, 0.0f);

		SetDoInviteBtn();
	}

	public void SetDoInviteBtn()
	{
		for (int i = 0; i < AllInvitePrefabs.Count; i++)
		{
			// Returns at the first selected row. With no rows, or none selected, the mask shows
			// and the button hides.
			if (AllInvitePrefabs[i].isSelected)
			{
				InviteMask.SetActive(false);
				Invitebtn.SetActive(true);
				return;
			}
		}

		InviteMask.SetActive(true);
		Invitebtn.SetActive(false);
	}

	public void DoInvite()
	{
		inviteIDs.Clear();
		for (int i = 0; i < AllInvitePrefabs.Count; i++)
		{
			if (AllInvitePrefabs[i].isSelected)
			{
				inviteIDs.Add(AllInvitePrefabs[i].aFriend.fbId);
				// Each selected row's toggle is cleared as its ID is collected.
				U_InviteToggle.SetSelected(AllInvitePrefabs[i].selectToggle, false);
			}
		}

		AY_ViewManager.main.CloseCurrDialogByDef();
		Invite();
	}

	private void Invite()
	{
		AY_ViewManager.main.SetDisable();
		AY_ViewManager.SetLoadingHud(true);
		// The title is formatted with the player's own name. Input stays disabled with the HUD
		// shown until the callback runs. The callback restores both on success and on failure, but
		// shows the confirmation message only on success.
		AY_Facebook.InviteFriends(string.Format(AY_Localization.GetText("FBInviteTitle"), AY_Facebook.me.name),
			AY_Localization.GetText("FBInviteMessage"),
			inviteIDs, delegate (bool success)
			{
				AY_ViewManager.main.SetEnable();
				AY_ViewManager.SetLoadingHud(false);
				if (success)
				{
					AY_ViewManager.ShowMessage("Hint", AY_Localization.GetText("FacebookSend"), null);
				}
			}
		);
	}
}
