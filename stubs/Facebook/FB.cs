// Stand-in for the Facebook SDK (Facebook.Unity): a local sign-in from FB_USER_ID/FB_USER_NAME/FB_FRIENDS/FB_INVITABLE_FRIENDS, Graph answers from them, app events kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod { GET, DELETE }
    public enum OGActionType { SEND, ASKFOR }

    public static class AppEventName
    {
        public const string AchievedLevel = "fb_mobile_level_achieved";
    }

    public static class AppEventParameterName
    {
        public const string Level = "fb_level";
        public const string NumItems = "fb_num_items";
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }
        public string UserId { get; internal set; }
    }

    public interface IResult
    {
        bool Cancelled { get; }
        string Error { get; }
        string RawResult { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }
    public interface ILoginResult : IResult { }
    public interface IShareResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IPayResult : IResult { }

    /// <summary>A result's dictionary and its JSON text; the keys "cancelled" and "error" give Cancelled and Error.</summary>
    public class ResultContainer
    {
        internal readonly Dictionary<string, object> Dictionary;
        internal readonly string RawResult;

        public ResultContainer(Dictionary<string, object> dictionary)
        {
            Dictionary = dictionary;
            RawResult = JsonSerializer.Serialize(dictionary);
        }
    }

    public class ResultBase : IGraphResult, IAppRequestResult, IPayResult
    {
        internal ResultBase(ResultContainer container)
        {
            ResultDictionary = container.Dictionary;
            RawResult = container.RawResult;
            Cancelled = container.Dictionary.TryGetValue("cancelled", out object c) && c is bool b && b;
            if (container.Dictionary.TryGetValue("error", out object e))
                Error = e as string ?? (e is Dictionary<string, object> d && d.TryGetValue("message", out object m) ? (string)m : RawResult);
        }

        public bool Cancelled { get; }
        public string Error { get; }
        public string RawResult { get; }
        public IDictionary<string, object> ResultDictionary { get; }
    }

    public class LoginResult : ResultBase, ILoginResult
    {
        public LoginResult(ResultContainer container) : base(container) { }
    }

    public class ShareResult : ResultBase, IShareResult
    {
        public ShareResult(ResultContainer container) : base(container) { }
    }

    public static class FB
    {
        /// <summary>Every app event logged (ActivateApp, LogAppEvent, LogPurchase), oldest first.</summary>
        public static readonly List<(string name, float? valueToSum, Dictionary<string, object> parameters)> AppEvents =
            new List<(string, float?, Dictionary<string, object>)>();

        private static int nextId;

        /// <summary>
        /// This is a fixed id, where the SDK gives the app id from the project's Facebook settings.
        /// </summary>
        public static string AppId => "local-app";
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

        /// <summary>
        /// The SDK initializes asynchronously, but this stub marks itself initialized and calls
        /// back at once.
        /// </summary>
        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// App events stay in AppEvents and are not sent to Facebook, unlike in the SDK.
        /// </summary>
        public static void ActivateApp() => AppEvents.Add(("fb_mobile_activate_app", null, null));

        /// <summary>
        /// No login dialog opens, unlike in the SDK: the user comes from FB_USER_ID and the
        /// permissions are only echoed back.
        /// </summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            string userId = Environment.GetEnvironmentVariable("FB_USER_ID");
            var answer = new Dictionary<string, object>();
            if (string.IsNullOrEmpty(userId))
            {
                answer["error"] = "no Facebook user is set (FB_USER_ID)";
            }
            else
            {
                AccessToken.CurrentAccessToken = new AccessToken { UserId = userId };
                answer["user_id"] = userId;
                answer["permissions"] = string.Join(",", permissions);
            }
            callback?.Invoke(new LoginResult(new ResultContainer(answer)));
        }

        public static void LogOut() => AccessToken.CurrentAccessToken = null;

        /// <summary>Answers "me?fields=..." (the user and the FB_FRIENDS friends), "me/apprequests" (none) and deletes.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
        {
            // No request leaves the app, unlike in the SDK; the answer is built locally.
            Dictionary<string, object> answer;
            string path = query.Split('?')[0].Trim('/');
            if (!IsLoggedIn)
                answer = GraphError("An active access token must be used to query information about the current user.", "OAuthException");
            else if (method == HttpMethod.DELETE)
                answer = new Dictionary<string, object> { ["success"] = true };
            else if (path == "me/apprequests")
                answer = new Dictionary<string, object> { ["data"] = new List<object>() };
            else if (path == "me")
                answer = Me(query.Contains("fields=") ? query.Substring(query.IndexOf("fields=") + 7) : "id,name");
            else
                answer = GraphError("Unsupported get request: " + query, "GraphMethodException");
            callback?.Invoke(new ResultBase(new ResultContainer(answer)));
        }

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data, string title, FacebookDelegate<IAppRequestResult> callback)
            => AppRequest(message, to, null, null, null, data, title, callback);

        public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
            => AppRequest(message, null, filters, excludeIds, maxRecipients, data, title, callback);

        /// <summary>Sent at once: to the given ids, or (picked in the dialog) to the friends of FB_FRIENDS.</summary>
        public static void AppRequest(string message, IEnumerable<string> to, IEnumerable<object> filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            // No request dialog opens, unlike in the SDK: the message, filters, excluded ids,
            // recipient limit, data and title are ignored.
            var recipients = (to ?? Friends().Select(f => f.id)).Cast<object>().ToList();
            var answer = new Dictionary<string, object> { ["request"] = NewId(), ["to"] = recipients };
            callback?.Invoke(new ResultBase(new ResultContainer(answer)));
        }

        public static void ShareLink(Uri contentURL, string contentTitle, string contentDescription, Uri photoURL, FacebookDelegate<IShareResult> callback)
        {
            // No share dialog opens, unlike in the SDK; the link and its texts are ignored, and a
            // new id is returned as the post.
            var answer = new Dictionary<string, object> { ["postId"] = NewId() };
            callback?.Invoke(new ShareResult(new ResultContainer(answer)));
        }

        public static void LogAppEvent(string logEvent, float? valueToSum, Dictionary<string, object> parameters)
            => AppEvents.Add((logEvent, valueToSum, parameters));

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            var withCurrency = new Dictionary<string, object>(parameters ?? new Dictionary<string, object>()) { ["fb_currency"] = currency };
            AppEvents.Add(("fb_mobile_purchase", logPurchase, withCurrency));
        }

        public static class Canvas
        {
            /// <summary>Billing: the payment dialog answers cancelled.</summary>
            public static void Pay(string product, string action, int quantity, int? quantityMin, int? quantityMax, string requestId, string pricepointId, string testCurrency, FacebookDelegate<IPayResult> callback)
            {
                var answer = new Dictionary<string, object> { ["cancelled"] = true };
                callback?.Invoke(new ResultBase(new ResultContainer(answer)));
            }
        }

        private static string NewId() => (++nextId).ToString(CultureInfo.InvariantCulture);

        private static Dictionary<string, object> GraphError(string message, string type)
            => new Dictionary<string, object> { ["error"] = new Dictionary<string, object> { ["message"] = message, ["type"] = type } };

        /// <summary>FB_FRIENDS (or FB_INVITABLE_FRIENDS): "id:name;id:name".</summary>
        private static IEnumerable<(string id, string name)> Friends(string setting = "FB_FRIENDS")
        {
            foreach (string entry in (Environment.GetEnvironmentVariable(setting) ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = entry.Split(':', 2);
                yield return (parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : parts[0].Trim());
            }
        }

        private static Dictionary<string, object> Person(string id, string name) => new Dictionary<string, object>
        {
            ["id"] = id,
            ["name"] = name,
            ["picture"] = new Dictionary<string, object>
            {
                ["data"] = new Dictionary<string, object> { ["url"] = "https://graph.facebook.com/" + id + "/picture?width=100&height=100" }
            }
        };

        /// <summary>The signed-in user with the top-level fields asked for; friends are the FB_FRIENDS friends, invitable friends those of FB_INVITABLE_FRIENDS.</summary>
        private static Dictionary<string, object> Me(string fields)
        {
            string id = AccessToken.CurrentAccessToken.UserId;
            var me = Person(id, Environment.GetEnvironmentVariable("FB_USER_NAME") ?? id);
            var answer = new Dictionary<string, object>();
            foreach (string field in TopLevelFields(fields))
            {
                if (field == "friends")
                    answer[field] = new Dictionary<string, object> { ["data"] = Friends().Select(f => (object)Person(f.id, f.name)).ToList() };
                else if (field == "invitable_friends")
                    answer[field] = new Dictionary<string, object> { ["data"] = Friends("FB_INVITABLE_FRIENDS").Select(f => (object)Person(f.id, f.name)).ToList() };
                else if (me.TryGetValue(field, out object value))
                    answer[field] = value;
            }
            return answer;
        }

        /// <summary>The names in a Graph field list, without their ".modifier(...)" parts and nested lists.</summary>
        private static IEnumerable<string> TopLevelFields(string fields)
        {
            int depth = 0, start = 0;
            for (int i = 0; i <= fields.Length; i++)
            {
                char c = i < fields.Length ? fields[i] : ',';
                if (c == '(') depth++;
                else if (c == ')') depth--;
                else if (c == ',' && depth == 0)
                {
                    string field = fields.Substring(start, i - start).Split('.', '(')[0].Trim();
                    if (field.Length > 0) yield return field;
                    start = i + 1;
                }
            }
        }
    }
}
