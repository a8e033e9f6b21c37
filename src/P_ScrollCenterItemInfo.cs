/*
 * Marks a scroller page. The object's name must be its integer index, and CenterX is the content x
 * that centres the page.
 */
using UnityEngine;
using UnityEngine.UI;

public class P_ScrollCenterItemInfo : MonoBehaviour
{
    public int Index
    {
        get
        {
            return int.Parse(this.gameObject.name);
        }
    }
    public float CenterX
    {
        get
        {
            return -this.GetComponent<RectTransform>().localPosition.x;
        }
    }
}
