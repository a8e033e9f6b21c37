/*
 * Contract for an object that plays an animation chosen by name.
 */
namespace SYVORIX.UIFrame
{
    public interface IAY_AnimClip
    {
        void Play(string animName);
    }
}
