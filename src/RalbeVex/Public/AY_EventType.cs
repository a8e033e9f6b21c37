/*
 * Music mute, sound mute and volume change events, visible only inside this assembly.
 */
namespace RalbeVex.Public
{
    internal enum AY_EventType
    {
        MusicMuteChange,
        SoundMuteChange,
        VolumeChange
    }
}
