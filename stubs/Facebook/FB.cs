// Stand-in for the Facebook SDK (Facebook.Unity): sign-in and app events, no network. A login signs in
// nobody unless a test sets FB.User; the app events and purchases the game logs are kept in FB.Calls.
using System;
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>Set by tests: the Graph fields ("id", "name", ...) of the user a login signs in. Null: a login
        /// ends cancelled and nobody is logged in.</summary>
        public static Dictionary<string, object> User;

        /// <summary>Every LogAppEvent and LogPurchase, as (method, arguments).</summary>
        public static readonly List<(string Call, object[] Args)> Calls = new List<(string, object[])>();

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn { get; private set; }

        public static void Init(Action onInitComplete)
        {
            IsInitialized = true;
            onInitComplete?.Invoke();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback)
        {
            IsLoggedIn = User != null;
            callback?.Invoke(new Result { Cancelled = !IsLoggedIn, ResultDictionary = User });
        }

        public static void LogOut() => IsLoggedIn = false;

        /// <summary>Answers every query of a logged-in user with User's fields.</summary>
        public static void API(string query, HttpMethod method, Action<IGraphResult> callback) =>
            callback?.Invoke(IsLoggedIn ? new Result { ResultDictionary = User } : new Result { Error = "Not logged in" });

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Calls.Add(("LogAppEvent", new object[] { logEvent, valueToSum, parameters }));

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters) =>
            Calls.Add(("LogPurchase", new object[] { logPurchase, currency, parameters }));

        class Result : ILoginResult, IGraphResult
        {
            public string Error { get; set; }
            public bool Cancelled { get; set; }
            public IDictionary<string, object> ResultDictionary { get; set; }
        }
    }

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
        IDictionary<string, object> ResultDictionary { get; }
    }

    public interface ILoginResult : IResult { }

    public interface IGraphResult : IResult { }

    public enum HttpMethod { GET }
}
