// Stand-in for Facebook.Unity.FB (Facebook SDK for Unity): init and log-in succeed for one local
// user; App Events are kept and printed; FB.API keeps the scores posted to it in memory and answers
// the score and picture queries of the ranking. Answers arrive on the next frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Facebook.Unity
{
    /// <summary>Called when Init has finished.</summary>
    public delegate void InitDelegate();

    /// <summary>Called when the SDK hides or shows the game (whether the game is shown).</summary>
    public delegate void HideUnityDelegate(bool isUnityShown);

    /// <summary>The Facebook SDK.</summary>
    public static class FB
    {
        private const string LocalUserId = "100000000000001";

        private const string LocalUserName = "Local Player";

        private static readonly List<string> appEvents = new List<string>();
        private static readonly Dictionary<string, long> scores = new Dictionary<string, long>();

        /// <summary>Whether Init has run.</summary>
        public static bool IsInitialized { get; private set; }

        /// <summary>Whether a user is signed in.</summary>
        public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }

        /// <summary>The App Events logged so far, as printed (the real SDK sends them to Facebook).</summary>
        public static IReadOnlyList<string> LoggedAppEvents { get { return appEvents; } }

        /// <summary>Initializes the SDK and calls onInitComplete.</summary>
        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null)
        {
            IsInitialized = true;
            if (onInitComplete != null) onInitComplete();
        }

        /// <summary>Logs that the app was activated.</summary>
        public static void ActivateApp()
        {
            LogEvent("fb-activate-app");
        }

        /// <summary>Logs an App Event with an optional value and parameters.</summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            LogEvent("fb-app-event " + logEvent
                + (valueToSum.HasValue ? " value=" + valueToSum.Value.ToString(CultureInfo.InvariantCulture) : "")
                + Describe(parameters));
        }

        /// <summary>Logs a purchase of the amount in the currency.</summary>
        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null)
        {
            LogEvent("fb-purchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency + Describe(parameters));
        }

        /// <summary>Signs the local user in with the read permissions; the callback follows on the next frame.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>Signs the local user in with the publish permissions; the callback follows on the next frame.</summary>
        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn(permissions, callback);
        }

        /// <summary>Signs the user out.</summary>
        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
            Debug.Log("fb-logout");
        }

        /// <summary>
        /// Sends a graph request; the callback follows on the next frame. Answers GET /me/scores,
        /// POST /me/scores (form field "score"), GET /app/scores?fields=score,user.limit(N) and
        /// GET /{id}/picture?width=W&amp;height=H; anything else answers an error.
        /// </summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            var result = Answer(query, method, formData);
            Later(() => { if (callback != null) callback(result); });
        }

        private static Result Answer(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn) return new Result { Error = "An active access token must be used" };
            var user = AccessToken.CurrentAccessToken.UserId;
            var path = query.Split('?')[0];
            var arguments = query.Contains("?") ? query.Substring(query.IndexOf('?') + 1) : "";

            if (path == "/me/scores" && method == HttpMethod.GET)
            {
                var data = scores.Where(s => s.Key == user).Select(s => (object)Entry(s.Key, s.Value)).ToList();
                return new Result { ResultDictionary = new Dictionary<string, object> { { "data", data } } };
            }
            if (path == "/me/scores" && method == HttpMethod.POST)
            {
                scores[user] = long.Parse(formData["score"], CultureInfo.InvariantCulture);
                return new Result { ResultDictionary = new Dictionary<string, object> { { "success", true } } };
            }
            if (path == "/app/scores" && method == HttpMethod.GET)
            {
                var limit = Regex.Match(arguments, @"limit\((\d+)\)");
                var data = scores.OrderByDescending(s => s.Value).Select(s => (object)Entry(s.Key, s.Value));
                if (limit.Success) data = data.Take(int.Parse(limit.Groups[1].Value, CultureInfo.InvariantCulture));
                return new Result { ResultDictionary = new Dictionary<string, object> { { "data", data.ToList() } } };
            }
            var picture = Regex.Match(path, @"^/([^/]+)/picture$");
            if (picture.Success && method == HttpMethod.GET)
            {
                var width = int.Parse(Regex.Match(arguments, @"width=(\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
                var height = int.Parse(Regex.Match(arguments, @"height=(\d+)").Groups[1].Value, CultureInfo.InvariantCulture);
                return new Result { Texture = new Texture2D(width, height) };
            }
            return new Result { Error = "Unsupported request: " + method + " " + query };
        }

        private static Dictionary<string, object> Entry(string userId, long score)
        {
            return new Dictionary<string, object>
            {
                { "score", score },
                { "user", new Dictionary<string, object> { { "id", userId }, { "name", LocalUserName } } }
            };
        }

        private static void LogIn(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            Later(() =>
            {
                var granted = new List<string>();
                if (AccessToken.CurrentAccessToken != null) granted.AddRange(AccessToken.CurrentAccessToken.Permissions);
                if (permissions != null) granted.AddRange(permissions.Where(p => !granted.Contains(p)));
                AccessToken.CurrentAccessToken = new AccessToken(LocalUserId, granted);
                Debug.Log("fb-login " + LocalUserId + " " + string.Join(",", granted));
                if (callback != null) callback(new Result());
            });
        }

        private static void LogEvent(string line)
        {
            appEvents.Add(line);
            Debug.Log(line);
        }

        private static string Describe(Dictionary<string, object> parameters)
        {
            if (parameters == null || parameters.Count == 0) return "";
            return " " + string.Join(" ", parameters.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
        }

        /// <summary>Runs the SDK's answer on the next frame; an exception in it is logged, as for a message.</summary>
        private static void Later(Action answer)
        {
            Engine.NextFrame(() =>
            {
                try { answer(); }
                catch (Exception e) { Debug.LogException(e); }
            });
        }
    }
}
