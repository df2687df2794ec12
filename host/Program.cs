using System;
using System.IO;
using EvbeRo;
using EvbeRo.State;
using EvbeRo.UI;
using UnityEngine;
using UnityEngine.UI;
using Unity.Notifications.Android;

namespace Host
{
    /// <summary>
    /// The engine's part of the start: the saves' folder, the loading and menu scenes' objects, the
    /// frames, then focus lost and quit. The game logs to standard output.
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
        /// Creates the player state and goes to the menu through the loading scene, as every trip
        /// to the menu does; the menu is up when loading completes.
        /// </summary>
        public static void Start(string dataPath)
        {
            Directory.CreateDirectory(dataPath);
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            Engine.SceneLoading += BuildScene;
            GameState.TryCreate();
            StateController<ScenesController>.Instance.ToMenu();
            Engine.RunFor(2f);
        }

        /// <summary>
        /// The player leaves: focus lost and pause, then quit; the device shows what it has scheduled.
        /// </summary>
        public static void Leave()
        {
            Engine.Focus(false);
            Engine.Pause(true);
            Engine.Quit();
            foreach (var n in AndroidNotificationCenter.Scheduled.Values)
                Debug.LogFormat("Device: notification '{0}' at {1:u}", n.Notification.Text, n.Notification.FireTime);
        }

        /// <summary>
        /// The objects of a scene being loaded that its starter reads: the loading scene's
        /// LoadingBoss, and the menu's canvas, blocker, first hint and chapter chest bar.
        /// </summary>
        static void BuildScene(string scene)
        {
            if (scene == ScenesController.LoadingScene)
            {
                var loading = new GameObject("Loading");
                var boss = loading.AddComponent<LoadingBoss>();
                boss.backs = Child(loading, "Backs").transform;
                boss.progressBar = Child(loading, "Bar", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            }
            if (scene != ScenesController.MenuScene)
                return;
            new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
            var menu = new GameObject("MainMenu");
            Child(menu, "TutorPlay").SetActive(false);
            var bar = Child(menu, "ChapterChest");
            var chest = bar.AddComponent<ChapterChestWidget>();
            chest.bar = Child(bar, "Bar", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            chest.barOverlight = Child(bar, "Overlight", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            chest.barSparking = Child(bar, "Sparking");
            chest.chest = Child(bar, "Chest", typeof(TooltipSummoner));
            chest.bigChest = Child(bar, "BigChest", typeof(TooltipSummoner));
            menu.AddComponent<MainMenuController>().InterfaceBlocker = Child(menu, "InterfaceBlocker");
        }

        static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var child = new GameObject(name, components);
            child.transform.SetParent(parent.transform);
            return child;
        }
    }
}
