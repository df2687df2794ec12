// Stand-in for Firebase Analytics (Firebase.Analytics): records the events the game logs in
// FirebaseAnalytics.Logged, each with its parameters' names (not their values), no network. The names
// are Firebase's documented event and parameter names.
using System.Collections.Generic;

namespace Firebase.Analytics
{
    public static class FirebaseAnalytics
    {
        public const string EventEcommercePurchase = "ecommerce_purchase";
        public const string EventLevelStart = "level_start";
        public const string EventLevelEnd = "level_end";
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string ParameterValue = "value";
        public const string ParameterCurrency = "currency";
        public const string ParameterTransactionId = "transaction_id";
        public const string ParameterLevelName = "level_name";
        public const string ParameterSuccess = "success";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";

        public static readonly List<(string Name, Parameter[] Parameters)> Logged = new List<(string, Parameter[])>();

        public static void LogEvent(string name, params Parameter[] parameters) => Logged.Add((name, parameters));
    }

    public class Parameter
    {
        public readonly string Name;

        public Parameter(string name, string value) => Name = name;
        public Parameter(string name, long value) => Name = name;
        public Parameter(string name, double value) => Name = name;
    }
}
