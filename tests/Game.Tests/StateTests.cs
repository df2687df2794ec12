/*
 * Tests that drive the game's singleton controllers through a real save file, then reload it to
 * check what persists. Each test calls Fresh first: it builds a starter object and reloads the
 * GameState, and controller instances are read only after that. Play, Rewind and Engine frame
 * calls move the game forward, and event subscriptions record what the controllers fire. Tests
 * that change process-wide settings (environment variables, FB.User, time zone) restore them in
 * finally blocks so later tests start clean. Rewind changes a saved start_time and reloads, which
 * stands in for real time passing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using BehaviorDesigner.Runtime;
using EvbeRo;
using EvbeRo.Events;
using EvbeRo.Game;
using EvbeRo.Game.Routines;
using EvbeRo.State;
using EvbeRo.State.Common;
using EvbeRo.UI;
using Facebook.Unity;
using Unity.Notifications.Android;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Inherits World, which supplies RunUntil for waiting on asynchronous work such as uploads and
    /// downloads.
    /// </summary>
    public class StateTests : World
    {
        /// <summary>
        /// Empty subclass, so CommonStarter gets a concrete component type that AddComponent can
        /// attach.
        /// </summary>
        public class Starter : CommonStarter<Starter> { }

        /// <summary>The starter's GameState, reloaded from this test's empty save folder.</summary>
        static GameState Fresh()
        {
            // Adding the component is what sets up GameState.Instance, so the Reload on the next
            // line depends on this object existing first.
            new GameObject("starter").AddComponent<Starter>();
            // Reload(false) reads the saved file instead of resetting to defaults. Tests that keep
            // the returned state can call Save and Reload on it later.
            return GameState.Instance.Reload(false);
        }

        /// <summary>Plays the current level in a scene with a level director.</summary>
        static void Play(bool win)
        {
            // Plays need a LevelDirector with a BehaviorTree. One is created only if none exists,
            // so repeated plays in a test reuse the same director.
            if (LevelDirector.Instance == null)
                new GameObject("director", typeof(BehaviorTree), typeof(LevelDirector));
            // StartLevel must come before EndLevel. Later tests expect a win to move LevelId on by
            // one and a loss to keep it and cost a life.
            ProgressController.Instance.StartLevel();
            ProgressController.Instance.EndLevel(win);
        }

        /// <summary>The player comes back later: the saved timer of an element started seconds earlier.</summary>
        static void Rewind(string element, int seconds)
        {
            // Saves first so the file holds the live timer before it is edited, for example the
            // lives timer started by DropLive just before.
            GameState.Instance.Save();
            var path = GameState.GetStatePath(false);
            var doc = new XmlDocument();
            doc.Load(path);
            var node = (XmlElement)doc.SelectSingleNode("root/" + element);
            // Lowers the stored start_time by the given seconds. Repeated calls stack, because
            // each one reads the value the previous call wrote.
            node.SetAttribute("start_time", (long.Parse(node.GetAttribute("start_time")) - seconds).ToString());
            doc.Save(path);
            // Reloading makes the controllers read the edited start time. The frame that follows
            // lets them apply the elapsed time, e.g. refill lives or end immortality.
            GameState.Instance.Reload(false);
            Engine.RunFrame();
        }

        [Fact]
        public void SaveLoadBackupAndReset()
        {
            // A new save starts as the first session, with 100 coins, 5 lives and level "0-0-0",
            // as the reset asserts below show.
            var state = Fresh();
            Assert.True(state.IsFirstSession);
            BalanceController.Instance.AddCoins(25);
            // Win moves the level from "0-0-0" to "0-0-1", and the drop takes lives from 5 to 4.
            // Coins are 100 + 25 = 125 and winning adds none.
            Play(true);
            LivesController.Instance.DropLive();
            state.Save();
            // The file is written twice here. The corrupt write below is expected to be ignored,
            // and the reload still returns these values.
            state.Save();

            state.Reload(false);
            Assert.False(state.IsFirstSession);
            Assert.Equal(125, BalanceController.Instance.Coins);
            Assert.Equal(4, LivesController.Instance.Lives);
            Assert.Equal("0-0-1", ProgressController.Instance.LevelId.String());

            // Truncated XML that cannot be parsed. The reload must still give 125 coins and
            // TotalLevel 1 rather than failing or falling back to defaults.
            File.WriteAllText(GameState.GetStatePath(false), "<root><balance coins=");
            state.Reload(false);
            Assert.Equal(125, BalanceController.Instance.Coins);
            Assert.Equal(1, ProgressController.Instance.LevelId.TotalLevel);

            // Reload(true) discards the save and starts over: first session again, with the
            // default coins, lives and level.
            state.Reload(true);
            Assert.True(state.IsFirstSession);
            Assert.Equal(100, BalanceController.Instance.Coins);
            Assert.Equal(5, LivesController.Instance.Lives);
            Assert.Equal("0-0-0", ProgressController.Instance.LevelId.String());
        }

        [Fact]
        public void UploadAndTakeTheServersSave()
        {
            // A local save server, with SAVE_LINK pointed at it, takes the place of the remote
            // service for both upload and download.
            using var server = new SaveServer.Server();
            Environment.SetEnvironmentVariable("SAVE_LINK", server.SaveLink);
            // Gives the Facebook stub a logged-in user. The id "fb42" is the key the server stores
            // the save under.
            FB.User = new Dictionary<string, object> { { "id", "fb42" }, { "name", "Ivan Petrov" }, { "first_name", "Ivan" } };
            try
            {
                var state = Fresh();
                // Uploading is expected to fail before social login, even with a user present on
                // the stub.
                Assert.False(state.SaveAndUpload());
                SocialController.Instance.TryLogin(null);
                Assert.True(SocialController.Instance.IsLogged);
                Assert.Equal("Ivan", SocialController.Instance.CurrentUser.DisplayName);

                BalanceController.Instance.AddCoins(400);
                var uploaded = false;
                // After login SaveAndUpload returns true at once. The upload finishes later, so
                // the callback sets a flag that RunUntil waits on.
                Assert.True(state.SaveAndUpload(e => uploaded = true));
                RunUntil(() => uploaded);
                // The uploaded save holds 100 + 400 = 500 coins.
                Assert.Contains("coins=\"500\"", server.Saves["fb42"]);

                // Local coins fall to 50. Taking the server's side of the conflict must bring back
                // the uploaded 500, which arrives asynchronously.
                BalanceController.Instance.RemoveCoins(450);
                SocialController.Instance.ResolveConflictTheirs();
                RunUntil(() => BalanceController.Instance.Coins == 500);
                Assert.Equal("fb42", SocialController.Instance.CurrentUser.FacebookId);
            }
            finally
            {
                FB.LogOut();
                FB.User = null;
                Environment.SetEnvironmentVariable("SAVE_LINK", null);
            }
        }

        [Fact]
        public void LevelConfigurationLookups()
        {
            Fresh();
            var confs = ConfsController.Instance;
            // A default LevelId is the first location. The five-argument form's first three values
            // match the "location-chapter-level" text that String() prints.
            Assert.Equal("Paris", confs.FindLocationInfo(new LevelId()).Name);
            Assert.Equal("Chapter2", confs.FindChapterInfo(new LevelId(0, 1, 0, 0, 0)).Name);
            var level = confs.FindLevelInfo(new LevelId(0, 1, 1, 0, 0));
            // Level 0-1-1 is the config used by the objectives test: goal 250, time limit 200, 10
            // guests, a custom objective of 5 "Trash" events.
            Assert.Equal(("Level_2_2", "Night", 250, 200, 10, "Trash", 5), (level.SceneName, level.DirectorName, level.Scores.Goal, level.TimeLimit, level.Guests, level.Custom.EventName, level.Custom.Count));
            Assert.True(level.NoExpire && level.NoTrash && level.NoBanished);
            Assert.Equal(3, confs.FindLevelId("Level_2_1").TotalLevel);
            Assert.Equal(4, confs.FindLevelId("Level_2_2", "Night").TotalLevel);
            // The scene Level_2_2 is listed only with the "Night" director, so a lookup with the
            // default director finds nothing.
            Assert.Null(confs.FindLevelId("Level_2_2", LevelInfo.DefaultDirector));
            // The last configured level is 0-1-1, whose TotalLevel is 4. Level 0-0-3 and chapter
            // 0-2 don't exist, as the null lookups below show.
            Assert.Equal("0-1-1", confs.GetLastLevel().String());
            var booster = confs.GetBoosterInfo(BoosterName.SuperHostess);
            // SuperHostess opens at level 1, costs 120 and comes in packs of 3. The chest reward
            // test expects exactly one pack.
            Assert.Equal((1, 120, 3), (booster.MinLevel, booster.Price, booster.PackAmount));

            Assert.Null(confs.FindLevelInfo(new LevelId(0, 0, 3, 0, 0)));
            Assert.Null(confs.FindLevelInfo(new LevelId(0, 2, 0, 0, 0)));
            Assert.Null(confs.FindChapterInfo(new LevelId(1, 0, 0, 0, 0)));
            Assert.Null(confs.FindLocationInfo(new LevelId(-1, 0, 0, 0, 0)));
            Assert.Null(confs.FindLevelId("Nowhere"));
        }

        [Fact]
        public void CoinsChangeFireAndSave()
        {
            var state = Fresh();
            var seen = new List<int>();
            // Subscribes with the test as owner so UnsubscribeAll can drop the handler before
            // later events.
            EventManager.Subscribe<Coins_CountChange>(this, e => seen.Add(e.Coins));
            BalanceController.Instance.AddCoins(50);
            BalanceController.Instance.RemoveCoins(30);
            EventManager.UnsubscribeAll(this);
            // Each change fires with the new total: 100 + 50 = 150, then 150 - 30 = 120.
            Assert.Equal(new[] { 150, 120 }, seen);
            state.Reload(false);
            Assert.Equal(120, BalanceController.Instance.Coins);
        }

        [Fact]
        public void BoostersActivateAndComeBack()
        {
            var state = Fresh();
            var boosters = BoostersController.Instance;
            Assert.NotNull(BoostersController.GetSprite(BoosterName.SuperCoon, "icon"));
            boosters.AddBooster(BoosterName.SuperBellboy, 2);
            // Activating doesn't change the count, which stays at the 2 just added.
            boosters.ActivateBooster(BoosterName.SuperBellboy);
            Assert.True(boosters.IsBoosterActive(BoosterName.SuperBellboy));
            Assert.Equal(2, boosters.GetBoosterCount(BoosterName.SuperBellboy));

            // Deactivating all with true is expected to raise the count from 2 to 3, and the
            // reload shows the 3 was saved.
            boosters.DeactivateAllBoosters(true);
            Assert.False(boosters.IsBoosterActive(BoosterName.SuperBellboy));
            Assert.Equal(3, boosters.GetBoosterCount(BoosterName.SuperBellboy));
            state.Reload(false);
            Assert.Equal(3, BoostersController.Instance.GetBoosterCount(BoosterName.SuperBellboy));

            // The controller instance is read again because the reload may have replaced it.
            boosters = BoostersController.Instance;
            boosters.ActivateBooster(BoosterName.SuperBellboy);
            // A second activation of an already active booster, followed by one deactivation, must
            // leave it inactive with the count still 3.
            boosters.ActivateBooster(BoosterName.SuperBellboy);
            boosters.DeactivateBooster(BoosterName.SuperBellboy);
            Assert.False(boosters.IsBoosterActive(BoosterName.SuperBellboy));
            Assert.Equal(3, boosters.GetBoosterCount(BoosterName.SuperBellboy));
        }

        [Fact]
        public void LivesRefillOverTime()
        {
            Fresh();
            var counts = new List<int>();
            EventManager.Subscribe<Lives_CountChange>(this, e => counts.Add(e.Lives));
            // Three drops take lives from 5 to 2 and fire 4, 3, 2. The first drop starts a refill
            // timer of about 1800 seconds.
            for (int i = 0; i < 3; i++)
                LivesController.Instance.DropLive();
            Assert.Equal(2, LivesController.Instance.Lives);
            Assert.InRange(LivesController.Instance.LiveTimer.Sec, 1795, 1800);

            // 3700 seconds is two full 1800-second refills with 100 left, so lives go 2 -> 4 and
            // the timer shows about 1800 - 100 = 1700.
            Rewind("lives", 3700);
            Assert.Equal(4, LivesController.Instance.Lives);
            Assert.InRange(LivesController.Instance.LiveTimer.Sec, 1695, 1700);
            // 100000 seconds is far beyond the three refills needed, so lives cap at 5 and the
            // timer stops at zero.
            Rewind("lives", 100000);
            EventManager.UnsubscribeAll(this);
            Assert.Equal(5, LivesController.Instance.Lives);
            Assert.True(LivesController.Instance.LiveTimer.IsZero);
            // The refill events after the first three must include 4 and end at 5. How many fire
            // and in what order beyond that is left open.
            Assert.Equal(new[] { 4, 3, 2 }, counts.Take(3));
            Assert.Contains(4, counts.Skip(3));
            Assert.Equal(5, counts.Last());
        }

        [Fact]
        public void TimeZoneTimerTicksThroughItsPeriod()
        {
            var tz = Environment.GetEnvironmentVariable("TZ");
            Environment.SetEnvironmentVariable("TZ", "Etc/GMT+5"); // a device five hours behind UTC
            // TimeZoneInfo caches the local zone, so the cache is cleared after setting TZ and
            // again after restoring it, or the change wouldn't be seen.
            TimeZoneInfo.ClearCachedData();
            try
            {
                var timer = OffTimer.Zero;
                // Starts a 600-second timer from the device's local time, not UTC, so a timer that
                // stops ticking at once would show a time-zone offset error.
                timer.PostInit(OffTimer.CurrentTimeZoneTime, TimeDelta.FromSec(600), true);
                Assert.True(timer.IsTicking);
            }
            finally
            {
                Environment.SetEnvironmentVariable("TZ", tz);
                TimeZoneInfo.ClearCachedData();
            }
        }

        [Fact]
        public void ImmortalityHoldsUntilItRunsOut()
        {
            Fresh();
            LivesController.Instance.DropLive();
            // Becoming immortal is expected to refill lives: the drop above left 4, and the assert
            // below sees 5.
            ImmortalityController.Instance.BecomeImmortal(600);
            Assert.True(ImmortalityController.Instance.IsImmortal);
            Assert.Equal(5, LivesController.Instance.Lives);
            // While immortal, dropping a life has no effect.
            LivesController.Instance.DropLive();
            Assert.Equal(5, LivesController.Instance.Lives);

            // 598 of the 600 seconds have passed, so immortality still holds. The next rewind adds
            // 3 for a total of 601 and ends it.
            Rewind("immortality", 598);
            Assert.True(ImmortalityController.Instance.IsImmortal);
            Rewind("immortality", 3);
            Assert.False(ImmortalityController.Instance.IsImmortal);
            // Once immortality is over, drops count again: 5 -> 4.
            LivesController.Instance.DropLive();
            Assert.Equal(4, LivesController.Instance.Lives);
        }

        [Fact]
        public void ChapterChestRewardGrantedOnce()
        {
            var state = Fresh();
            // Reward time is already on after two wins, and the third win, at the chapter's end,
            // makes the pending reward the last one at level 3.
            Play(true);
            Play(true);
            Assert.True(ChapterChestController.Instance.IsRewardTime);
            Play(true);
            var chest = ChapterChestController.Instance;
            Assert.True(chest.IsRewardTime);
            Assert.True(chest.GetRewardInfo().IsLast);
            Assert.Equal(3, chest.GetRewardInfo().Level);

            chest.GainReward();
            // Only the first GainReward pays out. Coins are 100 + 100 = 200, not 300, plus one
            // SuperHostess pack of 3 and immortality.
            chest.GainReward();
            Assert.False(chest.IsRewardTime);
            Assert.Equal(200, BalanceController.Instance.Coins);
            Assert.Equal(3, BoostersController.Instance.GetBoosterCount(BoosterName.SuperHostess));
            Assert.True(ImmortalityController.Instance.IsImmortal);
            // The claimed state is saved, so the reward is not offered again after a reload.
            state.Reload(false);
            Assert.False(ChapterChestController.Instance.IsRewardTime);
            Assert.Equal(200, BalanceController.Instance.Coins);
        }

        [Fact]
        public void LocaleTranslatesAndDownloads()
        {
            using var server = new SaveServer.Server();
            Environment.SetEnvironmentVariable("SAVE_LINK", server.SaveLink);
            try
            {
                var state = Fresh();
                var locale = LocaleController.Instance;
                // TransFormat fills the key's {0} placeholder with the argument.
                Assert.Equal("Уровень 3", locale.TransFormat("PlayWindow.Title", 3));
                Assert.Equal("Сундук получен", locale.Trans("Tooltip.Chest.Gained"));
                // An unknown key comes back unchanged from Trans, and also from TransFormat with
                // an argument.
                Assert.Equal("No.Such.Key", locale.Trans("No.Such.Key"));
                Assert.Equal("Lives.TimeHoursMins", locale.TransFormat("Lives.TimeHoursMins", 1));
                SocialController.Instance.SetPlayerName("Ваня");
                // A set player name is filled into notification texts.
                Assert.Equal("Гости заждались, Ваня!", locale.Trans("Notification.TwoDays"));

                // The server now serves a replacement locale file. Checking for a new locale
                // downloads it into persistentDataPath, and the test waits until the file appears.
                server.Locales["LocaleRussian.xml"] = "<root><PlayWindow><Title text=\"Этаж {0}\"/></PlayWindow></root>";
                locale.TryCheckNewLocale();
                RunUntil(() => File.Exists(Path.Combine(Application.persistentDataPath, "LocaleRussian.xml")));
                // The downloaded file is only applied on refresh. After the reload it is still
                // used, so the saved file replaces the built-in text.
                locale.TryRefreshLocale();
                Assert.Equal("Этаж 3", locale.TransFormat("PlayWindow.Title", 3));
                state.Reload(false);
                Assert.Equal("Этаж 3", LocaleController.Instance.TransFormat("PlayWindow.Title", 3));
            }
            finally
            {
                Environment.SetEnvironmentVariable("SAVE_LINK", null);
            }
        }

        [Fact]
        public void LeavingWithLivesShortSchedulesARefillNotice()
        {
            Fresh();
            // Losing focus with full lives schedules no refill notice.
            Engine.Focus(false);
            Assert.Empty(AndroidNotificationCenter.Scheduled);

            LivesController.Instance.DropLive();
            Engine.Focus(false);
            // With one life lost, losing focus schedules exactly one notification on the one
            // registered channel, due about 1800 seconds from now.
            var (notification, channel) = AndroidNotificationCenter.Scheduled.Values.Single();
            Assert.Equal(AndroidNotificationCenter.Channels.Keys.Single(), channel);
            Assert.Contains("жизни восстановлены", notification.Text);
            Assert.InRange((notification.FireTime - DateTime.UtcNow).TotalSeconds, 1790, 1800);

            // Regaining focus clears the schedule, so a notice isn't left pending while the player
            // is in the game.
            Engine.Focus(true);
            Assert.Empty(AndroidNotificationCenter.Scheduled);
        }

        [Fact]
        public void AnalyticsReachEveryService()
        {
            Fresh();
            var analytics = AnalyticsController.Instance;
            // Sends "Ping" again and again until one reaches the Firebase log or 2000 ms pass, so
            // the later checks don't run before Firebase records events.
            SpinWait.SpinUntil(() => { analytics.CustomEvent("Ping"); return Firebase.Analytics.FirebaseAnalytics.Logged.Any(e => e.Name == "Ping"); }, 2000);
            analytics.CustomEvent("ShopOpened", new Dictionary<string, object> { { "from", "menu" }, { "coins", 100 } });
            // Spending 30 coins is expected as a DevToDev currency accrual of 30 with type
            // Purchased, and as a Unity ItemSpent in "coins".
            BalanceController.Instance.RemoveCoins(30);
            BoostersController.Instance.ActivateBooster(BoosterName.SuperBellboy);
            // The win at level "0-0-0" is expected to start and end a DevToDev progression event,
            // and to count the active SuperBellboy as one spent.
            Play(true);

            var d2d = DevToDev.Analytics.Calls;
            Assert.Equal("menu", ((DevToDev.Data.CustomEventParams)d2d.Last(c => c.Args[0].Equals("ShopOpened")).Args[1]).Params["from"]);
            Assert.Contains(d2d, c => c.Call == "CurrencyAccrual" && c.Args[0].Equals(30) && c.Args[2].Equals(DevToDev.AccrualType.Purchased));
            Assert.Contains(d2d, c => c.Call == "StartProgressionEvent" && c.Args[0].Equals("0-0-0"));
            var end = (DevToDev.Data.LocationEventParams)d2d.Last(c => c.Call == "EndProgressionEvent").Args[1];
            Assert.True(end.SuccessfulCompletion);
            Assert.Equal(1, end.Spent["SuperBellboy"]);

            var unity = UnityEngine.Analytics.AnalyticsEvent.Calls;
            Assert.Contains(unity, c => c.Call == "ItemSpent" && c.Args[3].Equals("coins"));
            Assert.Contains(unity, c => c.Call == "LevelComplete" && c.Args[0].Equals("0-0-0"));
            Assert.Contains(FB.Calls, c => c.Args[0].Equals("level_completed"));
            // The Firebase level end carries one parameter per spent booster, named with a
            // "spent_" prefix.
            Assert.Contains(Firebase.Analytics.FirebaseAnalytics.Logged, e => e.Name == "level_end" && e.Parameters.Any(p => p.Name == "spent_SuperBellboy"));
        }

        [Fact]
        public void WonLevelMovesOnLostLevelCostsALife()
        {
            Fresh();
            var pushes = 0;
            // Counts Level_Pushed events. Three wins must fire three.
            EventManager.Subscribe<Level_Pushed>(this, e => pushes++);
            var progress = ProgressController.Instance;
            Play(true);
            Assert.Equal("0-0-1", progress.LevelId.String());
            Assert.Equal(5, LivesController.Instance.Lives);
            // The score target is 100 while level 0-0-0 is current. After loading MainMenu and a
            // frame it becomes 150, the next level's goal.
            Assert.Equal(100, ObjectivesController.ScoreObjective.TargetScore);
            UnityEngine.SceneManagement.SceneManager.LoadScene("MainMenu");
            Engine.RunFrame();
            Assert.Equal(150, ObjectivesController.ScoreObjective.TargetScore);
            Assert.True(progress.levelJustCompleted.ChestBar && progress.levelJustCompleted.MenuTutorOnce);

            Play(true);
            // Two more wins go 0-0-1 -> 0-0-2 -> 0-1-0, crossing into chapter 1 at TotalLevel 3.
            // OutroScene names the outro of the chapter just finished.
            Play(true);
            EventManager.UnsubscribeAll(this);
            Assert.Equal(3, pushes);
            Assert.Equal("0-1-0", progress.LevelId.String());
            Assert.Equal(3, progress.LevelId.TotalLevel);
            Assert.Equal("Outro_1", progress.OutroScene);

            // A loss keeps the level, costs one life (5 -> 4) with a refill timer just under 1800
            // seconds, and clears the chest-bar flag of the last completion.
            Play(false);
            Assert.Equal("0-1-0", progress.LevelId.String());
            Assert.Equal(4, LivesController.Instance.Lives);
            Assert.True(LivesController.Instance.LiveTimer.Sec > 1790);
            Assert.False(progress.levelJustCompleted.ChestBar);
        }

        [Fact]
        public void LevelObjectivesCountCompleteAndFail()
        {
            var level = new GameObject("level").AddComponent<LevelController>();
            // Disabled so that only its hotel field is used.
            level.enabled = false; // only the hotel's holder: no level starts, the starter drives the state
            Fresh();
            level.hotel = ScriptableObject.CreateInstance<HotelConfig>();
            var banish = ScriptableObject.CreateInstance<OrderItemAsset>();
            // The hotel's banish orders hold one asset. An expired order with this asset counts as
            // banished, and one with any other asset counts only as expired.
            HotelConfig.Instance.banishOrders = new OrderAsset[] { banish };
            // Objectives follow director events such as "Trash", so a director must exist before
            // they are built.
            var director = new GameObject("director", typeof(BehaviorTree), typeof(LevelDirector)).GetComponent<BehaviorTree>();
            var objectives = ObjectivesController.Instance;
            // Built from level 0-1-1: goal 250, 10 guests, 200-second limit, 5 Trash, and the
            // no-expire, no-trash and no-banish rules.
            objectives.BuildObjectives(ConfsController.Instance.FindLevelInfo(new LevelId(0, 1, 1, 0, 0)));
            objectives.StartObjectives();
            ObjectivesController.TimeObjective.Start(); // as the level does when play starts

            // 260 is over the 250 goal.
            ObjectivesController.ScoreObjective.Score = 260;
            Assert.True(ObjectivesController.ScoreObjective.IsComplete);
            for (int i = 0; i < 10; i++)
                EventManager.Fire(new Objective_GuestServed());
            Assert.Equal(10, ObjectivesController.GuestsObjective.GuestsServed);
            // Serving the tenth of 10 guests is expected to end play for this objective.
            Assert.False(ObjectivesController.GuestsObjective.AllowToContinue);

            var custom = ObjectivesController.CustomObjective;
            Assert.Equal((ObjectiveType.Trash, 5), (custom.Type, custom.Count));
            for (int i = 0; i < 5; i++)
            {
                Assert.False(custom.IsComplete);
                // Each "Trash" event counts one. The objective completes on the fifth and then
                // goes inactive.
                director.SendEvent("Trash");
            }
            Assert.True(custom.IsComplete);
            Assert.False(custom.IsActive);
            director.SendEvent("Trash");
            // An extra event after completion is expected to leave Count at 0.
            Assert.Equal(0, custom.Count);

            // 199 one-second steps stay inside the 200-second limit. Two more reach 201 and force
            // the level to end.
            Engine.RunFor(199, 1f);
            Assert.False(ObjectivesController.TimeObjective.ForceLevelEnd);
            Engine.RunFor(2, 1f);
            Assert.True(ObjectivesController.TimeObjective.ForceLevelEnd);

            var order = ScriptableObject.CreateInstance<OrderItem>();
            order.asset = ScriptableObject.CreateInstance<OrderItemAsset>();
            EventManager.Fire(new Objective_OrderExpired(order));
            // An expired order with an ordinary asset fails NoExpired but not NoBanished.
            Assert.True(ObjectivesController.NoExpired.IsFailed);
            Assert.False(ObjectivesController.NoBanished.IsFailed);
            order.asset = banish;
            EventManager.Fire(new Objective_OrderExpired(order));
            Assert.True(ObjectivesController.NoBanished.ForceLevelEnd);
            Assert.False(ObjectivesController.NoTrash.IsFailed);
            // Failing NoTrash by hand leaves it not complete.
            ObjectivesController.NoTrash.Failed();
            Assert.False(ObjectivesController.NoTrash.IsComplete);
        }

        [Fact]
        public void PauseHoldsWhileAnyOwnerPauses()
        {
            Fresh();
            var pause = PauseController.Instance;
            object a = "window", b = "bark";
            // Pause is held per owner. Owner b pauses twice but one UnpauseBy releases it, as the
            // time checks below show.
            pause.PauseBy(a);
            pause.PauseBy(b);
            pause.PauseBy(b);
            var before = Time.time;
            Engine.RunFrames(3);
            pause.UnpauseBy(a);
            Engine.RunFrames(3);
            // Time.time doesn't move while b still pauses, even after a has unpaused.
            Assert.Equal(before, Time.time);
            pause.UnpauseBy(b);
            Engine.RunFrame();
            Assert.True(Time.time > before);

            pause.PauseBy(a);
            pause.PauseBy(b);
            // UnpauseAll releases every owner and restores a time scale of 1.
            pause.UnpauseAll();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void SettingsAreSaved()
        {
            var state = Fresh();
            SettingsController.Instance.MusicOn = false;
            SettingsController.Instance.SoundsOn = false;
            state.Reload(false);
            // Both settings are saved off. Reload(true) brings back the defaults, both on.
            Assert.False(SettingsController.Instance.MusicOn || SettingsController.Instance.SoundsOn);
            state.Reload(true);
            Assert.True(SettingsController.Instance.MusicOn && SettingsController.Instance.SoundsOn);
        }

        [Fact]
        public void PlayerNameSavedAndUsed()
        {
            var state = Fresh();
            SocialController.Instance.SetPlayerName("Маша");
            state.Reload(false);
            Assert.Equal("Маша", SocialController.Instance.CurrentUser.DisplayName);
            // The saved name is used in the lives notification text as well as the display name.
            Assert.StartsWith("Маша, все жизни", LocaleController.Instance.Trans("Notification.Lives"));
        }

        [Fact]
        public void OlderSaveIsMigrated()
        {
            var state = Fresh();
            state.Save();
            var path = GameState.GetStatePath(false);
            // Sets the saved version to "0.9" to simulate a save made by an older build.
            File.WriteAllText(path, File.ReadAllText(path).Replace("version=\"" + Application.version + "\"", "version=\"0.9\""));
            Assert.Contains("version=\"0.9\"", File.ReadAllText(path));
            state.Reload(false);
            // Loading the older save moves the version to the running build's version, and the
            // next Save writes that back.
            Assert.Equal(Application.version, VersionController.Instance.Version);
            state.Save();
            Assert.Contains("version=\"" + Application.version + "\"", File.ReadAllText(path));
        }

        [Fact]
        public void CutSceneFlagsSaved()
        {
            var state = Fresh();
            Assert.False(FirstCutSceneController.Instance.Watched);
            // HelloCoon needs an Animation component. The first frame starts it, and ending it and
            // running another frame marks the first cutscene as watched.
            var hello = new GameObject("hello", typeof(Animation)).AddComponent<HelloCoon>();
            Engine.RunFrame();
            hello.End();
            Engine.RunFrame();
            CutscenesStateController.Instance.LastSkipped = "Intro_1_1";

            state.Reload(false);
            Assert.True(FirstCutSceneController.Instance.Watched);
            Assert.Equal("Intro_1_1", CutscenesStateController.Instance.LastSkipped);
        }

        [Fact]
        public void ProgressEdgeRules()
        {
            Fresh();
            var progress = ProgressController.Instance;
            var boosters = BoostersController.Instance;
            // A count of -1 leaves SuperCoon unusable, so activating it fails.
            boosters.AddBooster(BoosterName.SuperCoon, -1);
            boosters.ActivateBooster(BoosterName.SuperCoon);
            Assert.False(boosters.IsBoosterActive(BoosterName.SuperCoon));
            boosters.ActivateBooster(BoosterName.SuperHostess);
            // SuperHostess was active with no count. After a loss it must be inactive with a count
            // of 0, not negative.
            Play(false);
            Assert.False(boosters.IsBoosterActive(BoosterName.SuperHostess));
            Assert.Equal(0, boosters.GetBoosterCount(BoosterName.SuperHostess));

            // Becoming immortal refills the life the first loss cost, and a loss while immortal
            // keeps 5. Once removed, a loss takes 5 -> 4.
            ImmortalityController.Instance.BecomeImmortal(600);
            Play(false);
            Assert.Equal(5, LivesController.Instance.Lives);
            ImmortalityController.Instance.RemoveImmortal();
            Play(false);
            Assert.Equal(4, LivesController.Instance.Lives);

            // The starting level is still 0-0-0 because the three plays were losses. Four wins
            // reach 0-1-1, the last configured level, and the game isn't ended yet.
            for (int i = 0; i < 4; i++)
                Play(true);
            Assert.False(progress.IsLevelsEnded());
            // One more win goes past the last level to "0-1-2", TotalLevel 5, which has no config.
            // Only then does IsLevelsEnded become true.
            Play(true);
            Assert.True(progress.IsLevelsEnded());
            Assert.Equal("0-1-2", progress.LevelId.String());
            Assert.Equal(5, progress.LevelId.TotalLevel);
            Assert.Null(ConfsController.Instance.FindLevelInfo(progress.LevelId));
        }
    }
}
