/*
 * A friend row in the invite list. Init wires the row's toggle once. Update fills the row for a
 * friend: it shows the row, writes a shortened name, starts the picture download on the row, and
 * clears the selection. isSelected reads the toggle's state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using RalbeVex.Public;
using SYVORIX;

public class U_InvitePrefab : MonoBehaviour {

    public bool isSelected
    {
        get { return selectToggle.isSelected; }
    }
    [HideInInspector]
    public FBFriend aFriend;
    public GameObject Content;
    public U_InviteToggle selectToggle;
    public Text FBName;
    public Image pic;
	
	// Update is called once per frame
	void Update () {
	
	}

    public static void Init(U_InvitePrefab row)
    {
        U_InviteToggle.Init(row.selectToggle);
    }

    public static void Update(U_InvitePrefab row, FBFriend aFriend)
    {
        SetActive(row, true);
        row.aFriend = aFriend;
        SetName(row);
        row.StopAllCoroutines();
        row.StartCoroutine(SetPic(row));
        U_InviteToggle.SetSelected(row.selectToggle, false);
    }

    public static void SetActive(U_InvitePrefab row, bool ifActive)
    {
        row.gameObject.SetActive(ifActive);
    }

    private static void SetName(U_InvitePrefab row)
    {
        row.FBName.text = row.aFriend.name;
        // A name over 14 characters keeps its first 13 plus "...", so a 20-character name shows 16
        // characters.
        if (row.FBName.text.Length > 14)
        {
            row.FBName.text = row.FBName.text.Substring(0, 13) + "...";
        }
    }

    private static IEnumerator SetPic(U_InvitePrefab row)
    {
        WWW picWWW = new WWW(row.aFriend.picUrl);
        while (!picWWW.isDone)
        {
            // Polls once a second, so a finished download may wait up to a second before the
            // picture appears.
            yield return new WaitForSeconds(1);
        }

        Texture2D texture = picWWW.texture;
        Rect textureRect = new Rect(0, 0, texture.width, texture.height);
        row.pic.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));
    }
}
