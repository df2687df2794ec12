// Stand-in for the DevToDev analytics SDK: records what the game sends in Analytics.Calls, no network.
using System;
using System.Collections.Generic;
using DevToDev.Data;

namespace DevToDev
{
    public static class Analytics
    {
        /// <summary>Every call but Initialize, as (method, arguments).</summary>
        public static readonly List<(string Call, object[] Args)> Calls = new List<(string, object[])>();

        public static string ApplicationVersion;

        static bool _initialized;

        /// <summary>A second call throws, which the game takes for a repeated initialization.</summary>
        public static void Initialize(string appKey, string secretKey)
        {
            // Both keys are ignored here, whereas the DevToDev SDK uses them to identify the app
            // to its service.
            if (_initialized) throw new InvalidOperationException("DevToDev is already initialized");
            _initialized = true;
        }

        public static void RealPayment(string transactionId, float inAppPrice, string inAppName, string inAppCurrencyISOCode) =>
            Record("RealPayment", transactionId, inAppPrice, inAppName, inAppCurrencyISOCode);

        public static void StartProgressionEvent(string locationName, LocationEventParams eventParams) =>
            Record("StartProgressionEvent", locationName, eventParams);

        public static void EndProgressionEvent(string locationName, LocationEventParams eventParams) =>
            Record("EndProgressionEvent", locationName, eventParams);

        public static void CurrencyAccrual(int amount, string currencyName, AccrualType accrualType) =>
            Record("CurrencyAccrual", amount, currencyName, accrualType);

        public static void CustomEvent(string eventName) => Record("CustomEvent", eventName);

        public static void CustomEvent(string eventName, CustomEventParams eventParams) => Record("CustomEvent", eventName, eventParams);

        public static void Tutorial(int step) => Record("Tutorial", step);

        static void Record(string call, params object[] args) => Calls.Add((call, args));
    }

    public enum AccrualType { Earned, Purchased }
}
