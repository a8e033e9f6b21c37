/*
 * Internal contract for a native source that reports the screen scale.
 */
namespace RalbeVex.Public
{
    internal interface IAY_NativeInfoClient
    {
        float GetScreenScale();
    }
}
