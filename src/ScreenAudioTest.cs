/*
 * Test screen that drives the audio manager from immediate-mode GUI. Buttons play, stop, pause and
 * resume background music or play and stop a sound. Sliders and a toggle write volume and mute
 * back on every GUI pass. Pressing Back hides the controls during the transition, and OnInit shows
 * them again when the screen is reused.
 */
using RalbeVex.Public;
using SYVORIX.UIFrame;
using UnityEngine;

public class ScreenAudioTest : AY_ScreenView
{
    private bool mute = false;
    private bool drawgui = true;
    private float musicVolume = 0.5f;
    private float soundVolume = 1f;

    public override void OnInit()
    {
        base.OnInit();
        // The audio manager is initialized again on every OnInit.
        AY_AudioMgr.Init();
        drawgui = true;
    }

    void OnGUI()
    {
        if (drawgui)
        {
            if (GUILayout.Button("Back"))
            {
                viewManager.GotoScreen("ScreenSimple", AY_Tween.Hash("name", SCREEN_BACK));
                drawgui = false;
            }
            GUILayout.Space(20);
            if (GUILayout.Button("Play music"))
            {
                AY_AudioMgr.PlayMusic("bg", true);
            }
            if (GUILayout.Button("Stop music"))
            {
                AY_AudioMgr.StopMusic();
            }
            if (GUILayout.Button("Pause music"))
            {
                AY_AudioMgr.PauseMusic();
            }
            if (GUILayout.Button("Resume music"))
            {
                AY_AudioMgr.ResumeMusic();
            }

            musicVolume = GUILayout.HorizontalSlider(musicVolume, 0.0f, 1.0f);
            GUILayout.Label("Music Volueme is " + (int)(musicVolume * 100) + "%");
            // This is written on every GUI event, so while the screen shows, the slider overrides
            // any music volume set elsewhere. The label truncates: 0.567 displays as 56%.
            AY_AudioMgr.musicVolume = musicVolume;

            GUILayout.Space(10);

            if (GUILayout.Button("Play sound"))
            {
                AY_AudioMgr.PlaySound("winner");
            }
            if (GUILayout.Button("Stop sound"))
            {
                AY_AudioMgr.StopSound();
            }
            soundVolume = GUILayout.HorizontalSlider(soundVolume, 0.0f, 1.0f);
            GUILayout.Label("Sound Volueme is " + (int)(soundVolume * 100) + "%");
            AY_AudioMgr.soundVolume = soundVolume;
            GUILayout.Space(10);
            mute = GUILayout.Toggle(mute, "Mute");
            // The toggle sets only the sound mute; music mute is left as it is.
            AY_AudioMgr.soundMute = mute;
        }
    }
}
