using UnityEngine;
using SimpleJSON;
using RalbeVex.Public;

namespace RalbeVex.Private
{
    /// <summary>
    /// Sends the analytics events that AY_GTA builds to the game's server. Every event waits in a
    /// queue (kept in the file gta_upload.jsn) until a post of it succeeds: one POST to
    /// https://backend.example/g/ with the form field "events", a JSON array of
    /// { "b": base params, "e": event params }. What fails stays queued and goes with the next try
    /// (the next event, or the next start).
    /// </summary>
    public class AY_GTA_Uploader
    {
        private const string logTag = "gta";
        private const string serverUrl = "https://backend.example/g/";
        private const string queueFileName = "gta_upload.jsn";

        private static JSONNode eventQueue;
        private static bool isSending = false;

        public static void Init()
        {
            eventQueue = AY_Utils.GetJsonArray(AY_File.ReadFromFile(queueFileName), true);
            isSending = false;
            SendQueue();
        }

        public static void UploadEvent(JSONNode baseParams, JSONNode eventParams)
        {
            if (eventQueue == null) {
                Init();
            }
            JSONNode item = JSONNode.Parse("{}");
            item["b"] = baseParams;
            item["e"] = eventParams;
            eventQueue.Add(item);
            SaveQueue();
            SendQueue();
        }

        private static void SendQueue()
        {
            if (isSending || eventQueue.Count == 0) {
                return;
            }
            isSending = true;
            int sendCount = eventQueue.Count;
            WWWForm form = new WWWForm();
            form.AddField("events", eventQueue.ToString());
            AY_Helper.NetworkHelper(serverUrl, form, (www) => {
                isSending = false;
                if (!www.isDone || !string.IsNullOrEmpty(www.error)) {
                    AY_DebugForAY.LogError(logTag, "UploadEvent failed, " + eventQueue.Count + " events kept: " + (www.isDone ? www.error : "timeout"));
                    return;
                }
                JSONNode rest = JSONNode.Parse("[]");
                for (int i = sendCount; i < eventQueue.Count; i++) {
                    rest.Add(eventQueue[i]);
                }
                eventQueue = rest;
                SaveQueue();
                SendQueue();
            });
        }

        private static void SaveQueue()
        {
            AY_File.WriteToFile(queueFileName, eventQueue.ToString());
        }
    }
}
