/*
 * Plays a named view animation and exposes begin, update and complete events.
 */
namespace SYVORIX.UIFrame
{
    public interface IAY_ViewAnim
    {
        void Play(string animName);

        OnEffectEvent onBegin { get; }

        OnEffectEvent onComplete { get; }

        OnEffectEvent onUpdate { get; }
    }
}
