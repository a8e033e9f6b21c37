/*
 * Exposes the screen scale from the shared native info client.
 */
namespace RalbeVex.Public
{
    public class AY_NativeInfo {

        public static float GetScreenScale()
        {
            return AY_NativeInfoClient.Instance.GetScreenScale();
        }
    }
}
