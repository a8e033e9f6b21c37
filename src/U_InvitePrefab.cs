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

    public static void Init(U_InvitePrefab temp)
    {
        U_InviteToggle.Init(temp.selectToggle);
    }

    public static void Update(U_InvitePrefab temp, FBFriend aFriend)
    {
        SetActive(temp, true);
        temp.aFriend = aFriend;
        SetName(temp);
        temp.StopAllCoroutines();
        temp.StartCoroutine(SetPic(temp));
        U_InviteToggle.SetSelected(temp.selectToggle, false);
    }

    public static void SetActive(U_InvitePrefab temp, bool ifActive)
    {
        temp.gameObject.SetActive(ifActive);
    }

    private static void SetName(U_InvitePrefab temp)
    {
        temp.FBName.text = temp.aFriend.name;
        // A name over 14 characters keeps its first 13 plus "...", so a 20-character name shows 16
        // characters.
        if (temp.FBName.text.Length > 14)
        {
            temp.FBName.text = temp.FBName.text.Substring(0, 13) + "...";
        }
    }

    private static IEnumerator SetPic(U_InvitePrefab temp)
    {
        WWW picWWW = new WWW(temp.aFriend.picUrl);
        while (!picWWW.isDone)
        {
            // Polls once a second, so a finished download may wait up to a second before the
            // picture appears.
            yield return new WaitForSeconds(1);
        }

        Texture2D texture = picWWW.texture;
        Rect textureRect = new Rect(0, 0, texture.width, texture.height);
        temp.pic.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));
    }
}
