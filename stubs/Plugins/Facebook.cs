// Stand-in for the Facebook SDK for Unity: no network; the signed-in account is GAME_FB_ACCOUNT
// ("id;name;email", unset: login is cancelled); login and Graph queries answer on the next frame,
// every other dialog at once.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { Texture2D Texture { get; } }
    public interface IShareResult : IResult { string PostId { get; } }
    public interface IAppRequestResult : IResult { }
    public interface IAppInviteResult : IResult { }
    public interface IPayResult : IResult { }

    internal class Result : ILoginResult, IGraphResult, IShareResult, IAppRequestResult, IAppInviteResult, IPayResult
    {
        public string Error { get; set; }
        public IDictionary<string, object> ResultDictionary { get; set; }
        public string RawResult { get; set; }
        public bool Cancelled { get; set; }
        public Texture2D Texture { get; set; }
        public string PostId { get; set; }

        // A result whose raw text is the JSON of its dictionary.
        public static Result Of(Dictionary<string, object> data, bool cancelled = false, string error = null)
        {
            return new Result { ResultDictionary = data, RawResult = MiniJSON.Json.Serialize(data), Cancelled = cancelled, Error = error };
        }
    }

    public static class AppEventName
    {
        public const string CompletedTutorial = "fb_mobile_tutorial_completion";
    }

    public static class AppEventParameterName
    {
        public const string ContentID = "fb_content_id";
        public const string Description = "fb_description";
        public const string Success = "fb_success";
    }

    public static class FB
    {
        private static int lastId;
        private static string[] account;

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get { return account != null; } }

        /// <summary>
        /// Sets IsInitialized and calls onInitComplete before returning, with no app to set up;
        /// onHideUnity and authResponse are ignored, so nothing is told when a dialog would hide
        /// the game as in the SDK.
        /// </summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        /// <summary>
        /// Does nothing here, where the SDK logs an app activation event with Facebook.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            string setting = Environment.GetEnvironmentVariable("GAME_FB_ACCOUNT");
            if (string.IsNullOrEmpty(setting))
            {
                Later(() => callback?.Invoke(Result.Of(new Dictionary<string, object> { { "cancelled", true } }, true)));
                return;
            }
            account = (setting + ";;").Split(';');
            Later(() => callback?.Invoke(Result.Of(new Dictionary<string, object> { { "user_id", account[0] }, { "access_token", "token-" + account[0] } })));
        }

        // Runs the answer at the start of the next frame, as the SDK answers after its request.
        private static void Later(Action answer)
        {
            Action once = null;
            once = () => { PlayerLoop.BeforeFrame -= once; answer(); };
            PlayerLoop.BeforeFrame += once;
        }

        public static void LogOut()
        {
            account = null;
        }

        // "/me..." answers the account's id, name and email; a "/picture" query an image whose bytes
        // are the query's text.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            Result result;
            if (query.Contains("/picture"))
            {
                result = Result.Of(new Dictionary<string, object>());
                result.Texture = new Texture2D(50, 50);
                result.Texture.LoadImage(System.Text.Encoding.UTF8.GetBytes(query));
            }
            else if (account == null)
            {
                result = Result.Of(new Dictionary<string, object>(), false, "Not logged in");
            }
            else
            {
                result = Result.Of(new Dictionary<string, object> { { "id", account[0] }, { "name", account[1] }, { "email", account[2] } });
            }
            Later(() => callback?.Invoke(result));
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            Share(callback);
        }

        public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "", string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
        {
            Share(callback);
        }

        /// <summary>
        /// No dialog is shown: the callback runs at once with a new post id, while the SDK answers
        /// only after the user finishes or cancels the share dialog.
        /// </summary>
        private static void Share(FacebookDelegate<IShareResult> callback)
        {
            string id = "post_" + ++lastId;
            Result result = Result.Of(new Dictionary<string, object> { { "id", id } });
            result.PostId = id;
            callback?.Invoke(result);
        }

        /// <summary>
        /// No request dialog opens; every request succeeds at once, and recipients, filters and
        /// data are ignored.
        /// </summary>
        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            callback?.Invoke(Result.Of(new Dictionary<string, object> { { "request", "request_" + ++lastId } }));
        }

        /// <summary>
        /// Only the event name reaches the log; valueToSum and parameters are dropped and nothing
        /// is sent to Facebook.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            Debug.Log("FB app event: " + logEvent);
        }

        public static class Mobile
        {
            /// <summary>
            /// No invite dialog; the callback always reports completion at once.
            /// </summary>
            public static void AppInvite(Uri appLinkUrl, Uri previewImageUrl = null, FacebookDelegate<IAppInviteResult> callback = null)
            {
                callback?.Invoke(Result.Of(new Dictionary<string, object> { { "didComplete", true } }));
            }
        }

        // Payments are never made here: every order comes back cancelled.
        public static class Canvas
        {
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Unpaid(callback);
            }

            public static void PayWithProductId(string productId, string action = "purchaseiap", int quantity = 1, int? quantityMin = null, int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null, FacebookDelegate<IPayResult> callback = null)
            {
                Unpaid(callback);
            }

            private static void Unpaid(FacebookDelegate<IPayResult> callback)
            {
                callback?.Invoke(Result.Of(new Dictionary<string, object> { { "status", "canceled" } }, true, "Payments are not available"));
            }
        }
    }
}

namespace Facebook.MiniJSON
{
    // JSON as plain objects: Dictionary<string, object>, List<object>, string, long, double, bool, null.
    public static class Json
    {
        public static string Serialize(object obj)
        {
            return JsonSerializer.Serialize(obj);
        }

        public static object Deserialize(string json)
        {
            return string.IsNullOrEmpty(json) ? null : Plain(JsonDocument.Parse(json).RootElement);
        }

        private static object Plain(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object: return e.EnumerateObject().ToDictionary(p => p.Name, p => Plain(p.Value));
                case JsonValueKind.Array: return e.EnumerateArray().Select(Plain).ToList();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number: return e.TryGetInt64(out long l) ? l : (object)e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }
}
