using System;
using System.IO;
using EvbeRo;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.SceneManagement;
using Unity.Notifications.Android;

namespace Host
{
    /// <summary>
    /// The engine's part of the start: the saves' folder, the menu scene's objects, the frames, then
    /// focus lost and quit. The game logs to standard output.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Start(args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "evbero-host"));
            Engine.RunFor(1f);
            Leave();
            return 0;
        }

        /// <summary>
        /// Loads the menu scene; its starter creates the player state.
        /// </summary>
        public static void Start(string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            Engine.SceneLoading += BuildScene;
            SceneManager.LoadScene(ScenesController.MenuScene);
            Engine.RunFrames(2);
        }

        /// <summary>
        /// The player leaves: focus lost, then quit; the device shows what it has scheduled.
        /// </summary>
        public static void Leave()
        {
            Engine.Focus(false);
            Engine.Quit();
            foreach (var n in AndroidNotificationCenter.Scheduled.Values)
                Debug.LogFormat("Device: notification '{0}' at {1:u}", n.Notification.Text, n.Notification.FireTime);
        }

        static void BuildScene(string scene)
        {
            if (scene != ScenesController.MenuScene)
                return;
            new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
            var menu = new GameObject("MainMenu");
            var blocker = new GameObject("InterfaceBlocker");
            blocker.transform.SetParent(menu.transform);
            menu.AddComponent<MainMenuController>().InterfaceBlocker = blocker;
        }
    }
}
