/*
 * Builds the same square letter grid as CreatePuzzleScreenshot, but uses its own character prefab
 * and picks font sizes by map size. It writes a PNG by capturing this object through
 * ScreenshotCapturer. Init must run before TakeScreenshot so that the cells and ID text are in
 * place.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleScreenshotCreater : MonoBehaviour
{
    public GameObject CharItemPrefab;
    public Grid2D PuzzleGird;
    public Text PuzzleIDText;
    public int[] CPFontSize;
    public Sprite[] CPImage;

    /// <summary>
    /// Cells are indexed as [x, y], where x is the column within a queue row and y is the row.
    /// </summary>
    private U_CreatePuzzle[,] CPs;
    private string puzzleID = string.Empty;

    public void Init(LevelInfo levelinfo, string puzzleID)
    {
        this.puzzleID = puzzleID;
        SetPuzzleIDText(puzzleID);
        CreatePuzzlePrefabInit(levelinfo.mapSize);
        // CPFontSize, like CPImage, is indexed by the map size itself and needs at least mapSize +
        // 1 entries.
        SetLevelSimulation(levelinfo, CPFontSize[levelinfo.mapSize]);
    }

    private void SetPuzzleIDText(string puzzleID)
    {
        PuzzleIDText.text = string.Format(AY_Localization.GetText("CreatePuzzle7"), puzzleID);
    }

    private void CreatePuzzlePrefabInit(int maxSize)
    {
        CPs = new U_CreatePuzzle[maxSize, maxSize];

        for (int i = 0; i < maxSize * maxSize; i++)
        {
            U_CreatePuzzle cell = Instantiate(CharItemPrefab).GetComponent<U_CreatePuzzle>();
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
                // Cell [x, y] gets queue character y * size + x, so size 4 gives [1, 2] index 9.
                CPs[j, i].Set(maxsize, levelinfo.queue[i * maxsize + j].ToString(), bottom, fontSize);
            }
        }
    }

    private void SetAllPrefabPosition(int size)
    {
        for (int Yvalue = 0; Yvalue < size; Yvalue++)
        {
            for (int Xvalue = 0; Xvalue < size; Xvalue++)
            {
                CPs[Xvalue, Yvalue].GetComponent<RectTransform>().anchoredPosition = PuzzleGird.GetCellPositon(Xvalue, Yvalue);
            }
        }
    }

    public void TakeScreenshot( string path )
    {
        // The capture uses this rect's sizeDelta and RGB24; the PNG is written when the capturer
        // hands back the texture.
        ScreenshotCapturer.instance.CaptureGameObject( gameObject, (transform as RectTransform).sizeDelta, TextureFormat.RGB24, false, ( Texture2D texture ) =>
         {
             var bytes = texture.EncodeToPNG();
             // Writes straight to path without creating its folder, so the folder must already
             // exist.
             File.WriteAllBytes( path, bytes );
         } );
    }
}
