/*
 * Splits a rectangle of a given size and centre anchor into xCount by yCount equal cells. It gives
 * cell-centre and corner positions by converting 0-to-1 anchors through MathUtils2D.AnchorConvert.
 */
using UnityEngine;

[System.Serializable]
public class Grid2D : MonoBehaviour
{
    [SerializeField] private Vector2 _centerAnchor;
    [SerializeField] private Vector2 _size;

    [SerializeField] private int _xCount = 1;

    private Grid2D()
    {
    }

    public Vector2 centerAnchor
    {
        get
        {
            return _centerAnchor;
        }
        set
        {
            _centerAnchor = value;
        }
    }
    public Vector2 size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
        }
    }
    public int xCount
    {
        get
        {
            return _xCount;
        }
        set
        {
            _xCount = value;
        }
    }
    /// <summary>
    /// This is the anchor width of one column. A count of 0 gives infinity rather than an error,
    /// because this is float division.
    /// </summary>
    private float xIntervalAnchor => 1f / _xCount;
    [SerializeField] private int _yCount = 1;
    public int yCount
    {
        get
        {
            return _yCount;
        }
        set
        {
            _yCount = value;
        }
    }
    private float yIntervalAnchor => 1f / _yCount;
    /// <summary>
    /// For example, size 300 by 300 with 3 by 3 cells gives 100 by 100.
    /// </summary>
    public Vector2 cellSize => new Vector2(_size.x / _xCount, _size.y / _yCount);

    public Vector2 downleft => GetCornerPosition(Position2D.DownLeft);
    public Vector2 downright => GetCornerPosition(Position2D.DownRight);
    public Vector2 upleft => GetCornerPosition(Position2D.UpLeft);
    public Vector2 upright => GetCornerPosition(Position2D.UpRight);

    /// <summary>
    /// Changes only the counts; the centre anchor and size keep their serialized values.
    /// </summary>
    public void SetGrid2D(int x, int y)
    {
        _xCount = x;
        _yCount = y;
    }

    public void SetGrid2D(Vector2 centerAnchor, Vector2 size, int x, int y)
    {
        _centerAnchor = centerAnchor;
        _size = size;
        _xCount = x;
        _yCount = y;
    }

    public Vector2 GetCellPositon(int xID, int yID)
    {
        Vector2 anchor = GetCellAnchor(xID, yID);
        return MathUtils2D.AnchorConvert(size, centerAnchor, anchor);
    }

    public Vector2 GetCornerPosition(Position2D target)
    {
        return MathUtils2D.AnchorConvert(size, centerAnchor, target);
    }

    /// <summary>
    /// Gives the anchor of a cell centre: with xCount 4, xID 1 gives 0.25 * 1.5 = 0.375. IDs are
    /// not range-checked.
    /// </summary>
    private Vector2 GetCellAnchor(int xID, int yID)
    {
        return new Vector2(xIntervalAnchor * (xID + 0.5f), yIntervalAnchor * (yID + 0.5f));
    }
}
