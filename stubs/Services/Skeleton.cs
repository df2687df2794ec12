// SKELETON (issue 3 in progress)
namespace Facebook.Unity { public static class FB { } }
namespace DevToDev
{
    public static class Analytics { }
    public class CustomEventParams { }
    public class PushMessage { }
    public class ActionButton { }
}
namespace DevToDev.Data { }
namespace Firebase { public class FirebaseApp { } }
namespace Firebase.Analytics { public static class FirebaseAnalytics { } }
namespace Unity.Notifications.Android { public struct AndroidNotificationChannel { } }
namespace CI.HttpClient { public class HttpResponseMessage { } }
namespace UnityEngine.Analytics { public static class AnalyticsEvent { } }
namespace UnityEngine.Purchasing { }
