/*
 * Sends puzzle requests to one game server endpoint: creating a shared puzzle, fetching one by id,
 * and reporting one as passed. Each method builds a JSON object with the same device and app
 * fields (target, model, type, dash-free device id, app id and version from the appcfg store),
 * posts it as a single form field whose name selects the operation, and handles the reply in an
 * AY_Helper.NetworkHelper callback. Each outcome goes both to the caller's callback, when given,
 * and to an AY_GTA tracking event with 1 for success and 0 for failure.
 */
using RalbeVex.Private;
using SimpleJSON;
using System;
using UnityEngine;

namespace RalbeVex.Public {
    public class AY_Puzzle {
        /// <summary>
        /// logTag doubles as the JSON key under which the puzzle text is sent and read back, so
        /// changing it changes what the server sees.
        /// </summary>
        private const string logTag = "puzzle";
        private const string serverUrl = "https://game-server.example/p/";

        public static void CreatePuzzle(string puzzleJson, Action<string> callback) {
            JSONNode jsonInfo = JSONNode.Parse("{}");
            // The puzzle JSON is stored as a string value, not a nested object, so it travels as
            // text inside the outer object.
            jsonInfo[logTag] = puzzleJson;
            jsonInfo["target"].AsInt = AY_Utils.GetTargetType();
            jsonInfo["device_model"] = SystemInfo.deviceModel;
            jsonInfo["device_type"].AsInt = AY_Utils.GetDeviceType();
            jsonInfo["did"] = AY_Utils.GetDeviceId().Replace("-", string.Empty);
            jsonInfo["aid"] = AY_Data.GetString("appcfg", "aid", string.Empty);
            jsonInfo["ver"] = AY_Data.GetString("appcfg", "ver", string.Empty);
            // The word count is worked out before sending and goes only to tracking; a puzzle with
            // three entries under words is tracked as "3", and one without words as an empty
            // string.
            JSONNode puzzledata = JSONNode.Parse(puzzleJson);
            string puzzleInfo = string.Empty;
            if (puzzledata != null && puzzledata["words"] != null) {
                puzzleInfo = puzzledata["words"].Count.ToString();
            }
            int timeout = 10;
            WWWForm form = new WWWForm();
            form.AddField("createpuzzle", jsonInfo.ToString());
            AY_Helper.NetworkHelper(serverUrl, timeout, form, (www) => {
                // ret stays 1 when the request completed but failed or lacked puzzle_id, becomes 2
                // when it did not complete (logged as a timeout), and is 0 only on success; any
                // nonzero value sends null to the callback.
                int ret = 1;
                if (www.isDone) {
                    AY_DebugForAY.Log(logTag, "CreatePuzzle: " + www.text);
                    if (string.IsNullOrEmpty(www.error)) {
                        JSONNode infoNode = JSONNode.Parse(www.text);
                        if (infoNode != null && infoNode["puzzle_id"] != null) {
                            ret = 0;
                            if (callback != null) {
                                callback(infoNode["puzzle_id"].Value);
                            }
                            AY_GTA.TrackeventPuzzleCreate(infoNode["puzzle_id"].Value, 1, puzzleInfo);
                        }
                    }
                } else {
                    ret = 2;
                }
                if (ret != 0) {
                    if (www.isDone) {
                        AY_DebugForAY.Log(logTag, "CreatePuzzle error: " + www.text + " E:  " + www.error);
                    } else {
                        AY_DebugForAY.Log(logTag, "CreatePuzzle error: TIMEOUT");
                    }
                    if (callback != null) {
                        callback(null);
                    }
                    AY_GTA.TrackeventPuzzleCreate("0", 0, puzzleInfo);
                }
            });
        }

        /// <summary>
        /// The callback gets a status and the puzzle JSON text: 0 with the text on success, 1 when
        /// the server answered without result 1 or without the puzzle, and 2 on an HTTP error or an
        /// unfinished request, with null text in both failure cases.
        /// </summary>
        public static void FetchPuzzle(string puzzleId, Action<int, string> callback) {
            JSONNode jsonInfo = JSONNode.Parse("{}");
            jsonInfo["puzzle_id"] = puzzleId;
            jsonInfo["target"].AsInt = AY_Utils.GetTargetType();
            jsonInfo["device_model"] = SystemInfo.deviceModel;
            jsonInfo["device_type"].AsInt = AY_Utils.GetDeviceType();
            jsonInfo["did"] = AY_Utils.GetDeviceId().Replace("-", string.Empty);
            jsonInfo["aid"] = AY_Data.GetString("appcfg", "aid", string.Empty);
            jsonInfo["ver"] = AY_Data.GetString("appcfg", "ver", string.Empty);
            int timeout = 10;
            WWWForm form = new WWWForm();
            form.AddField("fetchpuzzle", jsonInfo.ToString());
            AY_Helper.NetworkHelper(serverUrl, timeout, form, (www) => {
                int ret = 1;
                string puzzleInfo = string.Empty;
                if (www.isDone) {
                    if (string.IsNullOrEmpty(www.error)) {
                        JSONNode infoNode = JSONNode.Parse(www.text);
                        if (infoNode != null && infoNode["result"] != null &&infoNode["result"].AsInt == 1 && infoNode[logTag] != null) {
                            ret = 0;
                            if (callback != null) {
                                // The caller receives the puzzle before the same text is parsed
                                // again for the word count sent with the tracking event.
                                callback(ret, infoNode[logTag].Value);
                            }
                            JSONNode puzzledata = JSONNode.Parse(infoNode[logTag].Value);
                            if (puzzledata != null && puzzledata["words"] != null) {
                                puzzleInfo = puzzledata["words"].Count.ToString();
                            }
                            AY_GTA.TrackeventPuzzleFetch(puzzleId, 1, puzzleInfo);
                        }
                    } else {
                        ret = 2;
                    }
                } else {
                    ret = 2;
                }
                if (ret != 0) {
                    if (www.isDone) {
                        AY_DebugForAY.Log(logTag, "FetchPuzzle error: " + www.text + " E:  " + www.error);
                    } else {
                        AY_DebugForAY.Log(logTag, "FetchPuzzle error: TIMEOUT");
                    }
                    if (callback != null) {
                        callback(ret, null);
                    }
                    AY_GTA.TrackeventPuzzleFetch(puzzleId, 0, puzzleInfo);
                }
            });
        }

        /// <summary>
        /// Uses the NetworkHelper overload without a timeout and does not test isDone, so only an
        /// empty error plus result 1 counts as passed; the optional callback gets true or false
        /// accordingly.
        /// </summary>
        public static void PassPuzzle(string puzzleId, Action<bool> callback = null) {
            JSONNode jsonInfo = JSONNode.Parse("{}");
            jsonInfo["puzzle_id"] = puzzleId;
            jsonInfo["target"].AsInt = AY_Utils.GetTargetType();
            jsonInfo["device_model"] = SystemInfo.deviceModel;
            jsonInfo["device_type"].AsInt = AY_Utils.GetDeviceType();
            jsonInfo["did"] = AY_Utils.GetDeviceId().Replace("-", string.Empty);
            jsonInfo["aid"] = AY_Data.GetString("appcfg", "aid", string.Empty);
            jsonInfo["ver"] = AY_Data.GetString("appcfg", "ver", string.Empty);
            WWWForm form = new WWWForm();
            form.AddField("passpuzzle", jsonInfo.ToString());
            AY_Helper.NetworkHelper(serverUrl, form, (www) => {
                bool ret = false;
                if (string.IsNullOrEmpty(www.error)) {
                    JSONNode infoNode = JSONNode.Parse(www.text);
                    if (infoNode != null && infoNode["result"] != null && infoNode["result"].AsInt == 1) {
                        ret = true;
                        if (callback != null) {
                            callback(true);
                        }
                        AY_GTA.TrackeventPuzzleEnd(puzzleId, 1);
                    }
                }
                if (!ret) {
                    AY_DebugForAY.Log(logTag, "PassPuzzle error: " + www.text + " E:" + www.error);
                    if (callback != null) {
                        callback(false);
                    }
                    AY_GTA.TrackeventPuzzleEnd(puzzleId, 0);
                }
            });
        }

    }

}
