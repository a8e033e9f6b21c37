// Stand-in for the BlurBehind image effect: nothing is rendered, so setting and resetting its viewport change nothing.
public static class BlurBehind
{
    public static void SetViewport() { }

    public static void ResetViewport() { }
}
