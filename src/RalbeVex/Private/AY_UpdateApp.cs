using UnityEngine;
using SimpleJSON;
using RalbeVex.Public;

namespace RalbeVex.Private
{
    /// <summary>
    /// The server's update prompt, the "update" node of the session response:
    /// { "ver": latest version code, "title": ..., "msg": ..., "url": store link (default: the
    /// rate link), "force": 1 for no "later" button }. It shows only when "ver" is above this
    /// build's appcfg ver; OK opens the link.
    /// </summary>
    public class AY_UpdateApp
    {
        private const string logTag = "update";

        public static void ShowUpdate(JSONNode updateNode)
        {
            if (updateNode == null || updateNode["ver"] == null) {
                return;
            }
            int newVersion = updateNode["ver"].AsInt;
            int curVersion = AY_Data.GetInt("appcfg", "ver");
            if (newVersion <= curVersion) {
                return;
            }

            string title = updateNode["title"].Value;
            if (string.IsNullOrEmpty(title)) {
                title = AY_Data.GetString("appcfg", "target_display_name");
            }
            string message = updateNode["msg"].Value;
            string url = updateNode["url"].Value;
            if (string.IsNullOrEmpty(url)) {
                url = AY_RalbeVex.GetRateLink();
            }
            string okLabel = AY_LocalizationForAY.localizationInfo.BtnOK;
            string cancelLabel = AY_LocalizationForAY.localizationInfo.BtnCancel;

            AY_DebugForAY.LogFormat(logTag, "ShowUpdate {0} -> {1}: {2}", curVersion, newVersion, url);
            if (updateNode["force"] != null && updateNode["force"].AsInt == 1) {
                AY_Utils.OpenAlertDialog(title, message, okLabel, () => {
                    Application.OpenURL(url);
                });
            } else {
                AY_Utils.OpenAlertDialog(title, message, okLabel, cancelLabel, () => {
                    Application.OpenURL(url);
                }, null);
            }
        }
    }
}
