/*
 * Wraps the Facebook Unity SDK in one static class that handles login, logout, loading the profile
 * and friend lists, app request dialogs and Graph request cleanup, link sharing, canvas payment
 * and app event logging. Init starts the SDK and, if a session already exists, loads the profile
 * through CheckMeAndFriends. Most user actions go through CheckConnect, which logs in when needed,
 * fetches me and friends, and retries once after a logout when the Graph call reports an
 * OAuthException. The shared static state is the loaded profile (me, fbFriends,
 * fbInvitableFriends), a busy map read by IsBusying, and pending login and share callbacks.
 * OnSystemCall completes those pending callbacks with a synthesized result after the app resumes,
 * so a dialog whose SDK callback never comes still finishes. Internal integer results mean 0
 * success, 1 error, 2 access revoked and 3 login cancelled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System;
using Facebook.Unity;
using Facebook.MiniJSON;

using RalbeVex.Private;

namespace RalbeVex.Public
{
    /// <summary>
    /// Every member is static, so the profile, the friend maps and the pending callbacks are shared
    /// by all callers.
    /// </summary>
    public class AY_Facebook
    {
        /// <summary>
        /// Used both as the log tag and as the only key passed to SetBusyingTag, so all dialogs and
        /// logins share one busy flag.
        /// </summary>
        private const string logTag = "fb";

        // data
        public static FBFriend me;
        /// <summary>
        /// Keyed by each friend's fbId and rebuilt from scratch on every successful profile fetch.
        /// </summary>
        public static Dictionary<string, FBFriend> fbFriends;
        /// <summary>
        /// Filled only when the response carries invitable_friends, which is requested only while
        /// the has_fb_canvas parameter is not 0. Otherwise it stays an empty dictionary after an
        /// update.
        /// </summary>
        public static Dictionary<string, FBFriend> fbInvitableFriends;

        // keys
        private const string FB_USER_ID = "fb_user_id";
        /// <summary>
        /// Holds the wrapped login callback while a login is in progress. loginCallback clears it,
        /// and CheckLoginProcess fires it after a resume if it is still set.
        /// </summary>
        private static FacebookDelegate<ILoginResult> processingLoginDelegate; // try to solve there is no callback sometime
        /// <summary>
        /// Holds the wrapped share callback while a share dialog is open. shareCallback clears it,
        /// and CheckShareProcess fires it as cancelled after a resume.
        /// </summary>
        private static FacebookDelegate<IShareResult> processingShareDelegate;
        private static System.Action<bool> processingCheckConnectDelegate;
        private static System.Action<bool> processingCheckConnectDelegate2;
        private static System.Action processingDisconnectDelegate;
        private static System.Action processingDisconnectDelegate2;
        private static InitDelegate processingLoginInitDelegate;

        /// <summary>
        /// Fallback object id for the ask and send requests when the caller passes null. It is read
        /// from "appcfg" in Init, so it stays empty before Init runs.
        /// </summary>
        private static string DEFAULT_OBJECT_ID = string.Empty;

        /// <summary>
        /// The callback gets true only when the SDK is already logged in and CheckMeAndFriends
        /// returns 0. It gets false when there is no session, and it is never called before SDK
        /// init completes.
        /// </summary>
        public static void Init(System.Action<bool> callback = null)
        {
            FB.Init(delegate()
            {
                if (FB.IsLoggedIn)
                {
                    if (AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
                    {
                        // Saves the live id so later launches can still report a user id through
                        // GetUserId before any login.
                        AY_Data.SetString("sys", FB_USER_ID, AccessToken.CurrentAccessToken.UserId, true);
                    }
                    
                    // Both an ordinary error (1) and revoked access (2) map to false here. Unlike
                    // CheckConnect, this path does no logout and retry.
                    CheckMeAndFriends((int ret) => {
                        if(callback != null) callback(ret == 0);
                    });
                }
                else if (callback != null) callback(false);
                // Runs whether or not the user is logged in, and may run before the profile fetch
                // above has answered.
                FB.ActivateApp();

                // The id can come from the stored key even without a live session, so the "fid"
                // info is still sent for a previously connected user.
                string fid = GetUserId();
                if(!string.IsNullOrEmpty(fid))
                {
                    JSONNode jnUserInfo = JSONNode.Parse("{}");
                    jnUserInfo["fid"] = fid;
                    AY_GTA.SetInfo(jnUserInfo);
                }
            });

	        // Runs right after FB.Init is started, without waiting for its init callback.
	        DEFAULT_OBJECT_ID = AY_Data.GetString("appcfg", "fb_object_id", string.Empty);
            
            // Registers the resume handler, which refreshes app activation, settles stuck dialogs
            // and refreshes friends.
            RalbeVex.Private.AY_Helper.AddOnSystem(OnSystemCall);
        }

        /// <summary>
        /// Values are set to false instead of being removed, so IsBusying must look at the values
        /// rather than at the count.
        /// </summary>
        private static Dictionary<string, bool> facebookBusyingTags = new Dictionary<string, bool>();

        /// <summary>
        /// A null or empty tag is ignored. Repeated calls with the same tag just overwrite one
        /// entry.
        /// </summary>
        private static void SetBusyingTag(string tag, bool isBusying)
        {
            if (!string.IsNullOrEmpty(tag))
            {
                facebookBusyingTags[tag] = isBusying;
            }
        }

        private static void ClearBusyingTags()
        {
            facebookBusyingTags.Clear();
        }

        /// <summary>
        /// True while any tag is true. Because only logTag is ever set, this tells whether a login,
        /// share or request dialog is still waiting for its callback.
        /// </summary>
        public static bool IsBusying()
        {
            return facebookBusyingTags.ContainsValue(true);
        }

        /// <summary>
        /// Prefers the id from the live access token. Without one it falls back to the stored id,
        /// with string.Empty as the default, so callers should test with IsNullOrEmpty rather than
        /// against null.
        /// </summary>
        public static string GetUserId()
        {
            string fbUserId = null;
            if (FB.IsLoggedIn && AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
            {
                fbUserId = AccessToken.CurrentAccessToken.UserId;
            }
            if (string.IsNullOrEmpty(fbUserId))
            {
                fbUserId = AY_Data.GetString("sys", FB_USER_ID, string.Empty);
            }
            return fbUserId;
        }
        
        /// <summary>
        /// Can be true without a live SDK session, for example when only a stored id remains. Use
        /// IsConnectedAndUpdate when the profile data must be loaded.
        /// </summary>
        public static bool IsConnected()
        {
            return FB.IsLoggedIn || !string.IsNullOrEmpty(GetUserId());
        }

        /// <summary>
        /// Stricter than IsConnected: it also needs the profile and friend map loaded, which are
        /// the same two fields CheckMeAndFriends checks.
        /// </summary>
        public static bool IsConnectedAndUpdate()
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook IsConnected " + FB.IsLoggedIn);
            return FB.IsLoggedIn && me != null && fbFriends != null;
        }

        /// <summary>
        /// Goes through CheckConnect, so it logs in when needed and loads the profile and friends.
        /// On success, me and fbFriends are set before either callback runs.
        /// </summary>
        public static void Connect(System.Action<bool> callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook Connect");
            AY_GTA.TrackeventFbConnBegin();
            System.Action<bool> trackingCallback = delegate (bool isSuccess)
            {
                if (isSuccess)
                {
                    AY_GTA.TrackeventFbConnEndSucc(me.fbId, fbFriends.Count);
                }
                else
                {
                    AY_GTA.TrackeventFbConnEndFail();
                }
            };
            if (callback != null)
            {
                // Delegate combination keeps order, so the tracking delegate runs before the
                // caller's callback, which then gets the same bool.
                trackingCallback += callback;
            }
            CheckConnect(trackingCallback);
        }

        /// <summary>
        /// Logs in without fetching the profile or friends, so me and fbFriends may stay null.
        /// Tracking reports -1 as the friend count.
        /// </summary>
        public static void ConnectWithoutFriends(System.Action<bool> callback = null)
        {
            AY_GTA.TrackeventFbConnBegin();
            if (FB.IsLoggedIn)
            {
                if (callback != null) callback (true);
                AY_GTA.TrackeventFbConnEndSucc(GetUserId(), -1);
            }else
            {
                Login(delegate(ILoginResult iLoginResult) {
                    AY_DebugForAY.Log(logTag, "AY_Facebook ConnectWithoutFriends: " + iLoginResult.RawResult);
                    // A cancellation and an error are both reported as false.
                    if(!string.IsNullOrEmpty(iLoginResult.Error) || iLoginResult.Cancelled)
                    {
                        AY_DebugForAY.LogFormat(logTag, "AY_Facebook ConnectWithoutFriends: Error:{0} cancel:{1}", iLoginResult.Error, iLoginResult.Cancelled);
                        if (callback != null) callback (false);
                        AY_GTA.TrackeventFbConnEndFail();
                    }else
                    {
                        AY_DebugForAY.Log(logTag, "AY_Facebook ConnectWithoutFriends: success");
                        if (callback != null) callback (true);
                        AY_GTA.TrackeventFbConnEndSucc(GetUserId(), -1);
                    }
                });
            }
        }

        /// <summary>
        /// Runs as a coroutine on the AY_Helper instance because the completion of FB.LogOut is
        /// polled frame by frame.
        /// </summary>
        public static void DisConnect(System.Action callback = null)
        {
            RalbeVex.Private.AY_Helper.GetInstance().StartCoroutine(DisConnectEnumerator(callback));
        }

        private static IEnumerator DisConnectEnumerator(System.Action callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook DisConnect");
            AY_GTA.TrackeventFbDisconnect();

            // The local state and the stored id are cleared right away, before the SDK reports
            // logged out, so GetUserId and IsConnected return empty or false at once.
            FB.LogOut();
            AY_Data.DeleteKey("sys", FB_USER_ID, true);
            me = null;
            fbFriends = null;
            fbInvitableFriends = null;

            while(FB.IsLoggedIn) yield return 0;

            // Reached only after the loop above sees FB.IsLoggedIn become false, checking once per
            // frame. If it never becomes false, the callback never runs.
            if(callback != null) callback();
        }
        
        // FB deleted invitableFriends in API 2.0
        // FB 2.0: There are a few changes in the Unity SDK-2.0 where we need your help to provide samples that show these changes. The invitableFriends method is no longer available in the SDK. You can achieve the same effect using apprequest dialog instead. This app does the same as the deprecated method does. https://github.com/fbsamples/unity-friendpicker-sample/blob/master/scripts/AppRequestScript.cs#L152
        // so leave the arg `userids`为空, 等效于取invitableFriends
        public static void InviteFriends(string title, string message, List<string> userIds, System.Action<bool> callback = null)
        {
            // With a non-empty list the dialog is sent to those ids. With a null or empty list the
            // ids stay null and the "app_non_users" filter lets the user choose friends who don't
            // use the app yet. The busy flag stays set until the dialog's callback arrives.
            AY_DebugForAY.Log(logTag, "AY_Facebook InviteFriends userCount:" + (userIds != null ? userIds.Count : 0));
            AY_GTA.TrackeventFbInvite();

            string[] uids = null;
            List<object> filters = null;
            if (userIds != null && userIds.Count > 0)
            {
                uids = userIds.ToArray();
            }else
            {
                filters = new List<object>() { "app_non_users" };
            }

            SetBusyingTag(logTag, true);
            // Nothing in this method registers a pending delegate, so if this callback never
            // fires, the busy flag stays true.
            FB.AppRequest(message, uids, filters, null, 0, string.Empty, title, delegate (IAppRequestResult iAppRequestResult)
            {
                SetBusyingTag(logTag, false);

                // A cancellation and an error both report false.
                if (iAppRequestResult.Cancelled || !String.IsNullOrEmpty(iAppRequestResult.Error))
                {
                    AY_DebugForAY.Log(logTag, "AY_Facebook InviteFriends Error:" + iAppRequestResult.Error);   
                    if(callback != null) callback(false);
                }else
                {
                    if(callback != null) callback(true);
                }
            });
        }

        /// <summary>
        /// Logs in and loads the profile first, then opens an ASKFOR request for the given object
        /// to explicit recipients. userIds must not be null, because ToArray runs inside the
        /// connect callback.
        /// </summary>
        public static void AskForObject(string title, string message, List<string> userIds, string objectId = null, System.Action<bool> callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook AskFroObject");
            AY_GTA.TrackeventFbAsk();
            // Only null falls back to DEFAULT_OBJECT_ID. An empty string passed in is used as it
            // is.
            if (objectId == null)
            {
                objectId = DEFAULT_OBJECT_ID;
            }

            // If the connect step fails, including a cancelled login, the callback gets false and
            // no dialog opens.
            CheckConnect(delegate (bool result)
            {
                if (result)
                {
                    string[] uids = userIds.ToArray();

                    SetBusyingTag(logTag, true);
                    FB.AppRequest(message, OGActionType.ASKFOR, objectId, uids, string.Empty, title, delegate (IAppRequestResult iAppRequestResult)
                    {
                        SetBusyingTag(logTag, false);

                        if (iAppRequestResult.Cancelled || !String.IsNullOrEmpty(iAppRequestResult.Error))
                        {
                            AY_DebugForAY.Log(logTag, "AY_Facebook AskForObject Error:" + iAppRequestResult.Error);   
                            if(callback != null) callback(false);
                        }else
                        {
                            if(callback != null) callback(true);
                        }
                    });
                }else
                {
                    if(callback != null) callback(false);
                }
            }); 
        }

        /// <summary>
        /// This overload takes no recipient list. The "app_users" filter limits the picker to
        /// friends who already use the app.
        /// </summary>
        public static void AskForObject(string title, string message, string objectId = null, System.Action<bool> callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook AskFroObject");
            AY_GTA.TrackeventFbAsk();
            if (objectId == null)
            {
                objectId = DEFAULT_OBJECT_ID;
            }
            
            CheckConnect(delegate (bool result)
            {
                if (result)
                {
                    List<object> filters = new List<object>() { "app_users" };

                    SetBusyingTag(logTag, true);
                    // The arguments after the filters leave the exclude list and the recipient
                    // limit null, and pass an empty data string before the title.
                    FB.AppRequest(message, OGActionType.ASKFOR, objectId, filters, null, null, string.Empty, title, delegate (IAppRequestResult iAppRequestResult)
                    {
                        SetBusyingTag(logTag, false);

                        if (iAppRequestResult.Cancelled || !String.IsNullOrEmpty(iAppRequestResult.Error))
                        {
                            AY_DebugForAY.Log(logTag, "AY_Facebook AskForObject Error:" + iAppRequestResult.Error);   
                            if(callback != null) callback(false);
                        }else
                        {
                            if(callback != null) callback(true);
                        }
                    });
                }else
                {
                    if(callback != null) callback(false);
                }
            }); 
        }

        /// <summary>
        /// userIds is read in the log line, so it must not be null. An empty list returns false at
        /// once, with no login and no dialog.
        /// </summary>
        public static void SendObject(string title, string message, List<string> userIds, string objectId = null, System.Action<bool> callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook SendObject " + userIds.Count);
            AY_GTA.TrackeventFbSend();
            if (objectId == null)
            {
                objectId = DEFAULT_OBJECT_ID;
            }

            if (userIds.Count > 0)
            {
                CheckConnect(delegate (bool result){
                    if (result)
                    {
                        string[] uids = userIds.ToArray();

                        SetBusyingTag(logTag, true);
                        // This is the SEND form of the explicit-recipient AskForObject call above,
                        // with the same busy-flag and result handling.
                        FB.AppRequest(message, OGActionType.SEND, objectId, uids, string.Empty, title, delegate (IAppRequestResult iAppRequestResult)
                        {
                            SetBusyingTag(logTag, false);

                            if (iAppRequestResult.Cancelled || !String.IsNullOrEmpty(iAppRequestResult.Error))
                            {
                                AY_DebugForAY.Log(logTag, "AY_Facebook SendObject Error:" + iAppRequestResult.Error);   
                                if(callback != null) callback(false);
                            }else
                            {
                                if (callback != null) callback(true);
                            }
                        });
                    }else
                    {
                        if(callback != null) callback(false);
                    }
                });
            }
            else if (callback != null) callback(false);
        }

        /// <summary>
        /// Same as the ASKFOR overload without recipients, but with the SEND action. The picker is
        /// filtered to friends who use the app.
        /// </summary>
        public static void SendObject(string title, string message, string objectId = null, System.Action<bool> callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook SendObject");
            AY_GTA.TrackeventFbSend();
            if (objectId == null)
            {
                objectId = DEFAULT_OBJECT_ID;
            }

            CheckConnect(delegate (bool result){
                if (result)
                {
                    List<object> filters = new List<object>() { "app_users" };
                    
                    SetBusyingTag(logTag, true);
                    FB.AppRequest(message, OGActionType.SEND, objectId, filters, null, null, string.Empty, title, delegate (IAppRequestResult iAppRequestResult)
                    {
                        SetBusyingTag(logTag, false);

                        if (iAppRequestResult.Cancelled || !String.IsNullOrEmpty(iAppRequestResult.Error))
                        {
                            AY_DebugForAY.Log(logTag, "AY_Facebook SendObject Error:" + iAppRequestResult.Error);   
                            if(callback != null) callback(false);
                        }else
                        {
                            if(callback != null) callback(true);
                        }
                    });
                }else
                {
                    if(callback != null) callback(false);
                }
            });   
        }

        /// <summary>
        /// Returns the matching incoming requests keyed by request id, or null when the user is not
        /// logged in or the Graph call fails. The not-logged-in branch calls callback without a
        /// null check, so callers must pass one.
        /// </summary>
        public static void GetAppRequests(System.Action<Dictionary<string, object>> callback)
        {
            if (!FB.IsLoggedIn)
            {
                AY_DebugForAY.Log(logTag, "AY_Facebook GetAppRequests: not login");
                callback(null);
                return;
            }
            
            AY_DebugForAY.Log(logTag, "AY_Facebook GetAppRequests");
            // Asks for the fields that the filter below reads (application, to, action_type and
            // id), plus payload fields for the caller.
            string url = "me/apprequests?fields=id,application,to,from,data,message,action_type,object,created_time";
            FacebookDelegate<IGraphResult> originalCallback = delegate(IGraphResult iGraphResult)
            {
                if(!String.IsNullOrEmpty(iGraphResult.Error))
                {
                    AY_DebugForAY.LogError(logTag, "AY_Facebook GetAppRequests: " + iGraphResult.Error);
                    if(callback != null) callback(null);
                    return;
                }else
                {
                    AY_DebugForAY.Log(logTag, "AY_Facebook GetAppRequests: " + iGraphResult.RawResult);
                }
                Dictionary<string, object> requests = new Dictionary<string, object>();

                object datas;
                // When the response has no "data" key, the result is an empty dictionary, not
                // null.
                if(iGraphResult.ResultDictionary.TryGetValue("data", out datas))
                {
                    List<object> dataList = datas as List<object>;
    
                    foreach (object data in dataList)
                    {
                        Dictionary<string, object> dic = data as Dictionary<string, object>;
                        // Keeps only entries for this app that are addressed to the current user
                        // and whose action_type is "send" or "askfor". Each entry must carry
                        // "application" and "to" objects with an "id", or the indexer throws. The
                        // out variable is reused here to hold action_type.
                        if ((string)((Dictionary<string, object>)dic["application"])["id"] == FB.AppId 
                            && (string)((Dictionary<string, object>)dic["to"])["id"] == GetUserId() 
                            && dic.TryGetValue("action_type", out datas))
                        {
                            if ((string)datas == "send" || (string)datas == "askfor")
                            {
                                // The value is the raw entry dictionary from the Graph response,
                                // so callers read fields such as "data" or "object" from it. A
                                // repeated id would make Add throw.
                                requests.Add((string)dic["id"], data);
                            }
                        }
                    }
                }
                
                
                // Reached with an empty dictionary when no entry matches.
                if (callback != null) callback(requests);
            };

            FB.API(url, HttpMethod.GET, originalCallback, null);
        }

        /// <summary>
        /// Deletes one request with a Graph DELETE on its id. The callback gets true when the
        /// result has no error, and false at once when not logged in.
        /// </summary>
        public static void DeleteApprequest(string requestId, System.Action<bool> callback)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook DeleteApprequest requestId:" + requestId);
            if (!FB.IsLoggedIn)
            {
                if (callback != null) callback(false);
                return;
            }
            AY_DebugForAY.Log(logTag, "AY_Facebook DeleteApprequest " + requestId);

            FB.API(requestId, HttpMethod.DELETE, delegate(IGraphResult iGraphResult)
            {
                if (callback != null) callback(string.IsNullOrEmpty(iGraphResult.Error));
            }, null);
        }

        /// <summary>
        /// Deletes many requests with one Graph DELETE on a comma-joined ids query. requestIds must
        /// not be null.
        /// </summary>
        public static void DeleteApprequests(List<string> requestIds, System.Action<bool> callback)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook DeleteApprequests requestIdsCount:" + requestIds.Count);
            if (!FB.IsLoggedIn)
            {
                if (callback != null) callback(false);
                return;
            }
            AY_DebugForAY.Log(logTag, "AY_FacebookDeleteApprequest " + requestIds.Count);
            string url = "/?ids=";
            // For example, ["11","22","33"] gives "/?ids=11,22,33". An empty list leaves "/?ids="
            // with no ids.
            for (int i = 0; i < requestIds.Count; i++)
            {
                if (i > 0) url += ",";
                url += requestIds[i];
            }
            
            FB.API(url, HttpMethod.DELETE, delegate(IGraphResult iGraphResult)
            {
                if (callback != null) callback(string.IsNullOrEmpty(iGraphResult.Error));
            }, null);
        }


        /// <summary>
        /// Gets the link from AY_Share for the mode and level, then shares it with no picture and
        /// an empty title and description.
        /// </summary>
        public static void ShareNewLink(System.Action<int> callback = null, string mode = "app", int level = 0)
        {
            string link = AY_Share.GetShareLink(mode, level);
            ShareLink(link, null, string.Empty, string.Empty, callback);
        }

        /// <summary>
        /// The callback gets 0 when the share completes and 1 on cancel or error. The busy flag and
        /// mute are set before the dialog and undone in shareCallback.
        /// </summary>
        public static void ShareLink(string link, string picUrl, string title, string description, System.Action<int> callback = null)
        {
            AY_DebugForAY.Log(logTag, "AY_Facebook ShareLink");
            AY_GTA.TrackeventFbShare();
            SetBusyingTag(logTag, true);
            SetAudioMuteForiOS(true);
            FacebookDelegate<IShareResult> shareCallback;
            bool shareDone = false;
            shareCallback = delegate(IShareResult iShareResult)
            {
                // The shareDone guard lets only the first of the SDK callback and the
                // CheckShareProcess call take effect.
                if (shareDone) return;
                shareDone = true;
                SetBusyingTag(logTag, false);
                SetAudioMuteForiOS(false);
                // Clearing this stops CheckShareProcess from firing again on a later resume.
                processingShareDelegate = null;
                if(iShareResult.Cancelled || !String.IsNullOrEmpty(iShareResult.Error))
                {
                    AY_DebugForAY.Log(logTag, "AY_Facebook ShareLink Error:" + iShareResult.Error);   
                    if(callback != null) callback(1);
                }else
                {
                    if (callback != null) callback(0);
                }
            };
            // Registered before the dialog opens, so a resume while it is showing finds it
            // pending.
            processingShareDelegate = shareCallback;
            // link must be an absolute URI, or the Uri constructor throws before the dialog opens.
            // A null picUrl becomes a null picture Uri.
            FB.ShareLink(new Uri(link), title, description, picUrl == null ? null : new Uri(picUrl), shareCallback);
        }

        // It's possible app has been uninstalled, then reinstall your app. You can still access the access token, but isLoggedIn is false
        public static void CheckConnect(System.Action<bool> callback)
        {
            // Code 2 (OAuthException from the profile fetch) triggers DisConnect and then one more
            // CheckConnectInternal, whose result is final with no further retry. For example:
            // revoked access gives 2, logout clears me and the friends, the retry finds no session
            // and logs in, the fetch returns 0, and the callback gets true.
            CheckConnectInternal(delegate(int ret)
            {
                // access has been revoked
                if (ret == 2)  
                {
                    DisConnect(delegate() {
                        // do not call again the loop here
                        CheckConnectInternal(delegate(int ret2)
                        {
                            if(callback != null) callback(ret2 == 0);
                        });
                    });
                }else
                {
                    if(callback != null) callback(ret == 0);
                }
            });
        }

        // people select to pay
        public static void Purchase(string productUrl, System.Action<IPayResult> callback)
        {
            // the callback is duplicated, so use a wrapper
            FB.Canvas.Pay(productUrl, "purchaseitem", quantity:1, quantityMin:null, quantityMax:null, requestId:null, pricepointId:null, testCurrency:null, callback: delegate(IPayResult iPayResult) {
                // Forwards the SDK's payment result to the caller. A null callback is allowed and
                // simply ignored.
                if(callback != null) callback(iPayResult);
            });
        }

        public static void LogEventLevelEnd(string levelStr)
        { 
            // Logged as AchievedLevel with no value to sum. The level string goes under the
            // "fb_level" parameter.
            var parameters = new Dictionary<string, object>();       
            parameters["fb_level"] = levelStr;
            FB.LogAppEvent(
            AppEventName.AchievedLevel, 
            null,
            parameters);
        }

        /// <summary>
        /// logPurchase is the amount in the given currency. The level and item strings go in as the
        /// standard Level and NumItems parameters.
        /// </summary>
        public static void LogEventPurchase(float logPurchase, string currency, string itemStr, string levelStr)
        {
            var parameters = new Dictionary<string, object>();       
            parameters[AppEventParameterName.Level] = levelStr;
            parameters[AppEventParameterName.NumItems] = itemStr;
            FB.LogPurchase(logPurchase, currency, parameters);
        }


        // check if user is correlated
        private static void CheckConnectInternal(System.Action<int> callback)
        {
            // With a live session this uses the cached profile when loaded and fetches it
            // otherwise. Without one it logs in first, which can add the cancelled code 3.
            if (FB.IsLoggedIn)
            {
                CheckMeAndFriends(callback);
            }
            else
            {
                Login(delegate(ILoginResult iLoginResult)
                {
                    AY_DebugForAY.Log(logTag, "AY_Facebook Login: " + iLoginResult.RawResult);
                    // The error is checked before the cancelled flag, so a result with both is
                    // reported as error 1.
                    if (String.IsNullOrEmpty(iLoginResult.Error))
                    {
                        if (iLoginResult.Cancelled)
                        {
                            AY_DebugForAY.Log(logTag, "AY_Facebook Login: user cancelled");    
                            callback(3);
                        }
                        else
                        {
                            AY_DebugForAY.Log(logTag, "AY_Facebook Login Success: " + iLoginResult.RawResult);
                            CheckMeAndFriends(callback);
                        }
                    }
                    else
                    {
                        AY_DebugForAY.Log(logTag, "AY_Facebook Login Error: " + iLoginResult.RawResult);
                        if (callback != null) callback(1);
                    }
                });
            }
        }

        /// <summary>
        /// pauseStatus false is the resume case. It reactivates the app, initialising the SDK first
        /// when needed, schedules the pending login and share checks, then refreshes the profile at
        /// most once per hour.
        /// </summary>
        private static void OnSystemCall(bool pauseStatus)
        {
            if(pauseStatus == false)
            {
                if (FB.IsInitialized)
                {
                    FB.ActivateApp();
                }
                else
                {
                    FB.Init(delegate () {
                        FB.ActivateApp();
                    });
                }
                // Runs after a delay, so an SDK callback delivered on resume gets the first
                // chance. The done flags in Login and ShareLink make whichever runs second do
                // nothing.
                RalbeVex.Private.AY_Helper.PerformWithDelayRealtime(1, CheckLoginProcess, 1);
                RalbeVex.Private.AY_Helper.PerformWithDelayRealtime(1, CheckShareProcess, 1);
                
                // The stamp is written by CallUpdateMeAndFriends with DateTime.UtcNow.ToString()
                // and parsed back with DateTime.Parse. For example, a refresh 30 minutes ago gives
                // TotalHours 0.5 and returns early, while one 2 hours ago falls through to the
                // update.
                string lastUpdateStr = AY_Data.GetString("sys", "last_update_fbfriend", string.Empty);
                if (!string.IsNullOrEmpty(lastUpdateStr))
                {
                    DateTime lastUpdate = DateTime.Parse(lastUpdateStr);
                    if ((DateTime.UtcNow - lastUpdate).TotalHours < 1)
                    {
                        return;
                    }
                }
                
                if (FB.IsLoggedIn)
                {
                    // A null callback is passed, so the refresh only replaces the static profile
                    // and friend data.
                    UpdateMeAndFriends(null);
                }
            }
        }

        /// <summary>
        /// Completes a login whose callback never came. The result is marked cancelled only when
        /// the SDK is not logged in, so a login that did succeed still goes on to load the profile.
        /// </summary>
        private static void CheckLoginProcess()
        {
            if(processingLoginDelegate != null)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("cancelled", !FB.IsLoggedIn);
                LoginResult loginResult = new LoginResult(new ResultContainer(dictionary));
                processingLoginDelegate(loginResult);
            }
        }

        /// <summary>
        /// The real outcome of the share can't be known here, so it is always reported as
        /// cancelled, and the caller gets 1.
        /// </summary>
        private static void CheckShareProcess()
        {
            if(processingShareDelegate != null)
            {
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                dictionary.Add("cancelled", true);
                ShareResult shareResult = new ShareResult(new ResultContainer(dictionary));
                processingShareDelegate(shareResult);
            }
        }


        /// <summary>
        /// Fetches the profile, friends and invitable friends in one /me call, with 100x100
        /// pictures and up to 5000 of each. The callback gets 0 on success, 2 for an OAuthException
        /// and 1 for other errors.
        /// </summary>
        private static void UpdateMeAndFriends(System.Action<int> callback)
        {         
            string url = "me?fields=first_name,middle_name,last_name,name,id,picture.width(100).height(100),friends.limit(5000).fields(first_name,middle_name,last_name,name,id,picture.width(100).height(100)),invitable_friends.limit(5000).fields(first_name,middle_name,last_name,name,id,picture.width(100).height(100))";
            // When has_fb_canvas is 0, the query leaves out invitable_friends, so
            // fbInvitableFriends stays empty.
            if(AY_Data.GetInt("appparams", "has_fb_canvas", 1) == 0)
            {
                url = "me?fields=first_name,middle_name,last_name,name,id,picture.width(100).height(100),friends.limit(5000).fields(first_name,middle_name,last_name,name,id,picture.width(100).height(100))";
            }

           AY_DebugForAY.Log(logTag, "UpdateMeAndFriends:E");
           FacebookDelegate<IGraphResult> originalCallback = delegate(IGraphResult iGraphResult)
           {
               AY_DebugForAY.Log(logTag, "UpdateMeAndFriends: " + iGraphResult.RawResult);
              int ret = 1;
              if(string.IsNullOrEmpty(iGraphResult.Error))
              {
                    ret = 0;
                    // Parsing happens before the callback, so callers see me and fbFriends filled
                    // in when ret is 0.
                    CallUpdateMeAndFriends(iGraphResult);
              }else
              {
                    ret = 1;
                    // The raw error body is parsed to find error.type. Only "OAuthException"
                    // becomes 2, which drives the logout and retry in CheckConnect.
                    Dictionary<string, object> error = Json.Deserialize(iGraphResult.RawResult) as Dictionary<string, object>;
                    if(error != null && error.ContainsKey("error"))
                    {
                        Dictionary<string, object> errorCode = error["error"] as Dictionary<string, object>;
                        if(errorCode != null && errorCode.ContainsKey("type") && errorCode["type"].ToString() == "OAuthException")
                        {
                            ret = 2;
                        }
                    }
              }

              if(callback != null) callback(ret);
           };

           FB.API(url, HttpMethod.GET, originalCallback, null);
        }

        private static void CallUpdateMeAndFriends(IGraphResult iGraphResult)
        {
            // Writes the timestamp that OnSystemCall uses to limit refreshes to one per hour,
            // before any field is parsed.
            AY_Data.SetString("sys", "last_update_fbfriend", DateTime.UtcNow.ToString(), true);
            IDictionary<string, object> dic = iGraphResult.ResultDictionary;
            // me and both maps are replaced with new objects, so earlier references held by
            // callers keep the old data.
            me = new FBFriend();
            fbFriends = new Dictionary<string, FBFriend>();
            fbInvitableFriends = new Dictionary<string, FBFriend>();
            
            // Reads AccessToken.CurrentAccessToken without a null check, so a token must be
            // present when this runs.
            AY_DebugForAY.Log(logTag,"AY_Facebook CallUpdateMeAndFriends: fbId: " + AccessToken.CurrentAccessToken.UserId);
            
            // 1 me
            object locValue;
            if (dic.TryGetValue("first_name", out locValue))
            {
                me.firstName = (string)locValue;
            }
            if (dic.TryGetValue("middle_name", out locValue))
            {
                me.middleName = (string)locValue;
            }
            if (dic.TryGetValue("last_name", out locValue))
            {
                me.lastName = (string)locValue;
            }
            if (dic.TryGetValue("name", out locValue))
            {
                me.name = (string)locValue;
            }
            if (dic.TryGetValue("id", out locValue))
            {
                me.fbId = (string)locValue;
            }
            if (dic.TryGetValue("picture", out locValue))
            {
                // Pictures arrive as picture.data.url, and both levels are cast directly.
                object picObj = ((Dictionary<string,object>)locValue)["data"];
                me.picUrl = (string)((Dictionary<string,object>)picObj)["url"];
            }

            // 2 friends
            if(dic.TryGetValue("friends", out locValue))
            {
                // Only the "data" list of the response is read, so only the friends returned in
                // this response are loaded.
                List<object> listData = (List<object>)((Dictionary<string,object>)locValue)["data"];
                foreach (object friendEntry in listData)
                {
                    FBFriend friend = new FBFriend();
                    Dictionary<string, object> friendData = friendEntry as Dictionary<string, object>;
                    if (friendData.TryGetValue("first_name", out locValue))
                    {
                        friend.firstName = (string)locValue;
                    }
                    if (friendData.TryGetValue("middle_name", out locValue))
                    {
                        friend.middleName = (string)locValue;
                    }
                    if (friendData.TryGetValue("last_name", out locValue))
                    {
                        friend.lastName = (string)locValue;
                    }
                    if (friendData.TryGetValue("name", out locValue))
                    {
                        friend.name = (string)locValue;
                    }
                    if (friendData.TryGetValue("id", out locValue))
                    {
                        friend.fbId = (string)locValue;
                    }
                    if (friendData.TryGetValue("picture", out locValue))
                    {
                        object picObj = ((Dictionary<string,object>)locValue)["data"];
                        friend.picUrl = (string)((Dictionary<string,object>)picObj)["url"];
                    }
                    
                    // Each friend entry needs a non-null id that is unique in the list, because
                    // Add throws on a null or repeated key.
                    fbFriends.Add(friend.fbId, friend);
                }
            }

            // 3 invitable_friends
            if(dic.TryGetValue("invitable_friends", out locValue))
            {
                List<object> listData = (List<object>)((Dictionary<string,object>)locValue)["data"];
                foreach (object friendEntry in listData)
                {
                    FBFriend friend = new FBFriend();
                    Dictionary<string, object> friendData = friendEntry as Dictionary<string, object>;
                    if (friendData.TryGetValue("first_name", out locValue))
                    {
                        friend.firstName = (string)locValue;
                    }
                    if (friendData.TryGetValue("middle_name", out locValue))
                    {
                        friend.middleName = (string)locValue;
                    }
                    if (friendData.TryGetValue("last_name", out locValue))
                    {
                        friend.lastName = (string)locValue;
                    }
                    if (friendData.TryGetValue("name", out locValue))
                    {
                        friend.name = (string)locValue;
                    }
                    if (friendData.TryGetValue("id", out locValue))
                    {
                        friend.fbId = (string)locValue;
                    }
                    if (friendData.TryGetValue("picture", out locValue))
                    {
                        object picObj = ((Dictionary<string,object>)locValue)["data"];
                        friend.picUrl = (string)((Dictionary<string,object>)picObj)["url"];
                    }
                    
                    // Same keying rule as fbFriends: each id must be non-null and unique.
                    fbInvitableFriends.Add(friend.fbId, friend);
                }
            }
            
            // Both maps were assigned above, so these lines always take the count branch.
            if(fbFriends != null)
            {
                AY_DebugForAY.Log(logTag, "AY_Facebook CallUpdateMeAndFriends fbFriends: " + fbFriends.Count);
            }else
            {
                AY_DebugForAY.Log(logTag, "AY_Facebook CallUpdateMeAndFriends fbFriends null");
            }
            if(fbInvitableFriends != null)
            {
                AY_DebugForAY.Log(logTag, "AY_Facebook CallUpdateMeAndFriends fbInvitableFriends: " + fbInvitableFriends.Count);
            }else
            {
                AY_DebugForAY.Log(logTag, "AY_Facebook CallUpdateMeAndFriends fbInvitableFriends null");
            }
        }
        
        /// <summary>
        /// Wraps the caller's callback in a one-shot guard, records it as pending, marks busy and
        /// mutes, then requests the public_profile, email and user_friends read permissions. It
        /// runs FB.Init first when the SDK isn't initialised.
        /// </summary>
        private static void Login(FacebookDelegate<ILoginResult> callback)
        {
            bool loginDone = false;
            FacebookDelegate<ILoginResult> loginCallback = delegate(ILoginResult iLoginResult)
            {
                // Protects against a second call, from the SDK or from CheckLoginProcess after a
                // resume.
                if (loginDone) return;
                loginDone = true;
                SetAudioMuteForiOS(false);
                SetBusyingTag(logTag, false);
                processingLoginDelegate = null;
                // The id is saved whenever a token with a user id exists, even for a cancelled
                // result.
                if (AccessToken.CurrentAccessToken != null && !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.UserId))
                {
                    AY_Data.SetString("sys", FB_USER_ID, AccessToken.CurrentAccessToken.UserId, true);
                }
                if(callback != null) callback(iLoginResult);
            };
            // Registered before the SDK login starts, so a resume during the dialog can complete
            // it.
            processingLoginDelegate = loginCallback;
            SetAudioMuteForiOS(true);
            SetBusyingTag(logTag, true);
            if (FB.IsInitialized)
            {
                FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, loginCallback);
            }
            else
            {
                FB.Init(delegate()
                {
                    AY_DebugForAY.Log(logTag, "AY_Facebook Facebook init complete.");
                    FB.LogInWithReadPermissions(new List<string>() { "public_profile", "email", "user_friends" }, loginCallback);
                });
            }
        }
        
        /// <summary>
        /// Returns 0 without a network call when me and fbFriends are both loaded.
        /// fbInvitableFriends is not checked. Otherwise it fetches, and the callback gets that
        /// fetch's 0, 1 or 2.
        /// </summary>
        private static void CheckMeAndFriends(System.Action<int> callback = null)
        {
            if (me != null && fbFriends != null)
            {
                if(callback != null) callback(0);
            }else
            {
                UpdateMeAndFriends(callback);
            }
        }

        #region workaround for iOS losing audio & autorotation after facebook plugin
        /// <summary>
        /// The body is empty, so the mute and unmute calls around logins and shares do nothing.
        /// </summary>
        private static void SetAudioMuteForiOS(bool isMute)
        {
        }
        #endregion


    }
}
