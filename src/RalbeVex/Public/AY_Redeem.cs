/*
 * Redeems a code against the game server and applies the rewards it returns. FetchRedeem posts the
 * device and app fields with the code, then ends every request with an alert dialog whose button
 * action delivers a status code to the callback, and records a tracking event. Rewards arrive as a
 * list of actions: DealRedeemAction handles the ones it knows, and those it rejects, plus any
 * named in superActions, go to AY_BaseGameApp.DealRedeemActionInter.
 */
using System.Collections.Generic;
using SimpleJSON;
using System;
using UnityEngine;
using RalbeVex.Private;

namespace RalbeVex.Public {

    public class AY_Redeem {
        private const string logTag = "redeem";
        private const string serverUrl = "https://game-server.example/r/";
        private const int connectTimeout = 8;
        /// <summary>
        /// Actions listed here run in both handlers, local and game app, instead of the game app
        /// only receiving actions the local handler rejects.
        /// </summary>
        private static List<string> superActions = new List<string>() {"super"};

        static AY_Redeem () {
        }

        public static void FetchRedeem(string redeemId, Action<int> callback = null) {
            string alertTitle = AY_LocalizationForAY.localizationInfo.RedeemErrorTitle;
            string alertMessage = AY_LocalizationForAY.localizationInfo.RedeemErrorMsgNet;
            string okLabel = AY_LocalizationForAY.localizationInfo.BtnOK;
            // Status given to the callback: 1 for an empty id, 2 when the request did not
            // complete, 3 on an HTTP error, 4 when the server's result is not 1, 0 on success; the
            // lambdas assign this captured variable, so the dialog callback sees the final value.
            int ret = 1;

            // An empty or null id shows the null-id message with no request and no tracking event;
            // the callback still runs from the dialog's button action with status 1.
            if (string.IsNullOrEmpty(redeemId)) {
                alertMessage = AY_LocalizationForAY.localizationInfo.RedeemErrorMsgNullId;
                AY_Utils.OpenAlertDialog(alertTitle, alertMessage, okLabel, () => {
                    if (callback != null) {
                        callback(ret);
                    }
                });
                return;
            }
            WWWForm form = new WWWForm();
            
            JSONNode jsonInfo = JSONNode.Parse("{}");
            jsonInfo["target"].AsInt = AY_Utils.GetTargetType();
            jsonInfo["device_model"] = SystemInfo.deviceModel;
            jsonInfo["device_type"].AsInt = AY_Utils.GetDeviceType();
            jsonInfo["did"] = AY_Utils.GetDeviceId().Replace("-",string.Empty);
            jsonInfo["aid"] = AY_Data.GetString("appcfg", "aid", string.Empty);
            jsonInfo["ver"] = AY_Data.GetString("appcfg", "ver", string.Empty);
            jsonInfo["redeem_id"] = redeemId;

            AY_DebugForAY.Log(logTag,"FetchRedeem: " + jsonInfo.ToString());
            form.AddField("fetchredeem", jsonInfo.ToString());
            AY_Helper.NetworkHelper(serverUrl, connectTimeout, form, (www) => {
                if (www.isDone) {
                    AY_DebugForAY.Log(logTag,"FetchRedeem: " + www.text);
                    if (string.IsNullOrEmpty(www.error)) {
                        JSONNode jsonMap = JSONNode.Parse(www.text);
                        if (jsonMap["result"] != null && jsonMap["result"].AsInt == 1) {
                            ret = 0;
                            alertTitle = AY_LocalizationForAY.localizationInfo.RedeemSuccessTitle;
                            alertMessage = AY_LocalizationForAY.localizationInfo.RedeemSuccessMsg;
                            if (jsonMap["redeem_data"] != null) {
                                if (jsonMap["redeem_data"]["complete_msg"] != null
                                        && !string.IsNullOrEmpty(jsonMap["redeem_data"]["complete_msg"].Value)) {
                                    alertMessage = jsonMap["redeem_data"]["complete_msg"].Value;
                                }
                                if (jsonMap["redeem_data"]["actions"] != null) {
                                    // actions is read as a string value and parsed a second time,
                                    // so the action list is expected as JSON text inside
                                    // redeem_data.
                                    JSONNode partMap = JSONNode.Parse(jsonMap["redeem_data"]["actions"].Value);
                                    if (partMap != null) {
                                        // For example, get_item is handled locally only, a name
                                        // the local handler does not know goes to the game app
                                        // only, and super goes to both.
                                        foreach (JSONNode item in partMap.Childs) {
                                            if (superActions.Contains(item["action"].Value)) {
                                                DealRedeemAction(item);
                                                AY_BaseGameApp.DealRedeemActionInter(item);
                                            } else if (!DealRedeemAction(item)) {
                                                AY_BaseGameApp.DealRedeemActionInter(item);
                                            }
                                        }
                                    }
                                }
                            }
                        } else {
                            ret = 4;
                            if (jsonMap["error_msg"] != null
                                    && !string.IsNullOrEmpty(jsonMap["error_msg"].Value)) {
                                alertMessage = jsonMap["error_msg"].Value;
                            }
                        }
                    } else {
                        ret = 3;
                    }
                } else {
                    ret = 2;
                }
                AY_Utils.OpenAlertDialog(alertTitle, alertMessage, okLabel, ()=>{
                    if (callback != null) {
                        callback(ret);
                    }
                });
                // Every request that gets a response callback reaches this line; the event records
                // 1 only for status 0.
                AY_GTA.TrackeventRedeem(redeemId, ret == 0 ? 1 : 0);
            });
        }

        /// <summary>
        /// Returns true for get_item, remove_ad and super, which the caller treats as handled, and
        /// false for a null node, a missing action or any other name. get_item returns true even
        /// when item_name or value is missing, in which case no item is given; remove_ad and super
        /// both set the persistent sys/is_removeads flag to 1 and hide the banner.
        /// </summary>
        private static bool DealRedeemAction(JSONNode actionJson) {
            bool isSuccess = false;
            if (actionJson != null && actionJson["action"] != null && actionJson["action"] != null) {
                string action = actionJson["action"].Value;
                if (action == "get_item") {
                    if (actionJson["item_name"] != null && actionJson["value"] != null) {
                        AY_ItemMgr.ReceiveItem(actionJson["item_name"].Value, actionJson["value"].AsInt);
                    }
                    isSuccess = true;
                } else if (action == "remove_ad") {
                    if (AY_Data.GetInt("sys", "is_removeads", 0) != 1) {
                        AY_Data.SetInt("sys", "is_removeads", 1);
                    }
                    AY_AdsUtils.HideADBanner();
                    isSuccess = true;
                } else if (action == "super") {
                    if (AY_Data.GetInt("sys", "is_removeads", 0) != 1) {
                        AY_Data.SetInt("sys", "is_removeads", 1);
                    }
                    AY_AdsUtils.HideADBanner();
                    isSuccess = true;
                }
            }
            return isSuccess;
        }

    }

}
