/*
 * One puzzle letter cell. Set shows the character on a natively sized background at the given font
 * size, or hides the cell when the character is "-".
 */
using UnityEngine;
using UnityEngine.UI;

public class U_CreatePuzzle : MonoBehaviour
{
	public CharVector2 position;
	public Image image;
	public Text characterText;

	public string character { get {return characterText.text;} }

    public void Set(int size,string character,Sprite bottomImage,int fontSize)
    {    
		// The text is set even for hidden cells, so character still returns "-" for them.
		this.characterText.text = character;

		if (character == "-")
		{	
			Close();
		}
		else
		{
			image.sprite = bottomImage;
			image.SetNativeSize ();
			characterText.fontSize = fontSize;
			Open();
		}
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Open()
    {
        this.gameObject.SetActive(true);
    }
}
