/*
 * Builds a square letter grid from a level's queue under PuzzleGird. It renders that grid through
 * OVcamera into the camera's render texture, saves the image as a PNG under the path from
 * AY_File.GetInternalStoragePath, and hands the file to a chosen share channel. Init must run
 * first, since it sets the prefab, the ID and the cells the grid shows. TakeScreenshot must run
 * before Share, because it sets the path that the image channels send.
 */
using RalbeVex.Public;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class CreatePuzzleScreenshot : MonoBehaviour
{
    public Camera OVcamera;
    public Grid2D PuzzleGird;
    public Text PuzzleIDText;
    public Sprite[] CPImage;

    private GameObject createPuzzlePrefab;
    /// <summary>
    /// Cells are indexed as [x, y], where x is the column within a queue row and y is the row.
    /// </summary>
    private U_CreatePuzzle[,] CPs;
    private string PicName = "create_puzzle_share_pic.png";
    /// <summary>
    /// Stays empty until TakeScreenshot runs, and Share passes it to the image channels.
    /// </summary>
    private string path = string.Empty;
    private string puzzleID = string.Empty;

    public void Init(GameObject prefab, LevelInfo levelinfo, int fontsize, string puzzleID)
    {
        this.puzzleID = puzzleID;
        createPuzzlePrefab = prefab;
        SetPuzzleIDText(puzzleID);
        CreatePuzzlePrefabInit(levelinfo.mapSize);
        SetLevelSimulation(levelinfo, fontsize);
    }

    private void SetPuzzleIDText(string puzzleID)
    {
        PuzzleIDText.text = string.Format(AY_Localization.GetText("CreatePuzzle7"), puzzleID);
    }

    private void CreatePuzzlePrefabInit(int maxSize)
    {
        CPs = new U_CreatePuzzle[maxSize,maxSize];

        // One pass covers all cells: with maxSize 3, i = 5 lands at [1, 2].
        for (int i = 0; i < maxSize * maxSize; i++)
        {
            U_CreatePuzzle cell = Instantiate(createPuzzlePrefab).GetComponent<U_CreatePuzzle>();
            cell.transform.SetParent(PuzzleGird.transform, true);
            cell.transform.localScale = Vector3.one;
            cell.position = new CharVector2(i / maxSize, i % maxSize);
            cell.Close();

            CPs[i / maxSize, i % maxSize] = cell;
        }
    }

    private void SetLevelSimulation(LevelInfo levelinfo, int fontsize)
    {
        SetGrid(levelinfo.mapSize);
        // CPImage is indexed by the map size itself, so it needs at least mapSize + 1 entries.
        SetAllPrefabUI(levelinfo, CPImage[levelinfo.mapSize], fontsize);
        SetAllPrefabPosition(levelinfo.mapSize);
    }

    private void SetGrid(int size)
    {
        PuzzleGird.SetGrid2D(size, size);
    }

    private void SetAllPrefabUI(LevelInfo levelinfo, Sprite bottom, int fontSize)
    {
        int maxsize = levelinfo.mapSize;

        for (int i = 0; i < maxsize; i++)
        {
            for (int j = 0; j < maxsize; j++)
            {
                // The queue is read row by row: cell [x, y] gets character y * size + x, so in a 3
                // by 3 level [2, 1] gets index 5.
                CPs[j, i].Set(maxsize, levelinfo.queue[i * maxsize + j].ToString(), bottom, fontSize);
            }
        }
    }

    private void SetAllPrefabPosition(int size)
    {
        for (int y = 0; y < size; y++)
        {
            for (int x = 0; x < size; x++)
            {
                CPs[x, y].GetComponent<RectTransform>().anchoredPosition = PuzzleGird.GetCellPositon(x, y);
            }
        }
    }

    public void TakeScreenshot()
    {
        RenderTexture currentRT = RenderTexture.active;
        // ReadPixels reads from the active render texture, so the camera's target is made active
        // for the read and the previous one is restored afterwards. A camera without a target
        // texture fails here.
        RenderTexture.active = OVcamera.targetTexture;

        OVcamera.Render();
        // RGB24 keeps no alpha, and the texture size matches the render texture.
        Texture2D texture = new Texture2D(OVcamera.targetTexture.width, OVcamera.targetTexture.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, OVcamera.targetTexture.width, OVcamera.targetTexture.height), 0, 0);
        texture.Apply();
        RenderTexture.active = currentRT;

        var bytes = texture.EncodeToPNG();
        Destroy(texture);
        // The file name never changes, so each capture overwrites the previous one.
        path = Path.Combine(AY_File.GetInternalStoragePath(), "images/" + this.PicName);

        var dirPath = Path.GetDirectoryName(this.path);
        if (!Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }

        File.WriteAllBytes(this.path, bytes);
    }

    public void Share(int type)
    {
        string shareTitle = AY_Localization.GetText("CreatePuzzleShareTitle");
        string shareMessage = string.Format(AY_Localization.GetText("CreatePuzzleShareMessage"), puzzleID);

        // Type 1 sends only the image; 2 sends a separate message with the image; 3 sends the
        // title, message and link with the image; 4 sends message and link as text only. Any other
        // value does nothing.
        if (type == 1)
        {
            AY_Share.ShareWithFacebook(path);
        }
        else if (type == 2)
        {
            string twShareMessage = string.Format(AY_Localization.GetText("CreatePuzzleTWShareMessage"), puzzleID);
            AY_Share.ShareWithTwitter(twShareMessage, path);
        }
        else if (type == 3)
        {
            AY_Share.ShareWithEMail(shareTitle, shareMessage + " \n " + AY_Share.GetBaseShareLink(), path);
        }
        else if (type == 4)
        {
            AY_Share.ShareWithSMS(shareMessage + " \n " + AY_Share.GetBaseShareLink());
        }
    }

    public void DestoryThis()
    {
        Destroy(gameObject);
    }
}
