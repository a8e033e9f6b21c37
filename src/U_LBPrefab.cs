/*
 * A leaderboard row. Update shows the row, reads the friend's Level property and shows that
 * level's score from the level manager. It then writes the name ("You" for the signed-in user)
 * with rank and cup, and downloads the profile picture.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SYVORIX;
using RalbeVex.Public;

public class U_LBPrefab : MonoBehaviour
{
	private FBFriend aFriend;
	private int rank;
	private int level;

	public GameObject Content;

	public Text FBName;
	public Text info;
	public Text rankText;

	public Image pic;
	public Image cap;

	public Sprite unknowperson;

	public Sprite[] cupSprites = new Sprite[0];

	public static void Update(U_LBPrefab row, FBFriend friend, int rank)
	{
		SetActive(row, true);
		SetInfo(row, friend);
		SetNameRankCup(row, rank);
		row.StartCoroutine(SetPic(row));
	}

	public static void SetInfo(U_LBPrefab row, FBFriend friend)
	{
		row.aFriend = friend;

		//Level
		int.TryParse(friend.property["Level"], out row.level);
		int scoreamount = 0;
		GameApp.levelMgr.ScoreGetByLevel(row.level, out scoreamount);
		row.info.text = AY_Localization.GetText("LeaderBoardScore") + scoreamount;
	}

	private static void SetNameRankCup(U_LBPrefab row, int rank)
	{
		if (row.aFriend != AY_Facebook.me)
		{
			row.FBName.text = row.aFriend.name;
		}
		else
		{
			row.FBName.text = "You";
		}
		if (row.FBName.text.Length > 14)
		{
			row.FBName.text = row.FBName.text.Substring(0, 13) + "...";
		}
		row.rank = rank;
		if (rank < 4)
		{
			row.cap.enabled = true;
			// Ranks 1 to 3 get a cup, with rank n using cupSprites[n - 1]. If there are only two
			// sprites, rank 3 gets a cup with no sprite.
			row.cap.sprite = rank <= row.cupSprites.Length ? row.cupSprites[rank - 1] : null;
		}
		else
		{
			row.cap.enabled = false;
		}
		row.rankText.text = row.rank.ToString();
	}
		
	private static IEnumerator SetPic(U_LBPrefab row)
	{
		WWW picWWW = new WWW(row.aFriend.picUrl);
		while (!picWWW.isDone)
		{
			yield return new WaitForSeconds(1);
		}

		Texture2D texture = picWWW.texture;
		Rect textureRect = new Rect(0, 0, texture.width, texture.height);
		row.pic.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));
		// On a failed download, the placeholder sprite replaces the one just built from the
		// response.
		if (!string.IsNullOrEmpty(picWWW.error))
		{
			row.pic.sprite = row.unknowperson;
		}
	}

	internal static void SetActive(U_LBPrefab row, bool ifActive)
	{
		row.gameObject.SetActive(ifActive);
	}
}
