/*
 * Drives the menu scene through the engine's scene loading. BuildScenes hooks Engine.SceneLoading
 * to build a UICanvas for the menu and instantiate each scene's objects from Resources, and Menu
 * reloads game state and loads the menu. Tests click buttons and widgets, advance frames or time,
 * and check texts, the WindowManager's window stack and callback queue, analytics calls, scheduled
 * Android notifications and the loading flow. Logged captures Console output, where sounds and
 * analytics are written. The scene and menu helpers are internal and static, so other test classes
 * can use them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvbeRo;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.UI;
using EvbeRo.Utils;
using TMPro;
using Unity.Notifications.Android;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : World
    {
        /// <summary>The scenes' objects, as the engine would build them.</summary>
        internal static void BuildScenes()
        {
            Engine.SceneLoading += scene =>
            {
                // The menu gets its UICanvas before its objects; windows open under it, as a test
                // checks.
                if (scene == ScenesController.MenuScene)
                    new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
                var objects = Resources.Load<GameObject>("Scenes/" + scene);
                // A scene with no prefab under Resources/Scenes loads with no objects.
                if (objects)
                    UnityEngine.Object.Instantiate(objects);
            };
        }

        /// <summary>The menu scene opened on a fresh profile of this test's folder.</summary>
        internal static void Menu()
        {
            GameState.TryCreate();
            GameState.Instance.Reload(false);
            BuildScenes();
            SceneManager.LoadScene(ScenesController.MenuScene);
            // Two frames let the loaded objects start, so MainMenuController.Instance exists.
            Engine.RunFrames(2);
        }

        /// <summary>
        /// Paths are relative to the menu controller's object; a missing path throws on
        /// GetComponent.
        /// </summary>
        internal static T Find<T>(string path) where T : Component => MainMenuController.Instance.transform.Find(path).GetComponent<T>();

        internal static string Logged(Action action)
        {
            var was = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            // The finally restores the previous writer even if the action throws; the return holds
            // everything written meanwhile.
            try { action(); } finally { Console.SetOut(was); }
            return log.ToString();
        }

        [Fact]
        public void StartShowsTheMenuAndFocusLostSchedulesLives()
        {
            // The state may not exist yet if this test runs first; Start creates it.
            GameState.Instance?.Reload(false);
            AnalyticsEvent.Calls.Clear();
            var log = Logged(() => Host.Program.Start(DataPath));
            Assert.Contains("Custom event sent ScreenShown", log);
            Assert.Contains(AnalyticsEvent.Calls, c => c.Call == "Custom" && c.Args[0].Equals("ScreenShown"));
            Assert.False(MainMenuController.Instance.InterfaceBlocker.activeSelf);
            Assert.True(MainMenuController.Instance.transform.Find("TutorPlay").gameObject.activeSelf);

            // Two lives are lost, so leaving has a refill to announce; exactly one notification is
            // expected, with the localized lives text.
            LivesController.Instance.DropLive();
            LivesController.Instance.DropLive();
            Host.Program.Leave();
            var scheduled = Assert.Single(AndroidNotificationCenter.Scheduled.Values).Notification;
            Assert.Equal(LocaleController.Instance.Trans("Notification.Lives"), scheduled.Text);
        }

        [Fact]
        public void MenuShowsTheStateAndItsClicksOpenWindows()
        {
            Menu();
            // A fresh profile shows 5 lives, 100 coins and an empty chapter chest bar with two
            // children.
            Assert.Equal("5", Find<TMP_Text>("Lives/Count").text);
            Assert.Equal("100", Find<TMP_Text>("Coins/Text").text);
            var bar = Find<Image>("ChapterChest/Bar");
            Assert.Equal(0f, bar.fillAmount);
            Assert.Equal(2, bar.transform.childCount);

            Find<Button>("Coins").onClick.Invoke();
            Engine.RunFrames(2);
            Assert.True(WindowManager.Instance.CurrentWindow.GetComponent<ShopWindow>());

            Find<LivesWidget>("Lives").OnPointerClick(null);
            Engine.RunFrames(2);
            Assert.True(WindowManager.Instance.CurrentWindow.GetComponent<ShopWindow>());
            // Losing all 5 lives starts a refill timer. The regex allows 29:50 to 29:59 or 30:00,
            // since a few frames may pass.
            for (int i = 0; i < 5; i++)
                LivesController.Instance.DropLive();
            Engine.RunFrame();
            Assert.Equal("0", Find<TMP_Text>("Lives/Count").text);
            Assert.Matches(@"^(29:5\d|30:00)$", Find<TMP_Text>("Lives/Timer").text);
            // The lives tooltip ends with the same timer text.
            Assert.EndsWith(Find<TMP_Text>("Lives/Timer").text, Find<TooltipSummoner>("Lives").Text);
            // With no lives, Play opens the AdditionalWindow with its lives section shown.
            Find<Button>("Play").onClick.Invoke();
            Engine.RunFrames(2);
            var additional = WindowManager.Instance.CurrentWindow.GetComponent<AdditionalWindow>();
            Assert.True(additional && additional.livePlace.activeSelf);

            // One hour of immortality hides the count and shows a timer of 59:5x or 01:00:00.
            ImmortalityController.Instance.BecomeImmortal(3600);
            Engine.RunFrame();
            Assert.False(Find<TMP_Text>("Lives/Count").gameObject.activeSelf);
            Assert.Matches(@"^(59:5\d|01:00:00)$", Find<TMP_Text>("Lives/ImmortalTimer").text);
        }

        [Fact]
        public void WindowsStackOverTheBackdropAndTheQueueWaitsForAnEmptyStack()
        {
            Menu();
            var shown = new List<WindowType>();
            EventManager.Subscribe<Window_Show>(this, e => shown.Add(e.Window.Type));
            WindowManager.ShowWindow<SettingsWindow>();
            Engine.RunFor(0.5f);
            var manager = WindowManager.Instance;
            var settings = manager.CurrentWindow;
            var backdrop = manager.Background;
            Assert.Equal(WindowType.SettingsWindow, settings.Type);
            Assert.Equal("UICanvas", settings.transform.parent.name);
            Assert.True(backdrop.gameObject.activeSelf);
            // The backdrop sits directly below the top window in the canvas.
            Assert.Equal(settings.transform.GetSiblingIndex() - 1, backdrop.transform.GetSiblingIndex());

            var ran = false;
            WindowManager.EnqueueCallback(() => ran = true);
            // Showing the already open SettingsWindow again sends no second Window_Show, so only
            // Settings and then Shop are recorded.
            WindowManager.ShowWindow<SettingsWindow>();
            WindowManager.ShowWindow<ShopWindow>();
            Engine.RunFor(0.5f);
            Assert.Equal(WindowType.ShopWindow, manager.CurrentWindow.Type);
            Assert.Equal(new[] { WindowType.SettingsWindow, WindowType.ShopWindow }, shown);

            // A backdrop click closes the top window, returning to Settings, while the queued
            // callback still waits.
            backdrop.OnPointerClick(null);
            Engine.RunFor(0.5f);
            Assert.Same(settings, manager.CurrentWindow);
            Assert.False(ran);
            // With BackgroundHide off, backdrop clicks leave Settings open.
            settings.BackgroundHide = false;
            backdrop.OnPointerClick(null);
            Engine.RunFor(0.5f);
            Assert.Same(settings, manager.CurrentWindow);
            settings.BackgroundHide = true;
            backdrop.OnPointerClick(null);
            Engine.RunFor(0.5f);
            EventManager.UnsubscribeAll(this);
            Assert.Null(manager.CurrentWindow);
            Assert.True(ran);
            // Once the stack is empty the queued callback has run and both the backdrop and the
            // window are hidden.
            Assert.False(backdrop.gameObject.activeSelf || settings.gameObject.activeSelf);
        }

        [Fact]
        public void HidingALowerWindowKeepsTheTopQueuedCallbacksAllRunAndHideAllStopsAtAnOpeningWindow()
        {
            Menu();
            var manager = WindowManager.Instance;
            WindowManager.ShowWindow<SettingsWindow>();
            Engine.RunFor(0.5f);
            var settings = manager.CurrentWindow;
            WindowManager.ShowWindow<ShopWindow>();
            Engine.RunFor(0.5f);
            var shop = manager.CurrentWindow;
            var ran = new List<int>();
            WindowManager.EnqueueCallback(() => ran.Add(1));
            WindowManager.EnqueueCallback(() => ran.Add(2));

            // Hiding the lower window leaves Shop on top and the stack not empty, so the callbacks
            // still wait.
            settings.Hide();
            Engine.RunFor(0.5f);
            Assert.Same(shop, manager.CurrentWindow);
            Assert.Empty(ran);
            shop.Hide();
            Engine.RunFor(0.5f);
            Assert.Null(manager.CurrentWindow);
            // Once the stack empties, the callbacks run in the order they were queued.
            Assert.Equal(new[] { 1, 2 }, ran);
            // With an empty stack, a new callback runs at once.
            WindowManager.EnqueueCallback(() => ran.Add(3));
            Assert.Equal(new[] { 1, 2, 3 }, ran);

            WindowManager.ShowWindow<ShopWindow>();
            RunUntil(() => manager.CurrentWindow); // still appearing: Hide leaves it on top
            // Run on a pool thread with a 2 s wait, so a call that never returns fails the test
            // instead of hanging it; its callback still runs last.
            Assert.True(System.Threading.Tasks.Task.Run(() => manager.TryToHideAllWindows(() => ran.Add(4))).Wait(2000));
            Assert.Equal(4, ran.Last());
        }

        [Fact]
        public void BackButtonClosesOnlyATopWindowThatAllowsIt()
        {
            Menu();
            WindowManager.ShowWindow<PlayWindow>();
            Engine.RunFor(0.5f);
            WindowManager.ShowWindow<AdditionalWindow>(w => w.Show("Live"));
            Engine.RunFor(0.5f);
            // Escape closes the AdditionalWindow on top, leaving PlayWindow.
            Engine.PressKey(KeyCode.Escape);
            Engine.RunFor(0.5f);
            Assert.True(WindowManager.Instance.CurrentWindow.GetComponent<PlayWindow>());
            WindowManager.ShowWindow<EnterNameWindow>();
            Engine.RunFor(0.5f);
            // EnterNameWindow stays open on Escape.
            Engine.PressKey(KeyCode.Escape);
            Engine.RunFor(0.5f);
            Assert.True(WindowManager.Instance.CurrentWindow.GetComponent<EnterNameWindow>());
        }

        [Fact]
        public void SettingsTogglesTurnMusicAndSoundOffAndOnAndAreSaved()
        {
            Menu();
            // Clicks Settings and waits three frames for the window's AudioButtons.
            Func<AudioButtons> open = () =>
            {
                Find<Button>("Settings").onClick.Invoke();
                Engine.RunFrames(3);
                return WindowManager.Instance.CurrentWindow.GetComponent<AudioButtons>();
            };
            var audio = open();
            // A fresh profile has music and sounds off.
            Assert.False(audio.MusicToggle.isOn || audio.SoundsToggle.isOn);
            audio.MusicToggle.isOn = true;
            audio.SoundsToggle.isOn = true;
            var close = audio.transform.Find("Close").GetComponent<Button>();
            var log = Logged(() =>
            {
                // A running loop is started here; the second capture expects its stop line.
                Sound.StartLoop(AudioEvent.ServantWork, this);
                close.onClick.Invoke();
                Engine.RunFor(0.5f);
            });
            Assert.DoesNotContain("Sound", log);
            GameState.Instance.Reload(false);
            Assert.False(SettingsController.Instance.MusicOn || SettingsController.Instance.SoundsOn);

            audio = open();
            Assert.True(audio.MusicToggle.isOn && audio.SoundsToggle.isOn);
            audio.MusicToggle.isOn = false;
            audio.SoundsToggle.isOn = false;
            log = Logged(() =>
            {
                audio.transform.Find("Close").GetComponent<Button>().onClick.Invoke();
                Sound.StopLoop(this);
            });
            // With both toggles turned off during this close, the tap, the hide and the stopped
            // loop still show in the log.
            Assert.Contains("Sound: CancelButtonTap", log);
            Assert.Contains("Sound: WindowHide", log);
            Assert.Contains("Sound loop stopped: ServantWork", log);
            GameState.Instance.Reload(false);
            Assert.True(SettingsController.Instance.MusicOn && SettingsController.Instance.SoundsOn);
        }

        [Fact]
        public void TheLoadingWindowLetsTheSceneInWithoutABar()
        {
            Menu();
            // The bar is removed before Show, so the scene must load without one.
            WindowManager.ShowWindowImmediate<LoadingWindow>(w => { w.progressBar = null; w.Show("Level_1_1"); });
            Engine.RunFrames(5);
            Assert.Equal("Level_1_1", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void GoingThroughLoadingEndsWithLoadingCompleteAndTheMenuHint()
        {
            GameState.TryCreate();
            GameState.Instance.Reload(false);
            BuildScenes();
            var completed = 0;
            EventManager.Subscribe<Loading_Complete>(this, e => completed++);
            ScenesController.Instance.ToMenu();
            Engine.RunFrame();
            // ToMenu goes through the loading scene first.
            Assert.Equal(ScenesController.LoadingScene, SceneManager.GetActiveScene().name);
            var bar = LoadingBoss.Instance.progressBar;
            var fills = new List<float>();
            while (SceneManager.GetActiveScene().name == ScenesController.LoadingScene)
            {
                fills.Add(bar.fillAmount);
                Engine.RunFrame();
            }
            // The bar is read each frame until the scene changes; it must take more than two
            // frames, never go down, and end at 1.
            Assert.True(fills.Count > 2 && fills.Last() == 1f && fills.SequenceEqual(fills.OrderBy(f => f)));
            Assert.Equal(ScenesController.MenuScene, SceneManager.GetActiveScene().name);
            var loadingWindow = UnityEngine.Object.FindObjectOfType<LoadingWindow>();
            var hint = MainMenuController.Instance.transform.Find("TutorPlay").gameObject;
            // The menu is active while the LoadingWindow is still there, the hint hidden and no
            // Loading_Complete sent yet.
            Assert.True(loadingWindow && !hint.activeSelf && completed == 0);
            Engine.RunFor(1.1f);
            // About a second later the window has hidden, the hint and Play's animation are on,
            // and the event has fired once.
            Assert.True(hint.activeSelf && !loadingWindow.gameObject.activeSelf);
            Assert.True(Find<Animator>("Play").GetBool("Animate"));
            Assert.Equal(1, completed);

            ScenesController.Instance.ToMenu();
            Engine.RunFor(0.5f);
            // A second trip to the menu reuses the same LoadingWindow, and Loading_Complete fires
            // again.
            Assert.Same(loadingWindow, UnityEngine.Object.FindObjectOfType<LoadingWindow>());
            Engine.RunFor(1.5f);
            EventManager.UnsubscribeAll(this);
            Assert.Equal(2, completed);
            Assert.True(MainMenuController.Instance.transform.Find("TutorPlay").gameObject.activeSelf);
        }
    }
}
