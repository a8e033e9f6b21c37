/*
 * Callback types: one takes no arguments and one takes the event object.
 */
namespace RalbeVex.Public
{
    public delegate void AY_EmptyHandler();

    public delegate void AY_EventHandler(AY_Event evt);
}
