/*
 * These tests play whole levels through scene loads and check goals, lives, the clock and the
 * windows when a level is won, lost, paused or left. The constructor hooks Engine.SceneLoading to
 * build each scene from its prefab and records every Game_End result in ends. Tests compare ends
 * against the expected win flags. Play advances progress by wins and loads the current level, and
 * Intro waits until it plays and brings the goal banners in. Top and Click read and press the
 * topmost window. A test calls Play, then Intro, before firing goal events.
 */
using System.Collections.Generic;
using System.Linq;
using EvbeRo.Events;
using EvbeRo.Game;
using EvbeRo.State;
using EvbeRo.UI;
using EvbeRo.UI.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Levels of Confs.xml played in the scene of Scenes/Level.prefab (level controller, director, stage
    /// UI with the goal widgets and intro), started as PlayWindow starts them, through loading.
    /// </summary>
    public class LevelEndTests : World
    {
        readonly List<bool> ends = new List<bool>();

        public LevelEndTests()
        {
            GameState.TryCreate();
            GameState.Instance.Reload(false);
            Engine.SceneLoading += scene =>
            {
                // The menu scene gets a fresh UICanvas before its prefab is instantiated.
                if (scene == ScenesController.MenuScene)
                    new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
                // Every Level_ scene shares the Scenes/Level prefab, any other scene uses the
                // prefab of its own name, and a scene without one gets nothing.
                var objects = Resources.Load<GameObject>("Scenes/" + (scene.StartsWith("Level_") ? "Level" : scene));
                if (objects)
                    Object.Instantiate(objects);
                // Whenever a LevelController exists after a load, its hotel is replaced by a new
                // HotelConfig instance.
                if (LevelController.Instance)
                    LevelController.Instance.hotel = ScriptableObject.CreateInstance<HotelConfig>();
            };
            // Each Game_End appends its Win flag, so ends lists wins and losses in order.
            EventManager.Subscribe<Game_End>(this, e => ends.Add(e.Win));
        }

        public override void Dispose()
        {
            // Subscriptions are keyed by this instance, so removing them stops its handlers from
            // running during later tests.
            EventManager.UnsubscribeAll(this);
            base.Dispose();
        }

        /// <summary>The current level after <paramref name="won"/> more wins, once it has started.</summary>
        static ObjectivesAwesome Play(int won)
        {
            // Each win moves ProgressController to the next level, so Play(2) loads the third
            // level, Level_1_3.
            for (int i = 0; i < won; i++)
                ProgressController.Instance.EndLevel(true);
            var scene = ConfsController.Instance.FindLevelInfo(ProgressController.Instance.LevelId).SceneName;
            ScenesController.Instance.GoToScene(scene, true);
            // One frame starts the load, RunUntil waits for the scene, and one more frame lets its
            // objects start before the goals are looked up.
            Engine.RunFrame();
            RunUntil(() => SceneManager.GetActiveScene().name == scene);
            Engine.RunFrame();
            return Object.FindObjectOfType<ObjectivesAwesome>();
        }

        /// <summary>The goal intro to its end, with the pop clip's event of each goal brought in.</summary>
        static void Intro(ObjectivesAwesome goals)
        {
            RunUntil(() => LevelController.Instance.IsPlaying);
            // Only goals whose widget is shown get their banner brought in.
            foreach (var wow in goals.wows.Where(w => w.transform.parent.gameObject.activeSelf))
                wow.valkyrie.GetComponent<ObjectiveWowValkyrie>().ShowTarget();
        }

        /// <summary>
        /// Returns null when no window is open; Assert.True on the result relies on Unity's
        /// object-to-bool conversion, which is false for null.
        /// </summary>
        static T Top<T>() where T : Component => WindowManager.Instance.CurrentWindow?.GetComponent<T>();

        /// <summary>
        /// button names a direct child of the window that holds a Button.
        /// </summary>
        static void Click(Component window, string button) => window.transform.Find(button).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void LevelStartsItsObjectivesAndMeetingThemWinsIt()
        {
            var goals = Play(0);
            // Level_1_1 asks for 100 likes within 120 s, and its clock waits for the intro.
            Assert.Equal((100, 120f, false), (ObjectivesController.ScoreObjective.TargetScore, ObjectivesController.TimeObjective.MaxTime, ObjectivesController.TimeObjective.TimerStarted));
            // Starting a level costs a life, leaving 4 of 5.
            Assert.Equal(4, LivesController.Instance.Lives);
            Assert.False(LevelController.Instance.IsPlaying);
            Intro(goals);

            ObjectivesController.ScoreObjective.Score += 100;
            Engine.RunFor(0.5f);
            Assert.Equal(new[] { true }, ends);
            Assert.False(LevelController.Instance.IsPlaying);
            // A win moves progress to 0-0-1 and gives the life back, from 4 to 5.
            Assert.Equal(("0-0-1", 5), (ProgressController.Instance.LevelId.String(), LivesController.Instance.Lives));
            Assert.True(Top<WinWindow>());
        }

        [Fact]
        public void LevelIsLostOnAFailedConstraintTheTimeLimitOrTooFewGuests()
        {
            Intro(Play(1)); // Level_1_2: 150 likes in 150 s, 6 guests, no expired order
            // One expired order breaks this level's constraint and loses at once.
            EventManager.Fire(new Objective_OrderExpired(null));
            Assert.Equal(new[] { false }, ends);
            Engine.RunFor(4);
            // After 4 s the retry window is up, and Retry goes back to PlayWindow.
            Click(Top<RetryLevelWindow>(), "Retry");
            Engine.RunFor(0.5f);
            Assert.True(Top<PlayWindow>());

            Intro(Play(0)); // the clock starts with play
            Engine.RunFor(149);
            Assert.Single(ends);
            // Losing on time: there is still one end at 149 s of the 150 s limit and a second by
            // 151 s, and the failed window shows the score goal.
            Engine.RunFor(2);
            Assert.Equal(2, ends.Count);
            Assert.True(Top<LevelFailedWindow>().scoreObj.activeSelf);

            Intro(Play(0));
            // Serving all six guests without 150 likes loses as well.
            for (int i = 0; i < 6; i++)
                EventManager.Fire(new Objective_GuestServed());
            Assert.Equal(new[] { false, false, false }, ends);
            // Losses leave progress at 0-0-1 and keep each life spent, so three starts take the
            // lives from 5 to 2.
            Assert.Equal(("0-0-1", 2), (ProgressController.Instance.LevelId.String(), LivesController.Instance.Lives));
        }

        [Fact]
        public void LevelIsWonWithEveryActiveGoalOnlyAndItsOutroFollows()
        {
            Intro(Play(2)); // Level_1_3: 200 likes, 3 builds, no trash; outro Outro_1
            ObjectivesController.ScoreObjective.Score = 200;
            // No expired order is not a goal here, so this event ends nothing.
            EventManager.Fire(new Objective_OrderExpired(null));
            for (int i = 0; i < 2; i++)
                LevelDirector.Instance.Behavior.SendEvent("Build");
            // The score alone is not enough: two of three builds leave ends empty, and the third
            // wins.
            Assert.Empty(ends);
            LevelDirector.Instance.Behavior.SendEvent("Build");
            Assert.Equal(new[] { true }, ends);
            Engine.RunFor(4);
            // Clicking the background after the win leads to the level's outro scene.
            WindowManager.Instance.Background.OnPointerClick(null);
            RunUntil(() => SceneManager.GetActiveScene().name == "Outro_1");
        }

        [Fact]
        public void TheIntroCutsceneStartsNoLevelTheLevelAfterItDoes()
        {
            ScenesController.Instance.GoToScene("Intro_1_1", true);
            RunUntil(() => SceneManager.GetActiveScene().name == "Intro_1_1");
            Engine.RunFrames(2);
            // The intro cutscene neither costs a life nor starts play; the level after it does,
            // taking the lives from 5 to 4.
            Assert.Equal((5, false), (LivesController.Instance.Lives, LevelController.Instance.IsPlaying));
            CutsceneController.Instance.End();
            RunUntil(() => SceneManager.GetActiveScene().name == "Level_1_1");
            Engine.RunFrame();
            Assert.Equal(4, LivesController.Instance.Lives);
        }

        [Fact]
        public void PauseWindowPausesAndExitEndsTheLevelOnceForTheMenu()
        {
            Intro(Play(0));
            int forced = 0, loadings = 0;
            EventManager.Subscribe<Game_ForceEnd>(this, e => forced++);
            SceneManager.sceneLoaded += (s, m) => loadings += s.name == ScenesController.LoadingScene ? 1 : 0;
            // Losing focus opens the pause window, and timeScale 0 freezes the level clock.
            Engine.Focus(false);
            Engine.RunFor(0.5f);
            var pause = Top<PauseWindow>();
            var clock = ObjectivesController.TimeObjective.Time;
            Engine.RunFor(1);
            Assert.True(pause.GetComponent<WindowController>().IsVisible);
            Assert.Equal((0f, clock), (Time.timeScale, ObjectivesController.TimeObjective.Time));

            Click(pause, "Exit");
            Engine.RunFor(0.5f);
            var exit = Top<LevelExitWindow>();
            Click(exit, "Yes");
            // Yes is pressed twice, yet the level is force-ended once and the loading scene loads
            // once.
            Click(exit, "Yes");
            Assert.Equal(1, forced);
            Assert.False(LevelController.Instance.IsPlaying);
            // Leaving keeps the spent life, so 4 remain.
            Assert.Equal(4, LivesController.Instance.Lives);
            RunUntil(() => SceneManager.GetActiveScene().name == ScenesController.MenuScene);
            // Time scale is back to 1, and no Game_End was sent.
            Assert.Equal((1, 1f), (loadings, Time.timeScale));
            Assert.Empty(ends);
        }

        [Fact]
        public void LostLevelShowsTheFailedGoalThenEachGoalMetOrNot()
        {
            Intro(Play(2)); // Level_1_3: 200 likes, 3 builds, no trash
            LevelDirector.Instance.Behavior.SendEvent("Build");
            // Trash fails the no-trash goal and loses the level, with one of three builds done.
            ObjectivesController.NoTrash.Failed();
            Engine.RunFor(0.5f);
            var failed = Top<LevelFailedWindow>();
            // The failed window shows only the goal that failed, with its localised message.
            Assert.Equal((true, false, false), (failed.noTrash.activeSelf, failed.scoreObj.activeSelf, failed.buildObj.activeSelf));
            Assert.Equal(LocaleController.Instance.Trans("LevelFailedWindow.Trash"), failed.text.text);

            Engine.RunFor(4);
            var retry = Top<RetryLevelWindow>();
            // A shown goal reads as its toggle state and its progress text, so a goal without
            // progress text gives a trailing space, and a hidden goal gives "-".
            string Line(GameObject o) => o.activeSelf ? o.GetComponent<ObjectiveToggle>().toggle.isOn + " " + o.GetComponent<ObjectiveToggle>().progress?.text : "-";
            Assert.Equal(new[] { "False 0/200", "False 1/3", "-", "False ", "-" }, new[] { retry.scoreObj, retry.buildObj, retry.noExpired, retry.noTrash, retry.noBanished }.Select(Line));
            // Four drops take the lives from 4 to 0, so Retry opens the window with the life
            // offer.
            for (int i = 0; i < 4; i++)
                LivesController.Instance.DropLive();
            Click(retry, "Retry");
            Engine.RunFor(0.5f);
            Assert.True(Top<AdditionalWindow>().livePlace.activeSelf);
            WindowManager.Instance.Background.OnPointerClick(null);
            Engine.RunFor(0.5f);
            // The background click closes that window, then Close on the retry window returns to
            // the menu.
            Click(retry, "Close");
            RunUntil(() => SceneManager.GetActiveScene().name == ScenesController.MenuScene);
        }

        [Fact]
        public void WonLevelFliesTheGoalsIntoBonusCoinsThenLeavesForTheMenu()
        {
            var goals = Play(1); // Level_1_2: 150 likes, no expired order
            Intro(goals);
            var coins = BalanceController.Instance.Coins;
            // 171 likes passes the 150-like goal.
            ObjectivesController.ScoreObjective.Score = 171;
            Engine.RunFor(0.5f);
            var win = Top<WinWindow>();
            Assert.True(win.GetComponent<Animator>().GetBool("Bonus"));
            // The win window plays its bonus, takes the goal widgets into its objsPlace and has
            // BackgroundHide off.
            Assert.Same(win.objsPlace, goals.transform.parent);
            Assert.False(win.GetComponent<WindowController>().BackgroundHide);
            Engine.RunFor(2);
            // After 2 s the goals have turned into a 20-coin bonus with their icons hidden, and
            // leaving pays those 20 coins.
            Assert.Equal("20", win.coin.GetComponent<TMP_Text>().text);
            Assert.All(goals.GetObjsIcons(), icon => Assert.False(icon.gameObject.activeSelf));
            WindowManager.Instance.Background.OnPointerClick(null);
            RunUntil(() => SceneManager.GetActiveScene().name == ScenesController.MenuScene);
            Assert.Equal(coins + 20, BalanceController.Instance.Coins);
        }

        [Fact]
        public void EachGoalBannerFliesToBesideItsIcon()
        {
            var goals = Play(2);
            Intro(goals);
            foreach (var wow in goals.wows.Where(w => w.transform.parent.gameObject.activeSelf))
                Assert.Equal(wow.target.position - new Vector3(239f, 0f, 0f), wow.valkyrie.transform.position);
        }

        [Fact]
        public void AClickedObjectiveOutlineRecoloursOnlyItsOwnMaterial()
        {
            var shared = new Material();
            var outlines = new[] { 0, 1 }.Select(i =>
            {
                var go = new GameObject("Goal" + i);
                // The object stays inactive until the shared material is set, since Unity defers
                // Awake on an inactive object until it is activated.
                go.SetActive(false);
                var outline = go.AddComponent<ObjectiveOutline>();
                outline.material = shared;
                go.SetActive(true);
                return outline;
            }).ToArray();
            outlines[0].OnPointerClick(null);
            // Each outline recolours its own copy: the clicked one takes onColor, while the other
            // and the shared material stay white.
            Assert.Equal((outlines[0].onColor, Color.white, Color.white), (outlines[0].material.color, outlines[1].material.color, shared.color));
        }

        [Fact]
        public void GoalWidgetsShowTheActiveGoalsCountDownAndTheIntroBringsThemIn()
        {
            var goals = Play(2); // Level_1_3: 200 likes, 3 builds, no trash, 8 guests
            // Three of the five widgets are shown, one for each of the level's three goals.
            var shown = new[] { true, true, false, true, false };
            Assert.Equal(shown, goals.wows.Select(w => w.transform.parent.gameObject.activeSelf));
            // 1.5 s into the intro, the blackout covers the interface and each shown goal's banner
            // waits at one of the first three wowsPositions, in order.
            Engine.RunFor(1.5f);
            Assert.True(goals.interfaceBlackout.gameObject.activeSelf);
            Assert.Equal(shown, goals.wows.Select(w => w.valkyrie.activeSelf));
            Assert.Equal(goals.wowsPositions.Take(3).Select(p => p.position), goals.wows.Where(w => w.valkyrie.activeSelf).Select(w => w.valkyrie.transform.position));
            Intro(goals);
            // Once the banners land, the blackout and banners are gone and each shown goal's icon
            // is visible.
            Assert.False(goals.interfaceBlackout.gameObject.activeSelf || goals.wows.Any(w => w.valkyrie.activeSelf));
            Assert.Equal(shown, goals.wows.Select(w => w.target.gameObject.activeSelf));

            var build = goals.transform.Find("Build");
            var count = build.Find("Counter/Count").GetComponent<TMP_Text>();
            // The build counter starts at the 3 builds asked for and counts down.
            Assert.Equal(("3", LocaleController.Instance.Trans("Objectives.Build")), (count.text, build.Find("Label").GetComponent<TMP_Text>().text));
            LevelDirector.Instance.Behavior.SendEvent("Build");
            LevelDirector.Instance.Behavior.SendEvent("Build");
            Assert.Equal(("1", false), (count.text, build.Find("Done").gameObject.activeSelf));
            LevelDirector.Instance.Behavior.SendEvent("Build");
            // At three builds, the Done mark replaces the counter.
            Assert.Equal((true, false), (build.Find("Done").gameObject.activeSelf, count.transform.parent.gameObject.activeSelf));

            var guests = GameObject.Find("UICanvas/Guests/Count").GetComponent<TMP_Text>();
            // The guest counter counts down from the level's 8 guests as each one is served.
            Assert.Equal("8", guests.text);
            EventManager.Fire(new Objective_GuestServed());
            Assert.Equal("7", guests.text);
        }
    }
}
