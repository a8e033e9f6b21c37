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

	public static void Update(U_LBPrefab temp, FBFriend friend, int rank)
	{
		SetActive(temp, true);
		SetInfo(temp, friend);
		SetNameRankCup(temp, rank);
		temp.StartCoroutine(SetPic(temp));
	}

	public static void SetInfo(U_LBPrefab temp, FBFriend friend)
	{
		temp.aFriend = friend;

		//Level
		int.TryParse(friend.property["Level"], out temp.level);
		int scoreamount = 0;
		GameApp.levelMgr.ScoreGetByLevel(temp.level, out scoreamount);
		temp.info.text = AY_Localization.GetText("LeaderBoardScore") + scoreamount;
	}

	private static void SetNameRankCup(U_LBPrefab temp, int rank)
	{
		if (temp.aFriend != AY_Facebook.me)
		{
			temp.FBName.text = temp.aFriend.name;
		}
		else
		{
			temp.FBName.text = "You";
		}
		if (temp.FBName.text.Length > 14)
		{
			temp.FBName.text = temp.FBName.text.Substring(0, 13) + "...";
		}
		temp.rank = rank;
		if (rank < 4)
		{
			temp.cap.enabled = true;
			// Ranks 1 to 3 get a cup, with rank n using cupSprites[n - 1]. If there are only two
			// sprites, rank 3 gets a cup with no sprite.
			temp.cap.sprite = rank <= temp.cupSprites.Length ? temp.cupSprites[rank - 1] : null;
		}
		else
		{
			temp.cap.enabled = false;
		}
		temp.rankText.text = temp.rank.ToString();
	}
		
	private static IEnumerator SetPic(U_LBPrefab temp)
	{
		WWW picWWW = new WWW(temp.aFriend.picUrl);
		while (!picWWW.isDone)
		{
			yield return new WaitForSeconds(1);
		}

		Texture2D texture = picWWW.texture;
		Rect textureRect = new Rect(0, 0, texture.width, texture.height);
		temp.pic.sprite = Sprite.Create(texture, textureRect, new Vector2(0.5f, 0.5f));
		// On a failed download, the placeholder sprite replaces the one just built from the
		// response.
		if (!string.IsNullOrEmpty(picWWW.error))
		{
			temp.pic.sprite = temp.unknowperson;
		}
	}

	internal static void SetActive(U_LBPrefab temp, bool ifActive)
	{
		temp.gameObject.SetActive(ifActive);
	}
}
