// Stand-in for Unity's Application, SystemInfo, TouchScreenKeyboard, Debug and UnityException (Unity is
// a host program and is not rebuilt). persistentDataPath comes from the environment variable
// PERSISTENT_DATA_PATH (default: a folder under the temp folder), systemLanguage from SYSTEM_LANGUAGE,
// version from APP_VERSION (default 1.0), deviceUniqueIdentifier from DEVICE_ID (default: the machine's
// name); OpenURL and Debug write to standard output; the host has no on-screen keyboard.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "EvbeRo");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static SystemLanguage systemLanguage =>
            Enum.TryParse(Environment.GetEnvironmentVariable("SYSTEM_LANGUAGE"), out SystemLanguage lang) ? lang : SystemLanguage.English;

        public static string version => Environment.GetEnvironmentVariable("APP_VERSION") ?? "1.0";

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier => Environment.GetEnvironmentVariable("DEVICE_ID") ?? Environment.MachineName;
    }

    public static class TouchScreenKeyboard
    {
        public static bool isSupported => false;
        public static bool visible => false;
    }

    public enum SystemLanguage { English, Russian, Unknown }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarningFormat(string format, params object[] args) => LogWarning(string.Format(format, args));
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
        public static void LogException(Exception exception) => LogError(exception);
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }
}
