/// <summary>
/// Pointer event kinds plus two custom slots, numbered from 0 in declaration order.
/// </summary>
public enum P_EventType
{
    OnClick,
    OnDown,
    OnUp,
    OnEnter,
    OnExit,
    CustomEventA,
    CustomEventB
}
