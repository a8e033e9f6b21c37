/// <summary>
/// Nine positions on a 3×3 grid, bottom row first, each row left to right.
/// </summary>
public enum Position2D
{
    DownLeft,
    DownMiddle,
    DownRight,
    MiddleLeft,
    Middle,
    MiddleRight,
    UpLeft,
    UpMiddle,
    UpRight
}
