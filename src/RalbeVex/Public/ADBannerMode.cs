/*
 * Banner visibility request; careLess is the zero default.
 */
namespace RalbeVex.Public
{
    public enum ADBannerMode
    {
        careLess,
        show,
        hide
    }
}
