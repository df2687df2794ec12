/*
 * Tests that drive the game's menu windows through a simulated engine and check what each window
 * shows and changes. Each test sets up a profile with Won, opens the menu with Menu, presses
 * buttons by invoking their onClick handlers, and advances time with Engine.RunFor so window
 * transitions finish before the next check. The window on top is read through Top, which is null
 * once every window is closed. The base World class gives each test a fresh engine and its own
 * data folder, so coins, lives and boosters start from the new profile's values in every test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using EvbeRo;
using EvbeRo.State;
using EvbeRo.UI;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game.Tests.MenuTests;

namespace Game.Tests
{
    public class WindowTests : World
    {
        /// <summary>A fresh profile that has won its first levels.</summary>
        static void Won(int levels)
        {
            GameState.TryCreate();
            GameState.Instance.Reload(false);
            for (int i = 0; i < levels; i++)
                ProgressController.Instance.EndLevel(true);
        }

        /// <summary>
        /// Null when no window is open, which the tests use to check that a button closed
        /// everything.
        /// </summary>
        static WindowController Top => WindowManager.Instance.CurrentWindow;

        /// <summary>
        /// The button is looked up by child name, so a missing child throws rather than being
        /// skipped; the half second afterwards lets the click's window transition settle.
        /// </summary>
        static void Click(Component window, string button)
        {
            window.transform.Find(button).GetComponent<Button>().onClick.Invoke();
            Engine.RunFor(0.5f);
        }

        static PlayWindow OpenPlay()
        {
            Find<Button>("Play").onClick.Invoke();
            Engine.RunFor(0.5f);
            return Top.GetComponent<PlayWindow>();
        }

        /// <summary>The scene the loading path ends in.</summary>
        static string Loaded()
        {
            // Bounded at 200 frames; if loading never ends, the loading scene's name is returned
            // and the caller's assert fails.
            for (int i = 0; i < 200 && SceneManager.GetActiveScene().name == ScenesController.LoadingScene; i++)
                Engine.RunFrame();
            return SceneManager.GetActiveScene().name;
        }

        [Fact]
        public void PlayWindowShowsTheLevelTogglesBoostersAndPlayLoadsTheLevel()
        {
            // Two wins make level 3 the next level, which has a score goal of 200, a build goal of
            // 3 and the no-trash rule.
            Won(2);
            Menu();
            var play = OpenPlay();
            Assert.Equal("Уровень 3", play.title.text);
            Assert.Equal("200", play.scoreObj.GetComponentInChildren<TMP_Text>().text);
            Assert.Equal("3", play.buildObj.GetComponentInChildren<TMP_Text>().text);
            Assert.Equal(ObjectiveType.Build, play.buildObj.GetComponent<ObjectiveIcon>().type);
            Assert.Equal("Objectives/Build", play.buildObj.GetComponent<Image>().sprite.name);
            Assert.Equal(LocaleController.Instance.Trans("Tooltip.Goal.Build"), play.buildObj.GetComponent<TooltipSummoner>().Text);
            Assert.True(play.noTrash.activeSelf && !play.noExpired.activeSelf && !play.noBanished.activeSelf);
            Assert.Equal(LocaleController.Instance.Trans("Tooltip.Goal.NoTrash"), play.noTrash.GetComponent<TMP_Text>().text);
            var buttons = play.boostersPlace.GetComponentsInChildren<BoosterButton>();
            Assert.Equal(new[] { "1", "1", "1" }, buttons.Select(b => b.count.text));
            Assert.Equal("Boosters/SuperHostess", buttons[1].icon.sprite.name);

            // Activating a booster takes it from the stock at once, so the shown count drops from
            // 1 to 0 while the window is still open.
            buttons[0].GetComponent<Button>().onClick.Invoke();
            Assert.True(BoostersController.Instance.IsBoosterActive(BoosterName.SuperBellboy) && buttons[0].active.activeSelf);
            Assert.Equal("0", buttons[0].count.text);
            play.transform.Find("Play").GetComponent<Button>().onClick.Invoke();
            // One frame is enough to reach the loading scene; Loaded then waits for the level
            // scene itself.
            Engine.RunFrame();
            Assert.Equal(ScenesController.LoadingScene, SceneManager.GetActiveScene().name);
            Assert.Equal("Level_1_3", Loaded());
            // The booster chosen in the window is still active after the scene change.
            Assert.True(BoostersController.Instance.IsBoosterActive(BoosterName.SuperBellboy));
        }

        [Fact]
        public void EarlyBoostersAreLockedClosingGivesBoostersBackAndPlayGoesToTheIntro()
        {
            // Without Won the profile has won nothing, so only the first booster is unlocked.
            Menu();
            var buttons = OpenPlay().boostersPlace.GetComponentsInChildren<BoosterButton>();
            Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.GetComponent<Button>().interactable));
            Assert.True(buttons[2].locked.activeSelf && !buttons[0].locked.activeSelf);
            // Each click toggles the booster: two clicks leave it off, the third turns it on again
            // before the window is closed.
            buttons[0].GetComponent<Button>().onClick.Invoke();
            buttons[0].GetComponent<Button>().onClick.Invoke();
            Assert.False(BoostersController.Instance.IsBoosterActive(BoosterName.SuperBellboy));
            buttons[0].GetComponent<Button>().onClick.Invoke();
            Click(Top, "Close");
            Assert.Null(Top);
            // Closing the window returns an active booster, so the count is back to 1.
            Assert.False(BoostersController.Instance.IsBoosterActive(BoosterName.SuperBellboy));
            Assert.Equal(1, BoostersController.Instance.GetBoosterCount(BoosterName.SuperBellboy));

            Click(OpenPlay(), "Play");
            // Playing the first level goes to its intro scene rather than the level itself.
            Assert.Equal("Intro_1_1", Loaded());
        }

        [Fact]
        public void BuyingABoosterPackTakesCoinsOrOpensTheShop()
        {
            Menu();
            var button = OpenPlay().boostersPlace.GetComponentInChildren<BoosterButton>();
            // Taking the one booster away leaves zero, so clicking the button opens the buy window
            // instead of toggling.
            BoostersController.Instance.AddBooster(BoosterName.SuperBellboy, -1);
            button.GetComponent<Button>().onClick.Invoke();
            Engine.RunFor(0.5f);
            var buy = Top.GetComponent<AdditionalWindow>();
            Assert.Equal(LocaleController.Instance.Trans("Boosters.SuperBellboy"), buy.title.text);
            Assert.Equal("300", buy.amountText.text);
            Assert.Equal("x3", buy.boostersPlace.GetComponentInChildren<TMP_Text>().text);

            // A pack costs 300 and the profile has 100 coins, so buying opens the shop and charges
            // nothing.
            buy.buyBtn.onClick.Invoke();
            Engine.RunFor(0.5f);
            Assert.True(Top.GetComponent<ShopWindow>());
            Assert.Equal(100, BalanceController.Instance.Coins);
            Assert.Equal("0", button.count.text);
            Click(Top, "Close");

            // 100 + 250 = 350 coins, enough for the pack: 350 - 300 leaves 50, the count goes from
            // 0 to 3, and the play window is on top again.
            BalanceController.Instance.AddCoins(250);
            buy.buyBtn.onClick.Invoke();
            Engine.RunFor(0.5f);
            Assert.Equal(50, BalanceController.Instance.Coins);
            Assert.Equal("3", button.count.text);
            Assert.True(Top.GetComponent<PlayWindow>());
        }

        [Fact]
        public void BuyingALifeOpensThePlayWindowAndAtFullLivesOnlyHides()
        {
            Menu();
            // Five drops take lives to zero, so tapping the lives widget offers one for 50 coins.
            for (int i = 0; i < 5; i++)
                LivesController.Instance.DropLive();
            Find<LivesWidget>("Lives").OnPointerClick(null);
            Engine.RunFor(0.5f);
            Assert.Equal("50", Top.GetComponent<AdditionalWindow>().amountText.text);
            Top.GetComponent<AdditionalWindow>().buyBtn.onClick.Invoke();
            Engine.RunFor(0.5f);
            // 100 - 50 leaves 50 coins, and buying a life goes straight on to the play window.
            Assert.Equal((1, 50), (LivesController.Instance.Lives, BalanceController.Instance.Coins));
            Assert.True(Top.GetComponent<PlayWindow>());
            Click(Top, "Close");

            LivesController.Instance.DropLive();
            Find<LivesWidget>("Lives").OnPointerClick(null);
            Engine.RunFor(0.5f);
            // Lives are refilled while the buy window is open, so buying only hides it: lives stay
            // at 5 and coins stay at 50.
            LivesController.Instance.RestoreAllLives();
            Top.GetComponent<AdditionalWindow>().buyBtn.onClick.Invoke();
            Engine.RunFor(0.5f);
            Assert.Null(Top);
            Assert.Equal((5, 50), (LivesController.Instance.Lives, BalanceController.Instance.Coins));
        }

        [Fact]
        public void ThePreloadedBuyWindowShownForABoosterThenForALifeBuysALife()
        {
            Menu();
            // After preloading, windows are reused, so the buy window first set up for a booster
            // is the same object later shown for lives.
            WindowManager.Instance.Preload();
            Engine.RunFor(0.5f);
            WindowManager.ShowWindow<AdditionalWindow>(w => w.Show(BoosterName.SuperBellboy));
            Engine.RunFor(0.5f);
            var buy = Top.GetComponent<AdditionalWindow>();
            Top.Hide();
            Engine.RunFor(0.5f);
            for (int i = 0; i < 5; i++)
                LivesController.Instance.DropLive();
            Find<LivesWidget>("Lives").OnPointerClick(null);
            Engine.RunFor(0.5f);
            // The reused window must now act for lives: buying gives one life for 50 coins instead
            // of a booster pack.
            Assert.Same(buy, Top.GetComponent<AdditionalWindow>());
            buy.buyBtn.onClick.Invoke();
            Engine.RunFor(0.5f);
            Assert.Equal((1, 50), (LivesController.Instance.Lives, BalanceController.Instance.Coins));
        }

        [Fact]
        public void ChestOpensOnATapAndGetGrantsTheRewardOnce()
        {
            Won(2);
            BuildScenes();
            ScenesController.Instance.ToMenu();
            // Up to 300 frames are allowed for the menu to load and show the chest window on its
            // own.
            for (int i = 0; i < 300 && !(Top && Top.GetComponent<ChestWindow>()); i++)
                Engine.RunFrame();
            var chest = Top.GetComponent<ChestWindow>();
            var get = chest.transform.Find("Get").GetComponent<Button>();
            Assert.True(chest.LittleChest.activeSelf && !chest.BigChest.activeSelf && chest.tapText.activeSelf);
            Assert.False(get.gameObject.activeSelf);
            // The menu stays blocked while the chest is waiting to be opened.
            Assert.True(MainMenuController.Instance.InterfaceBlocker.activeSelf);

            chest.OnPointerClick(null);
            Assert.True(chest.BoxOpener.GetBool("OpenChest"));
            var rewards = chest.GetComponentsInChildren<ChestRewardPlaceHolder>().ToList();
            Assert.Equal(new[] { "1", "50" }, rewards.Select(r => r.counter.text));
            Assert.Equal(new[] { "Boosters/SuperBellboy_big", "Chest/Coins" }, new[] { rewards[0].BoostIcon.sprite.name, rewards[1].SimpleIcon.sprite.name });
            // 2.5 seconds lets the opening animation finish, which makes Get clickable and brings
            // every reward back to its resting place.
            Engine.RunFor(2.5f);
            Assert.True(get.interactable && rewards.All(r => r.FLY.localPosition == Vector3.zero));

            get.onClick.Invoke();
            // Pressing twice must grant the reward once: 100 + 50 = 150 coins and 1 + 1 = 2
            // boosters, not double.
            get.onClick.Invoke();
            Engine.RunFor(1f);
            Assert.Null(Top);
            Assert.Equal(150, BalanceController.Instance.Coins);
            Assert.Equal(2, BoostersController.Instance.GetBoosterCount(BoosterName.SuperBellboy));
            // After this reward the bar is two thirds full, and its tooltip says the next chest is
            // one level away.
            Assert.Equal(2f / 3f, Find<Image>("ChapterChest/Bar").fillAmount, 3);
            Assert.Equal("Сундук через 1 ур.", Find<Image>("ChapterChest/Bar").GetComponentsInChildren<TooltipSummoner>().Last().Text);
            Assert.False(MainMenuController.Instance.InterfaceBlocker.activeSelf);
        }

        [Fact]
        public void AChestPendingOnALevelPastTheConfiguredChaptersHidesTheBarAndLeavesTheMenuFree()
        {
            Won(5);
            // Moving the profile to chapter 2 puts the pending chest on a chapter with no chest
            // settings, which hides the widget instead of blocking the menu.
            ProgressController.Instance.LevelId.Chapter = 2;
            GameState.Instance.Save();
            Menu();
            Assert.True(ChapterChestController.Instance.IsRewardTime);
            Assert.False(Find<ChapterChestWidget>("ChapterChest").gameObject.activeSelf);
            Assert.False(MainMenuController.Instance.InterfaceBlocker.activeSelf);
        }

        [Fact]
        public void ADifferentServerSaveAsksWhichToKeep()
        {
            // A local save server stands in for the remote one; SAVE_LINK points the game at it,
            // and FB.User sets the signed-in user the game reads.
            using var server = new SaveServer.Server();
            Environment.SetEnvironmentVariable("SAVE_LINK", server.SaveLink);
            FB.User = new Dictionary<string, object> { { "id", "fb42" }, { "first_name", "Ivan" } };
            try
            {
                Menu();
                SocialController.Instance.CurrentUser.FacebookId = "fb42";
                // 100 + 600 = 700 coins are saved to the server as this user's save, then the
                // local balance goes back to 100, so the two saves differ on login.
                BalanceController.Instance.AddCoins(600);
                server.Saves["fb42"] = File.ReadAllText(GameState.GetStatePath(false));
                BalanceController.Instance.RemoveCoins(600);
                SocialController.Instance.TryLogin(null);
                RunUntil(() => Top && Top.GetComponent<FacebookConflictWindow>());
                Engine.RunFor(0.5f);

                var conflict = Top;
                conflict.GetComponent<FacebookConflictWindow>().download.onClick.Invoke();
                // Download replaces local state with the server copy, bringing coins to 700.
                RunUntil(() => BalanceController.Instance.Coins == 700);
                BalanceController.Instance.RemoveCoins(50);
                // After spending 50, keep sends the local 650-coin state to the server, and the
                // test waits until the server copy shows it.
                conflict.GetComponent<FacebookConflictWindow>().keep.onClick.Invoke();
                RunUntil(() => server.Saves["fb42"].Contains("coins=\"650\""));
                Engine.RunFor(0.5f);
                Assert.True(Top.GetComponent<FacebookSuccessSyncWindow>());
                Assert.False(conflict.gameObject.activeSelf);
            }
            finally
            {
                // The sign-in, the fake user and the server link are static or process-wide, so
                // they are reset even when an assert fails.
                FB.LogOut();
                FB.User = null;
                Environment.SetEnvironmentVariable("SAVE_LINK", null);
            }
        }

        [Fact]
        public void ShopNewUpdateAndLastLevelWindowsOpenAndCloseAndTheIntroEndsInTheMenu()
        {
            Won(5);
            // Claiming the chest reward before the menu opens keeps the chest window from covering
            // the windows under test.
            ChapterChestController.Instance.GainReward();
            Menu();
            Find<Button>("Coins").onClick.Invoke();
            Engine.RunFor(0.5f);
            Assert.True(Top.GetComponent<ShopWindow>());
            // The shop leaves the game running at normal speed.
            Assert.Equal(1f, Time.timeScale);
            Click(Top, "Close");
            Assert.Null(Top);

            Find<Button>("Play").onClick.Invoke();
            Engine.RunFor(0.5f);
            // After five wins, Play shows the last-level window instead of the play window.
            Click(Top.GetComponent<LastLevelWindow>(), "Close");
            Assert.Null(Top);

            WindowManager.ShowWindow<NewUpdateWindow>();
            Engine.RunFor(0.5f);
            // The update button's only visible effect is the OpenURL line in the log, so the log
            // is captured and searched for the store address.
            var log = Logged(() => Click(Top.GetComponent<NewUpdateWindow>(), "Update"));
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=", log);
            Assert.Null(Top);

            // A bare intro object is enough to run the cutscene's End path without loading the
            // intro scene.
            new GameObject("Intro", typeof(Animation)).AddComponent<HelloCoon>();
            Engine.RunFrame();
            UnityEngine.Object.FindObjectOfType<HelloCoon>().End();
            Engine.RunFrames(2);
            Assert.Equal(ScenesController.MenuScene, SceneManager.GetActiveScene().name);
            Assert.True(MainMenuController.Instance && FirstCutSceneController.Instance.Watched);
            // Reloading the saved state shows that the watched flag was saved, not only set in
            // memory.
            GameState.Instance.Reload(false);
            Assert.True(FirstCutSceneController.Instance.Watched);
        }
    }
}
