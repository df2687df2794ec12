// Stand-in for Unity Analytics (UnityEngine.Analytics): records the events the game sends in
// AnalyticsEvent.Calls, no network.
using System.Collections.Generic;

namespace UnityEngine.Analytics
{
    public static class AnalyticsEvent
    {
        /// <summary>Every call, as (method, arguments).</summary>
        public static readonly List<(string Call, object[] Args)> Calls = new List<(string, object[])>();

        public static void GameStart() => Record("GameStart");
        public static void IAPTransaction(string transactionContext, float price, string itemId) => Record("IAPTransaction", transactionContext, price, itemId);
        public static void LevelStart(string levelName) => Record("LevelStart", levelName);
        public static void LevelComplete(string levelName, IDictionary<string, object> eventData) => Record("LevelComplete", levelName, eventData);
        public static void LevelFail(string levelName, IDictionary<string, object> eventData) => Record("LevelFail", levelName, eventData);
        public static void ItemAcquired(AcquisitionType currencyType, string transactionContext, float amount, string itemId) =>
            Record("ItemAcquired", currencyType, transactionContext, amount, itemId);
        public static void ItemSpent(AcquisitionType currencyType, string transactionContext, float amount, string itemId) =>
            Record("ItemSpent", currencyType, transactionContext, amount, itemId);
        public static void Custom(string customEventName, IDictionary<string, object> eventData = null) => Record("Custom", customEventName, eventData);
        public static void TutorialStep(int stepIndex) => Record("TutorialStep", stepIndex);

        static void Record(string call, params object[] args) => Calls.Add((call, args));
    }

    public enum AcquisitionType { Soft }
}
