/*
 * Sends form-encoded requests to a backend through AY_Helper.NetworkHelper and passes the
 * responses to callbacks. RequestSend posts the device and app form built by GetBaseParam.
 * sendingFlag keeps one such request in flight at a time, DoRequestFailed schedules a retry whose
 * delay doubles through RequestDelaySend, and DoRequestSuccess hands the body to the handler
 * stored by Init. The remaining methods read and write named per-user values on a shared endpoint
 * using "fbu", "n", "v" and "a" fields. The leaderboard methods merge the fetched friend scores
 * with the local player's score into a list sorted from highest to lowest.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using RalbeVex.Private;
using System;
using System.Text;

namespace RalbeVex.Public
{

    public class AY_Api
    {
        private const string logTag = "api";

        /// <summary>
        /// Handler set by Init that receives the raw body of each successful RequestSend; when it
        /// is null the response is only logged.
        /// </summary>
        private static Action<string> doResponseCallback;
        /// <summary>
        /// True while a RequestSend is pending; both DoRequestSuccess and DoRequestFailed clear it,
        /// so the next scheduled send is accepted.
        /// </summary>
        private static bool sendingFlag = false;
        /// <summary>
        /// Consecutive RequestSend failures; used as the exponent of the retry delay and reset to
        /// zero on success.
        /// </summary>
        private static int requestFailedCount;

        /// <summary>
        /// Resets the pending flag and replaces the response handler, so calling it again discards
        /// the previous handler.
        /// </summary>
        public static void Init(Action<string> callback = null)
        {
            sendingFlag = false;
            doResponseCallback = callback;
        }

        public static void RequestSend()
        {
            // A call made while a request is pending returns at once, which keeps at most one
            // base-parameter request running.
            if (sendingFlag)
                return;

            sendingFlag = true;

            string url = "https://backend.example/a/";
            WWWForm form = GetBaseParam();
            AY_DebugForAY.Log("ay", "RequestSend" + Encoding.UTF8.GetString(form.data));
            AY_Helper.NetworkHelper(url, 10, form, (www) =>
            {
                // An unfinished request is logged as a timeout and an error string as a server
                // failure; both go to DoRequestFailed, which schedules the next attempt instead of
                // calling the handler.
                if(!www.isDone || !string.IsNullOrEmpty(www.error))
                {
                    if (!www.isDone)
                        AY_DebugForAY.LogError("ay", "RequestSend timeout.");
                    else
                        AY_DebugForAY.LogError("ay", "RequestSend failed. Response error:\n" + www.error);
                    DoRequestFailed();
                    return;
                }

                AY_DebugForAY.Log("ay", "RequestSend: Success.");
                DoRequestSuccess(www.text);
            });
        }

        /// <summary>
        /// Ids and field names are each joined with commas into a single field, e.g. ids ["1","2"]
        /// and fields ["a","b"] send fbu=1,2 and n=a,b. On failure the callback receives null, so
        /// callers must accept a null result.
        /// </summary>
        public static void GetFBData(List<string> fbIds, List<string> fields, System.Action<string> callback)
        {
            string url = "https://backend.example/fb2/";
            WWWForm wwwForm = new WWWForm();
            string users = string.Join(",", fbIds.ToArray());
            string names = string.Join(",", fields.ToArray());
            wwwForm.AddField("fbu", users);
            wwwForm.AddField("n", names);
            wwwForm.AddField("aid", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("a", "get");
            int retry = 5;
            AY_Helper.NetworkHelper(url, retry, wwwForm, (www) =>
            {
                if (!www.isDone || !string.IsNullOrEmpty(www.error))
                {
                    // The error text is logged only when the request finished; an unfinished
                    // request logs an empty error.
                    AY_DebugForAY.LogErrorFormat(logTag, "GetFBData failed. isDone:{0} error:{1}", www.isDone.ToString(), www.isDone? www.error : string.Empty);
                    callback(null);
                    return;
                }

                AY_DebugForAY.Log(logTag, "GetFBData: " + www.text);
                callback(www.text);
            });
        }

        /// <summary>
        /// Same request as GetFBData for a single id, with n set to "*" to ask for every stored
        /// field.
        /// </summary>
        public static void GetAllFBData(string fbId, Action<string> callback)
        {
            string url = "https://backend.example/fb2/";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("fbu", fbId);
            wwwForm.AddField("aid", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("n", "*");
            wwwForm.AddField("a", "get");
            int retry = 5;
            AY_Helper.NetworkHelper(url, retry, wwwForm, (www) =>
            {
                if (!www.isDone || !string.IsNullOrEmpty(www.error))
                {
                    AY_DebugForAY.LogErrorFormat(logTag, "GetAllFBData failed. isDone:{0} error:{1}", www.isDone.ToString(), www.isDone ? www.error : string.Empty);
                    callback(null);
                    return;
                }

                AY_DebugForAY.Log(logTag, "GetAllFBData: " + www.text);
                callback(www.text);
            });
        }

        /// <summary>
        /// Each pair gets numbered name and value fields so the server can match them: the first
        /// goes as n/v and later ones as n1/v1, n2/v2 and so on. For example {score:10, lvl:3}
        /// sends n=score v=10 n1=lvl v1=3, and the dictionary's enumeration order decides which
        /// pair gets which suffix.
        /// </summary>
        public static void SetFBData(string fbId, Dictionary<string, string> values, string syncTag = "levelend", string syncData = "")
        {
            AY_DebugForAY.Log(logTag, "SetFBData " + fbId);
            
            string url = "https://backend.example/fb2/";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("fbu", fbId);
            wwwForm.AddField("aid", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("a", "set");
            int i = 0;
            foreach (KeyValuePair<string, string> pair in values)
            {
                if(i == 0)
                {
                    wwwForm.AddField("n", pair.Key);
                    wwwForm.AddField("v", pair.Value);
                }
                else
                {
                    wwwForm.AddField("n" + i.ToString(), pair.Key);
                    wwwForm.AddField("v" + i.ToString(), pair.Value);
                }
                i++;
            }

            // The sync begin event is tracked before sending, and the callback always tracks the
            // matching end event with 1 for success or 0 for an error.
            AY_GTA.TrackeventSyncUpBegin(syncTag, syncData);
            AY_Helper.NetworkHelper(url, wwwForm, delegate (WWW www)
            {
                AY_DebugForAY.Log(logTag, "SetFBData: " + www.text);
                if (!string.IsNullOrEmpty(www.error))
                {
                    AY_DebugForAY.LogError(logTag, "SetFBData failed. Response code: " + www.error);
                    AY_GTA.TrackeventSyncUpEnd(syncTag, syncData, 0);
                    return;
                }

                AY_DebugForAY.Log(logTag, "SetFBData: " + www.text);
                AY_GTA.TrackeventSyncUpEnd(syncTag, syncData, 1);
            });
        }

        /// <summary>
        /// Uses the same numbered n/v scheme as SetFBData with integer values, and adds a t or tN
        /// field set to "large" for every pair, e.g. n=a v=5 t=large n1=b v1=7 t1=large.
        /// </summary>
        public static void SetLargeFBData(string fbId, Dictionary<string, int> values, string syncTag = "levelend", string syncData = "")
        {
            string url = "https://backend.example/fb2/";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("fbu", fbId);
            wwwForm.AddField("aid", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("a", "set");
            int i = 0;
            foreach (KeyValuePair<string, int> pair in values)
            {
                if (i == 0)
                {
                    wwwForm.AddField("n", pair.Key);
                    wwwForm.AddField("v", pair.Value);
                    wwwForm.AddField("t", "large");
                }
                else
                {
                    wwwForm.AddField("n" + i.ToString(), pair.Key);
                    wwwForm.AddField("v" + i.ToString(), pair.Value);
                    wwwForm.AddField("t" + i.ToString(), "large");
                }
                i++;
            }
            AY_DebugForAY.Log(logTag, "SetLargeFBData\n" + Encoding.UTF8.GetString(wwwForm.data));
            AY_GTA.TrackeventSyncUpBegin(syncTag, syncData);
            AY_Helper.NetworkHelper(url, wwwForm, delegate (WWW www)
            {
                if (!string.IsNullOrEmpty(www.error))
                {
                    AY_DebugForAY.LogError(logTag, "SetLargeFBData failed. Response code: " + www.error);
                    AY_GTA.TrackeventSyncUpEnd(syncTag, syncData, 0);
                    return;
                }

                AY_DebugForAY.Log(logTag, "SetLargeFBData: " + www.text);
                AY_GTA.TrackeventSyncUpEnd(syncTag, syncData, 1);
            });
        }

        /// <summary>
        /// Asks for the given key for every friend id plus the player's own id in one request. When
        /// the social login is not connected it returns without invoking the callback.
        /// </summary>
        public static void GetLeaderBoards(string key, Action<List<FBFriend>> callback, bool addZero = true)
        {
            if (!AY_Facebook.IsConnected())
                return;
            
            AY_DebugForAY.Log(logTag, "GetLeaderBoards: " + key);
            List<FBFriend> fbFriends = new List<FBFriend>();
            string userIdsStr = string.Join(",", AY_Facebook.fbFriends.Keys.ToArray());
            // The own id is appended after the friend ids, so with no friends the list is ","
            // followed by the own id.
            userIdsStr = userIdsStr + "," + AY_Facebook.me.fbId;
            string url = "https://backend.example/fb2/";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("fbu", userIdsStr);
            wwwForm.AddField("aid", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("n", key);
            wwwForm.AddField("a", "get");
            AY_DebugForAY.Log(logTag, "GetLeaderBoards\n" + Encoding.UTF8.GetString(wwwForm.data));
            AY_Helper.NetworkHelper(url, wwwForm, delegate (WWW www)
            {
                AY_DebugForAY.Log(logTag, "GetLeaderBoards: " + www.text);
                if (!string.IsNullOrEmpty(www.error))
                {
                    AY_DebugForAY.Log(logTag, "GetLeaderBoards: " + www.error);
                    if (callback != null)
                        callback.Invoke(null);
                    return;
                }

                AY_DebugForAY.Log(logTag, "AY_Api GetLeaderBoards: " + www.text);
                // The score stored locally under "apprecorder" acts as a floor; a server score
                // replaces it only when it is larger.
                int myScore = AY_Data.GetInt("apprecorder", key, 0);
                AY_DebugForAY.Log(logTag, "AY_Api my local score: " + myScore);
                var node = SimpleJSON.JSONNode.Parse(www.text);
                // The response object is keyed by user id, and each entry maps the requested key
                // to its value.
                if(node["response"] != null && node["response"].Keys.Count() > 0)
                {
                    foreach (string uid in node["response"].Keys)
                    {
                        int intResult = 0;
                        if (uid == AY_Facebook.me.fbId)
                        {
                            int.TryParse(node["response"][uid][key].Value, out intResult);
                            AY_DebugForAY.Log(logTag, "AY_Api my server score: " + intResult);
                            if (intResult > myScore)
                                myScore = intResult;
                        }
                        else
                        {
                            // Friend objects come from the shared AY_Facebook.fbFriends
                            // dictionary, so their property maps are cleared and left holding only
                            // this key. The returned list holds those same instances.
                            FBFriend fbFriend = AY_Facebook.fbFriends[uid];
                            fbFriend.property.Clear();
                            fbFriend.property.Add(key, node["response"][uid][key].Value);
                            int.TryParse(fbFriend.property[key], out intResult);
                            // With addZero false, friends whose value does not parse to a positive
                            // number are left out.
                            if (addZero || intResult > 0)
                                fbFriends.Add(fbFriend);
                        }
                    }
                }

                // The player's own entry is rebuilt from the merged score and added even when the
                // server returned nothing for the own id.
                AY_Facebook.me.property.Clear();
                AY_Facebook.me.property.Add(key, myScore.ToString());
                if (addZero || myScore > 0)
                    fbFriends.Add(AY_Facebook.me);

                if (fbFriends.Count > 0)
                {
                    // Sorts by parsed score, highest first, and treats unparsable values as 0;
                    // scores "5", "12" and "x" end up ordered 12, 5, x.
                    fbFriends.Sort(delegate (FBFriend x, FBFriend y)
                    {
                        int ix = 0;
                        int iy = 0;
                        int.TryParse(x.property[key], out ix);
                        int.TryParse(y.property[key], out iy);
                        return iy.CompareTo(ix);
                    });
                }

                if (callback != null)
                    callback.Invoke(fbFriends);
            });
        }

        /// <summary>
        /// Works like GetLeaderBoards, but sends d=1, also copies a "&lt;key&gt;_dt" time value for
        /// each friend, and takes the local floor score from localrecord rather than from stored
        /// data.
        /// </summary>
        public static void GetNewLeaderBoards(string key, Action<List<FBFriend>> callback, bool addZero = true, int localrecord=0)
        {
            if (!AY_Facebook.IsConnected())
                return;

            AY_DebugForAY.Log(logTag, "GetNewLeaderBoards: " + key);
            List<FBFriend> fbFriends = new List<FBFriend>();
            // For key "stars" this gives "stars_dt".
            string timeKey = string.Format("{0}_dt", key);
            string userIdsStr = string.Join(",", AY_Facebook.fbFriends.Keys.ToArray());
            userIdsStr = userIdsStr + "," + AY_Facebook.me.fbId;
            AY_DebugForAY.Log(logTag, "GetNewLeaderBoards userIdsStr: " + userIdsStr +" key: "+key);
            string url = "https://backend.example/fb2/";
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("fbu", userIdsStr);
            wwwForm.AddField("aid", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("n", key);
            wwwForm.AddField("d", 1);
            wwwForm.AddField("a", "get");
            AY_Helper.NetworkHelper(url, wwwForm, delegate (WWW www)
            {
                AY_DebugForAY.Log(logTag, "GetNewLeaderBoards: " + www.text);
                if (!string.IsNullOrEmpty(www.error))
                {
                    AY_DebugForAY.LogError(logTag, "GetNewLeaderBoards: " + www.error);
                    if (callback != null)
                        callback.Invoke(null);
                    return;
                }

                AY_DebugForAY.Log(logTag, "AY_Api GetNewLeaderBoards: " + www.text);
                int myScore = localrecord;
                AY_DebugForAY.Log(logTag, "AY_Api my local score: " + myScore);
                var node = SimpleJSON.JSONNode.Parse(www.text);
                if (node["response"] != null && node["response"].Keys.Count() > 0)
                {
                    foreach (string uid in node["response"].Keys)
                    {
                        int intResult = 0;
                        if (uid == AY_Facebook.me.fbId)
                        {
                            int.TryParse(node["response"][uid][key].Value, out intResult);
                            AY_DebugForAY.Log(logTag, "AY_Api my server score: " + intResult);
                            if (intResult > myScore)
                                myScore = intResult;
                        }
                        else
                        {
                            FBFriend fbFriend = AY_Facebook.fbFriends[uid];
                            fbFriend.property.Clear();
                            fbFriend.property.Add(key, node["response"][uid][key].Value);
                            fbFriend.property.Add(timeKey,node["response"][uid][timeKey].Value);
                            int.TryParse(fbFriend.property[key], out intResult);
                            if (addZero || intResult > 0)
                                fbFriends.Add(fbFriend);
                        }
                    }
                }
                AY_Facebook.me.property.Clear();
                AY_Facebook.me.property.Add(key, myScore.ToString());
                // The own time value is the current UTC seconds from AY_Utils.GetUtcDtSec, not a
                // value from the server.
                AY_Facebook.me.property.Add(timeKey, AY_Utils.GetUtcDtSec().ToString());
                if (addZero || myScore > 0)
                    fbFriends.Add(AY_Facebook.me);

                if (fbFriends.Count > 0)
                {
                    fbFriends.Sort(delegate (FBFriend x, FBFriend y) {
                        int ix = 0;
                        int iy = 0;
                        int ti = 0;
                        int tj = 0;
                        int.TryParse(x.property[key], out ix);
                        int.TryParse(y.property[key], out iy);
                        int.TryParse(x.property[timeKey], out ti);
                        int.TryParse(y.property[timeKey], out tj);
                        // Equal scores are ordered by time value, larger first; two scores of 10
                        // with times 100 and 200 put the 200 entry first.
                        if (ix == iy)
                        {
                            return tj.CompareTo(ti);
                        }
                        
                        return iy.CompareTo(ix);
                    });
                }

                if (callback != null)
                    callback.Invoke(fbFriends);
            });
        }

        /// <summary>
        /// Builds the RequestSend form from app id, version, device id, target, device and
        /// orientation types, model and language. It also sends the stored int
        /// "timestamp_&lt;ver&gt;" from appparams, which AY_RalbeVex.DoResponse writes, and sends
        /// the remaining counters as 0.
        /// </summary>
        private static WWWForm GetBaseParam()
        {
            WWWForm wwwForm = new WWWForm();
            wwwForm.AddField("a", AY_Data.GetString("appcfg", "aid"));
            wwwForm.AddField("v", AY_Data.GetString("appcfg", "ver"));
            wwwForm.AddField("av", 100);
            wwwForm.AddField("d", AY_Utils.GetDeviceId());
            wwwForm.AddField("t", AY_Utils.GetTargetType());
            wwwForm.AddField("dv", AY_Utils.GetDeviceType());
            wwwForm.AddField("ot", AY_Utils.GetOrientationType());
            wwwForm.AddField("m", SystemInfo.deviceModel);
            wwwForm.AddField("ln", AY_Utils.GetLanguage());
            wwwForm.AddField("ai", AY_Data.GetInt("appparams", "timestamp_" + AY_Data.GetString("appcfg", "ver")));
            wwwForm.AddField("ps", 0);
            wwwForm.AddField("ml", 0);
            wwwForm.AddField("lc", 0);
            wwwForm.AddField("lb", 0);
            wwwForm.AddField("pc", 0);
            wwwForm.AddField("pa", 0);
            wwwForm.AddField("ss", 0);
            return wwwForm;
        }

        /// <summary>
        /// The count is incremented before the delay is computed, so the first failure waits 10*2^1
        /// = 20 s, the second 40 s and the third 80 s, doubling for as long as failures continue.
        /// </summary>
        private static void DoRequestFailed()
        {
            sendingFlag = false;
            requestFailedCount++;
            RequestDelaySend(10f * Mathf.Pow(2f, requestFailedCount));
        }

        /// <summary>
        /// The flag and count are cleared before the handler runs, so a handler that calls
        /// RequestSend again is not rejected.
        /// </summary>
        private static void DoRequestSuccess(string response)
        {
            sendingFlag = false;
            requestFailedCount = 0;
            if (doResponseCallback != null)
                doResponseCallback(response);
        }

        /// <summary>
        /// Schedules RequestSend after the given seconds; if a request is still pending when it
        /// fires, that call is ignored because of sendingFlag.
        /// </summary>
        public static void RequestDelaySend(float time = 2f)
        {
            AY_Helper.PerformWithDelay(time, RequestSend);
        }

    }
}
