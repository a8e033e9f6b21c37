/*
 * Gives a test screen of IMGUI buttons that drive AY_Notification. Init runs once in Start. On
 * each OnGUI pass the buttons register, schedule two notifications one minute ahead of the local
 * clock, and read back the open source value. That value is kept in a field so the label shows it
 * on every later frame.
 */
using UnityEngine;
using RalbeVex.Public;


public class AY_Notification_Test : MonoBehaviour
{
    private string openSource = string.Empty;

    void Start()
    {
        AY_Notification.Init();
    }

    void OnGUI()
    {
        GUILayout.BeginVertical();

        // Each button is a tenth of the screen height, recomputed on every OnGUI pass.
        if (GUILayout.Button("RegisterLocal", GUILayout.Height(Screen.height / 10)))
        {
            AY_Notification.RegisterLocal(null);
        }

        if (GUILayout.Button("AddNotification daily_puzzle", GUILayout.Height(Screen.height / 10)))
        {
            string title = "android ticker";
            string subTitle = "android daily_puzzle";
            string body = "this is daily_puzzle";
            int interval = 0;
            int repeatDays = 0;
            int hour = System.DateTime.Now.Hour;
            // One minute past now. At 23:59 this gives 60, which the check below turns into 00:00
            // by wrapping the hour modulo 24.
            int min = System.DateTime.Now.Minute + 1;
            string sourceData = "daily_puzzle";
            if (min >= 60)
            {
                hour = (hour + 1) % 24;
                min = 0;
            }
            AY_Notification.AddNotification(subTitle, body, title, body, interval, repeatDays, hour, min, false, sourceData);
        }

        if (GUILayout.Button("AddNotification normal_puzzle", GUILayout.Height(Screen.height / 10)))
        {
            string title = "android ticker";
            string subTitle = "android normal_puzzle";
            string body = "this is normal_puzzle";
            int interval = 1;
            int repeatDays = 0;
            int hour = System.DateTime.Now.Hour;
            // Same rollover as above; this request differs only by interval 1, the flag true and
            // its own texts.
            int min = System.DateTime.Now.Minute + 1;
            string sourceData = "normal_puzzle";
            if (min >= 60)
            {
                hour = (hour + 1) % 24;
                min = 0;
            }
            AY_Notification.AddNotification(subTitle, body, title, body, interval, repeatDays, hour, min, true, sourceData);
        }

        if (GUILayout.Button("get open source", GUILayout.Height(Screen.height / 10)))
        {
            openSource = AY_Notification.GetOpenSource();
        }
        GUILayout.Label("open source: " + openSource);

        GUILayout.EndVertical();
    }
}
