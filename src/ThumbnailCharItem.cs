/*
 * Holds one character cell of a level thumbnail. It sets the cell's text and font size and keeps a
 * preferred size, one by one until set, that preferredWidth and preferredHeight read back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThumbnailCharItem : MonoBehaviour
{
    [SerializeField] private Text m_CharText;
    private Vector2 _preferredSize = Vector2.one;
    public float preferredWidth
    {
        get { return _preferredSize.x; }
    }

    public float preferredHeight
    {
        get { return _preferredSize.y; }
    }

    public void SetPreferredSize( Vector2 value )
    {
        _preferredSize = value;
    }

    public void SetFontSize( int value )
    {
        m_CharText.fontSize = value;
    }

    public void SetText( string t )
    {
        m_CharText.text = t;
    }
}
