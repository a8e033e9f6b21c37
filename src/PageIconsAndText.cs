/*
 * Scene data for the tutorial scroller: page icons, their on/off sprites, the title and body
 * texts, and the key prefix for their localized strings.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageIconsAndText : MonoBehaviour {

    public enum TeachType
    {
        Teach=0,
        Stuck=1,
        Swipe=2
    }

    public string TextTpye;
    public Image[] PageIcon;
    public Sprite PageIconOn;
    public Sprite PageIconOff;
    public Text Title;
    public Text Contenet;
    public TeachType Type;

    public Image[] ContentImages = new Image[0];
}
