/*
 * Exercises in-level boosters, Animator state behaviours, bark bubbles, Behavior Designer cutscene
 * and camera tasks and the tap mini-game in the shared level fixture, advancing Engine time by
 * frames or seconds and asserting on component fields, Animator bools and task statuses. Each test
 * creates its StateMachineBehaviour as a ScriptableObject and calls the enter, update and exit
 * hooks itself between engine frames. The order of those calls relative to RunFrame therefore sets
 * when each state reacts. Boosters are switched on through
 * BoostersController.Instance.ActivateBooster before the action they are meant to change.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Linq;
using EvbeRo;
using EvbeRo.Events;
using EvbeRo.Game;
using EvbeRo.Game.Routines;
using EvbeRo.State;
using EvbeRo.UI;
using EvbeRo.UI.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    using BarkBubble = EvbeRo.Game.BarkBubble;

    /// <summary>
    /// In-level boosters, cutscene and camera tasks, barks and the tap mini-game (issue 9), in the
    /// level that LevelTests builds. Animator states are entered and left by the test, as Unity would.
    /// </summary>
    public partial class LevelTests
    {
        /// <summary>
        /// The booster is activated before the bellboy exists, so this checks that it takes effect
        /// on a servant created afterwards and leaves the hostess alone.
        /// </summary>
        [Fact]
        public void SuperBellboyWalksBoostedWhileThePlainHostessKeepsHerForm()
        {
            BoostersController.Instance.ActivateBooster(BoosterName.SuperBellboy);
            var bellboy = Bellboy(0, null, go =>
            {
                // SpeedBooster starts disabled with both effects hidden, so any effect seen active
                // later was turned on by the booster code.
                var b = go.AddComponent<SpeedBooster>();
                (b.enabled, b.fx, b.heelsFx) = (false, Child(go.transform, "fx"), Child(go.transform, "heels"));
                b.fx.SetActive(false);
                b.heelsFx.SetActive(false);
            });
            // Pointing superFx at the bellboy's own object keeps it active, while the hostess's
            // glow starts off and must stay off because the booster belongs to the bellboy.
            bellboy.superFx = bellboy.gameObject;
            var hostess = Reception();
            hostess.superFx = Child(hostess.transform, "glow");
            hostess.superFx.SetActive(false);
            var booster = bellboy.GetComponent<SpeedBooster>();
            // One frame is enough for the walker speed to reach 16, and that speed fixes the
            // timing checked at the end.
            Engine.RunFrame();
            Assert.Equal((16f, true, false), (bellboy.GetComponent<PersonWalker>().speed, booster.fx.activeSelf, hostess.superFx.activeSelf));

            // The bell stands at x 8 and the bellboy at x 0, so at 16 units a second the walk
            // takes 0.5 s; that is why Time.time must be at least 0.5 when the work succeeds.
            Make<Interactable>("bell", 8).OnMouseDown();
            bellboy.LogicBehavior.EnableBehavior();
            Engine.RunFor(0.3f);
            // Entering this state partway through the walk must show the heels effect.
            ScriptableObject.CreateInstance<SuperBellboyState>().OnStateEnter(bellboy.animator, default, 0);
            Assert.True(booster.heelsFx.activeSelf);
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.InRange(Time.time, 0.5f, 1.2f);
        }

        [Fact]
        public void RocketRenewsEveryServableOrderAndCheersItsGuest()
        {
            routine.RootTask = new OrderRoutine { doneEvent = "item-received" };
            var waiting = Spawn(Perform(Asset<OrderItemAsset>(Servant.Role.Bellboy, 2, 4, 6, 5)));
            var idle = Spawn(null);
            int rockets = 0;
            new GameObject("rocket").AddComponent<RocketBooster>().onRocket.AddListener(() => rockets++);
            // After three seconds the waiting order has slowed to MEDIUM, so the jump back to FAST
            // below is visible.
            Engine.RunFor(3);
            Assert.Equal(Order.Speed.MEDIUM, waiting.order.speed);
            RocketBooster.Use();
            // Use resets the order clock t to 0, sets FAST and the Happy bool, and fires onRocket
            // exactly once.
            Assert.Equal((0f, Order.Speed.FAST, true, 1), (waiting.order.t, waiting.order.speed, waiting.animator.GetBool("Happy"), rockets));
            Assert.False(idle.animator.GetBool("Happy"));
        }

        [Fact]
        public void DjinnHitsEveryDjinnableInTurnThenHides()
        {
            // The djinn's pool clones the fx child of the prefabs, and fxTime is 1; one second
            // after the hide, every target's fx must be off.
            var djinn = Make<DjinnController>("djinn", 0, d => (d.booster, d.fxTime) = (Child(d.transform, "booster", typeof(Animator)), 1),
                go => go.AddComponent<ObjectPool>().sample = Child(prefabs, "fx"));
            djinn.booster.SetActive(false);
            // The targets stand at x 1, 2 and 3, so the fx position check compares three distinct
            // values.
            var targets = Enumerable.Range(1, 3).Select(i => Make<Djinnable>("target " + i, i)).ToArray();
            int hits = 0;
            foreach (var t in targets) t.onDjinn.AddListener(() => hits++);
            Assert.True(djinn.CanPlay);

            djinn.Play();
            var animator = djinn.booster.GetComponent<Animator>();
            var state = ScriptableObject.CreateInstance<DjinnState>();
            state.time = 0.2f;
            state.OnStateEnter(animator, default, 0);
            // Each engine frame is followed by one OnStateUpdate, so the state sees time pass in
            // steps of Engine.DefaultDeltaTime.
            void Run(float seconds) { for (float t = 0; t < seconds; t += Engine.DefaultDeltaTime) { Engine.RunFrame(); state.OnStateUpdate(animator, default, 0); } }
            // With state.time at 0.2, one target is hit within the first 0.1 s and the other two
            // by 0.5 s; then Hide is set and the djinn cannot play.
            Run(0.1f);
            Assert.Equal((1, false), (hits, animator.GetBool("Hide")));
            Run(0.4f);
            Assert.Equal((3, true, false), (hits, animator.GetBool("Hide"), djinn.CanPlay));
            // Each hit's effect is placed at its own target's x.
            Assert.Equal(targets.Select(t => t.transform.position.x), targets.Select(t => t.fx.transform.position.x));
            djinn.booster.SetActive(false); // the end of the Hide clip
            // Once the hide has ended and a second has passed, the djinn can play again and no
            // effect is left showing.
            Engine.RunFor(1);
            Assert.True(djinn.CanPlay);
            Assert.All(targets, t => Assert.False(t.fx.activeSelf));
        }

        [Fact]
        public void BarksShowALocalisedBubbleThatHidesInTimeOrWaitsForTheTapHoldingTheClock()
        {
            // The BoxCollider2D on the bark layer is the tap area that closes a waiting bubble;
            // the tap prompt starts hidden.
            var barks = Child(level.stageUI.transform, "barks", typeof(RectTransform), typeof(BoxCollider2D)).AddComponent<BarkController>();
            barks.tapString = Child(barks.transform, "tap", typeof(Animator)).GetComponent<Animator>();
            barks.tapString.gameObject.SetActive(false);
            // The bubble prefab carries a CanvasPin, which Of uses to match each pooled bubble to
            // its guest's bubblePin.
            var sample = Child(prefabs, "bark", typeof(Animator), typeof(CanvasPin)).AddComponent<BarkBubble>();
            (sample.text, sample.speechFrame) = (Child(sample.transform, "text", typeof(TMP_Text)).GetComponent<TMP_Text>(), Child(sample.transform, "frame", typeof(RectTransform)).GetComponent<RectTransform>());
            barks.gameObject.AddComponent<ObjectPool>().sample = sample.gameObject;
            Child(level.stageUI.transform, "timer").AddComponent<StageTimer>();
            var talker = Spawn(new Bark { text = "Boosters.Rocket", time = 1 }); // pause is on by default
            var clock = ObjectivesController.TimeObjective; // the level has started it
            // This bark has no time and does not pause, so it stays until the bark area is tapped.
            var asker = Spawn(new Bark { text = "Notification.Title", pause = false });
            // Single also checks that each guest received exactly one bubble from the pool.
            BarkBubble Of(Guest g) => Object.FindObjectsOfType<BarkBubble>().Single(b => b.GetComponent<CanvasPin>().pinnedTo == g.bubblePin);
            var (said, asked) = (Of(talker), Of(asker));
            Assert.Equal((LocaleController.Instance.Trans("Boosters.Rocket"), LocaleController.Instance.Trans("Notification.Title")), (said.text.text, asked.text.text));
            // The shown text must differ from the locale key, so a raw key on screen fails the
            // test.
            Assert.NotEqual("Boosters.Rocket", said.text.text);
            // While the pausing bark is up the level is held: the clock is stopped, the tap prompt
            // and collider are on, and timeScale is 0.
            Assert.Equal((false, true, true, 0f), (clock.TimerStarted, barks.tapString.gameObject.activeSelf, barks.GetComponent<BoxCollider2D>().enabled, Time.timeScale));

            // The 1 s bark starts disappearing after one second even though timeScale is 0, while
            // the untimed bark stays.
            Engine.RunFor(1);
            Assert.Equal((true, false), (said.GetComponent<Animator>().GetBool("Disappear"), asked.GetComponent<Animator>().GetBool("Disappear")));
            said.gameObject.SetActive(false); // the end of the Disappear clip
            Engine.RunFrame();
            // Once the talker's bubble is gone its tree succeeds and time resumes, because the
            // remaining bark does not pause; the asker still waits.
            Assert.Equal((TaskStatus.Success, TaskStatus.Running, 1f), (talker.LogicBehavior.ExecutionStatus, asker.LogicBehavior.ExecutionStatus, Time.timeScale));
            // A tap on the bark area closes the waiting bubble; when it is gone the asker's task
            // ends, the clock runs and the tap area is disabled.
            barks.OnMouseDown();
            Assert.True(asked.GetComponent<Animator>().GetBool("Disappear"));
            asked.gameObject.SetActive(false);
            Engine.RunFrame();
            Assert.Equal((TaskStatus.Success, true, false), (asker.LogicBehavior.ExecutionStatus, clock.TimerStarted, barks.GetComponent<BoxCollider2D>().enabled));
        }

        [Fact]
        public void CutsceneTasksDirectTheBellboyAndTurnHimIntoAGuestAndBack()
        {
            // The bellboy gets a tree named Routine, and its ExternalBehavior is kept as logic to
            // check that it is restored after the round trip.
            var bellboy = Bellboy(0, null, go => go.AddComponent<BehaviorTree>().BehaviorName = "Routine");
            // Slot 1 is the only slot given a BoneFollower, and the guest made from the bellboy
            // must reuse that same slot.
            bellboy.itemSlots[1].gameObject.AddComponent<Spine.Unity.BoneFollower>();
            var (logic, scripted) = (bellboy.LogicBehavior.ExternalBehavior, Tree(null));
            var me = new SharedGameObject { Value = bellboy.gameObject };
            // One ConvertToGuest instance runs twice: first it turns the bellboy into a guest
            // driven by scripted, then, on the converted bellboy, it turns him back.
            var convert = new ConvertToGuest { servant = Servant.Role.Bellboy, behavior = scripted, referenceGuestBase = level.hotel.guestBase };
            var bell = Make<Interactable>("bell", 4);
            Make<Waypoint>("spot", 2, w => w.tag = "spot");
            Engine.RunFrame();
            var director = new GameObject("director", typeof(BehaviorTree)).GetComponent<BehaviorTree>();
            var spot = new SharedGameObject { Name = "spot" };
            var cutscene = Tree(new Seq { tasks = new Task[] {
                new FindWaypoint { waypointKey = "spot", result = spot },
                new DirectedGoTo { character = me, target = new SharedTransform(), targetObject = spot },
                new DirectedEmote { character = me, emote = Character.Emote.Bow },
                new DirectedInteract { interactable = new SharedGameObject { Value = bell.gameObject } }, convert } });
            // The tree also declares a variable named spot, the name of the shared value that
            // FindWaypoint fills and DirectedGoTo reads.
            cutscene.Variables.Add(new SharedGameObject { Name = "spot" });
            director.ExternalBehavior = cutscene;
            Engine.RunFor(1.5f);
            // After 1.5 s he stands on the waypoint at x 2 and bows, and the sequence waits on
            // that bow.
            Assert.Equal((2f, true), (bellboy.transform.position.x, bellboy.animator.GetBool("Bow")));
            var bow = ScriptableObject.CreateInstance<CharacterEmoteState>();
            bow.emote = Character.Emote.Bow;
            // Entering the emote state pauses his walker; leaving it lets the sequence go on to
            // DirectedInteract, which queues the bell.
            bow.OnStateEnter(bellboy.animator, default, 0);
            Assert.True(bellboy.GetComponent<PersonWalker>().isPaused);
            bow.OnStateExit(bellboy.animator, default, 0);
            Engine.RunFrame();
            Assert.True(bell.isQueued);
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Engine.RunFrame();
            var guest = bellboy.GetComponent<Guest>();
            // The conversion disables the Bellboy component, adds a Guest that ignores the guest
            // counter and swaps his logic tree for scripted.
            Assert.Equal((TaskStatus.Success, false, true, scripted), (director.ExecutionStatus, bellboy.enabled, guest.ignoresGuestCounter, bellboy.LogicBehavior.ExternalBehavior));
            Assert.Same(bellboy.itemSlots[1], guest.itemSlot);

            // The bell is clicked before the reverse conversion so the restored bellboy has work
            // waiting.
            bell.OnMouseDown();
            director.ExternalBehavior = Tree(convert);
            Engine.RunFrames(2);
            // Two frames let the director convert him back: the Guest is removed, Bellboy is
            // re-enabled, the original tree returns, and he then serves the bell.
            Assert.Equal((null, true, logic), (bellboy.GetComponent<Guest>(), bellboy.enabled, bellboy.LogicBehavior.ExternalBehavior));
            Assert.Equal(TaskStatus.Success, Work(bellboy));
        }

        [Fact]
        public void CutsceneAsksTheNameTellsTheDirectorAndEndsInTheMenuOutsideTheIntro()
        {
            new GameObject("UICanvas", typeof(RectTransform), typeof(Canvas));
            var director = new GameObject("director", typeof(BehaviorTree), typeof(LevelDirector)).GetComponent<BehaviorTree>();
            int told = 0;
            director.RegisterEvent("name-entered", () => told++);
            var cutscene = new GameObject("cutscene").AddComponent<CutsceneController>();
            Engine.RunFrame();
            // The level must not be playing while the cutscene runs.
            Assert.False(level.IsPlaying);
            cutscene.CallEnterName();
            Engine.RunFor(0.5f);
            var window = WindowManager.Instance.CurrentWindow;
            var (name, ok) = (window.GetComponentInChildren<TMP_InputField>(), window.GetComponentInChildren<Button>());
            // A single letter padded with spaces leaves OK disabled, while Ann enables it.
            name.text = " a ";
            Assert.False(ok.interactable);
            name.text = "Ann";
            ok.onClick.Invoke();
            Engine.RunFor(0.5f);
            // Confirming sets the display name, sends name-entered to the director once and hides
            // the window.
            Assert.Equal(("Ann", 1, false), (SocialController.Instance.CurrentUser.DisplayName, told, window.IsVisible));

            // Ending a cutscene other than the intro goes through the loading scene.
            cutscene.End();
            Engine.RunFrame();
            Assert.Equal(ScenesController.LoadingScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void SetCameraMovesTheViewToItsTargetClampedByTheCamerasBounds()
        {
            var cam = Camera.main;
            // The camera starts at z -10, and the move must keep it there.
            cam.transform.position = new Vector3(0, 0, -10);
            var bounded = cam.gameObject.AddComponent<BoundedCamera>();
            // The bounds are 40 by 20 around the origin, so the view's right edge may reach x 20.
            bounded.bounds = new Bounds(Vector3.zero, new Vector3(40, 20));
            // Both tangents are 1 on a line from (0,0) to (1,1), so the move progresses in
            // proportion to time.
            var linear = new AnimationCurve { keys = new[] { new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1) } };
            var director = new GameObject("director", typeof(BehaviorTree)).GetComponent<BehaviorTree>();
            // ToggleStageUI runs first, so the stage UI is already hidden while the camera moves.
            director.ExternalBehavior = Tree(new Seq { tasks = new Task[] { new ToggleStageUI(), new SetCamera { center = new Vector3(18, 0), size = new Vector3(10, 6), curve = linear } } });
            Engine.RunFor(0.5f);
            // Halfway through, x is near half of the clamped end point, 7.33.
            Assert.InRange(cam.transform.position.x, 6, 8.5f);
            Assert.True(level.stageUI.GetComponent<Animator>().GetBool("IsHidden"));
            Engine.RunFor(0.6f);
            Assert.Equal(TaskStatus.Success, director.ExecutionStatus);
            // The target x of 18 is pulled back to 14.67, where the view's right edge sits on the
            // bound at 20; size 3 is half the requested height of 6.
            Assert.Equal((14.67f, 0f, -10f, 3f), (Mathf.Round(cam.transform.position.x * 100) / 100, cam.transform.position.y, cam.transform.position.z, cam.orthographicSize));
            // Sample centres a view wider than the bounds on their middle and gives it their full
            // height of 20.
            var wide = bounded.Sample(new Bounds(Vector3.zero, new Vector3(100, 4)));
            Assert.Equal((0f, 20f), (wide.center.x, wide.size.y));
        }

        [Fact]
        public void TapsCleanThePropellerThatElseWearsDownAndBlowsUpTheShip()
        {
            var sailor = Spawn(null);
            int angry = 0, decays = 0, cleaned = 0;
            sailor.RoutineBehavior.RegisterEvent("get-angry", () => angry++);
            EventManager.Subscribe<TapTapTap_OnDone>(this, e => cleaned += e.Type == TapTapTapType.Clean ? 1 : 0);
            var ship = Make<ShipFloater>("ship", 0, f => (f.camera, f.seaAnimation) = (Camera.main.transform, f.gameObject.AddComponent<Animation>()));
            ship.seaAnimation.clip = new AnimationClip { name = "sea" };
            var ui = Child(prefabs, "tap ui", typeof(CanvasPin));
            Child(ui.transform, "bar", typeof(Image)).GetComponent<Image>().type = Image.Type.Filled;
            // The tap UI prefab holds the only filled Image in the scene, which the test reads as
            // the progress bar.
            var tap = Make<TapTapTap>("tap", 2, t => (t.UIPrefab, t.uiRoot) = (ui, t.transform));
            tap.onDecay.AddListener(() => decays++);
            // Stage costs are 0, 0.25 and 0.25, and stage i appears at 1 + 3i seconds: 1, 4 and 7.
            var propeller = Make<Propeller>("propeller", 2, p => (p.tapTapTap, p.stages) = (tap, new[] { 0, 0.25f, 0.25f }.Select((cost, i) => new Propeller.Stage { gameObject = Child(p.transform, "stage " + i), tapTapCost = cost, time = 1 + 3 * i }).ToArray()));
            tap.onDone.AddListener(propeller.Clean);
            // Only the first of three papers is shown, and a raccoon child with EnotScript is
            // added to the stand.
            var papers = Make<NewspaperStand>("papers", 4, n => n.items = new[] { Child(n.transform, "paper"), Child(n.transform, "paper"), Child(n.transform, "paper") },
                go => Child(go.transform, "raccoon", typeof(Animator), typeof(EnotScript)));
            papers.items[1].SetActive(false);
            papers.items[2].SetActive(false);
            Engine.RunFor(1.1f);
            var bar = Object.FindObjectsOfType<Image>().Single(i => i.type == Image.Type.Filled);
            // At 1.1 s, stage 1 (timed at 1 s) is shown with its tap prompt, while stage 2 (timed
            // at 4 s) is not.
            Assert.Equal((true, true, false), (tap.gameObject.activeSelf, propeller.stages[1].gameObject.activeSelf, propeller.stages[2].gameObject.activeSelf));
            tap.OnMouseDown();
            tap.OnMouseDown();
            Engine.RunFrame();
            // Two taps fill the bar to about half, and one frame of decay leaves it just under
            // 0.5.
            Assert.InRange(bar.fillAmount, 0.49f, 0.5f);
            Engine.RunFor(2.6f);
            // Left alone for 2.6 s, the bar drains to 0 and onDecay fires once.
            Assert.Equal((0f, 1), (bar.fillAmount, decays));
            // Four taps on the empty bar complete the clean: the prompt and stage 1 hide and one
            // Clean result is sent.
            for (int i = 0; i < 4; i++) tap.OnMouseDown();
            Assert.Equal((false, false, 1), (tap.gameObject.activeSelf, propeller.stages[1].gameObject.activeSelf, cleaned));

            // Left dirty, the propeller wears on: after 5.1 s the sailor's get-angry event has
            // fired once and the sea animation runs at 1/30 speed.
            Engine.RunFor(5.1f);
            Assert.Equal((1, 1 / 30f), (angry, ship.seaAnimation["sea"].speed));
            var roll = Camera.main.transform.rotation.eulerAngles.z;
            Engine.RunFrame();
            // The camera has rolled, and the sailor's local z rotation follows it to three
            // decimals.
            Assert.NotEqual(0, roll);
            Assert.Equal(roll, sailor.transform.localRotation.eulerAngles.z, 3);
            // With SuperCoon active, one tap cleans at once: a second Clean result, full sea speed
            // and stage 2 hidden, and a click on the stand shows all three papers.
            BoostersController.Instance.ActivateBooster(BoosterName.SuperCoon);
            tap.OnMouseDown();
            papers.OnMouseDown();
            Assert.Equal((2, 1f, false, 3), (cleaned, ship.seaAnimation["sea"].speed, propeller.stages[2].gameObject.activeSelf, papers.Count));
        }

        [Fact]
        public void AnimatorStatesPlaySpineClipsShowTheHandsAndEndEmotes()
        {
            var bellboy = Bellboy();
            var heap = Heap("tea", 1, 1, 1);
            var anim = bellboy.animator;
            var skeleton = anim.gameObject.AddComponent<Spine.Unity.SkeletonAnimation>();
            skeleton.skeletonDataAsset = ScriptableObject.CreateInstance<Spine.Unity.SkeletonDataAsset>();
            // The Spine clips are bow at 0.5 s, and one and two at 1 s each.
            skeleton.skeletonDataAsset.GetSkeletonData(false).Animations.AddRange(new[] { new Spine.Animation("bow", 0.5f), new Spine.Animation("one", 1), new Spine.Animation("two", 1) });
            void Run(StateMachineBehaviour state, float seconds)
            {
                for (float t = 0; t < seconds; t += Engine.DefaultDeltaTime) { Engine.RunFrame(); state.OnStateUpdate(anim, default, 0); }
            }

            var bow = ScriptableObject.CreateInstance<CharacterSpineState>();
            bow.animationClip = "bow";
            // EmoteEnd is set before entering so the test can see the state clear it.
            anim.SetTrigger("EmoteEnd");
            bow.OnStateEnter(anim, default, 0);
            Assert.Equal(("bow", false), (skeleton.state.GetCurrent(0).Animation.Name, anim.GetBool("EmoteEnd")));
            Run(bow, 0.4f);
            Assert.False(anim.GetBool("EmoteEnd"));
            // EmoteEnd is still unset at 0.4 s and set by 0.6 s, once the 0.5 s bow clip has
            // played.
            Run(bow, 0.2f);
            Assert.True(anim.GetBool("EmoteEnd"));
            var wait = ScriptableObject.CreateInstance<StateTimeout>();
            anim.ResetTrigger("EmoteEnd");
            wait.OnStateEnter(anim, default, 0);
            // With default settings, StateTimeout sets EmoteEnd between 0.9 s and 1.1 s.
            Run(wait, 0.9f);
            Assert.False(anim.GetBool("EmoteEnd"));
            Run(wait, 0.2f);
            Assert.True(anim.GetBool("EmoteEnd"));

            var hands = ScriptableObject.CreateInstance<ServantHandState>();
            (hands.oneHandClip, hands.twoHandsClip) = ("one", "two");
            hands.OnStateEnter(anim, default, 0);
            // Empty hands play nothing on track 1.
            Assert.Null(skeleton.state.GetCurrent(1));
            heap.OnMouseDown();
            Work(bellboy);
            Run(hands, 0.1f);
            // After the bellboy takes an item from the heap, track 1 plays the one-hand clip.
            Assert.Equal("one", skeleton.state.GetCurrent(1).Animation.Name);
            var hide = ScriptableObject.CreateInstance<ServantHideHands>();
            // ServantHideHands clears track 1 and hides slot 0 until the state is left.
            hide.OnStateEnter(anim, default, 0);
            Assert.Equal((null, false), (skeleton.state.GetCurrent(1), bellboy.itemSlots[0].gameObject.activeSelf));
            hide.OnStateExit(anim, default, 0);
            Assert.True(bellboy.itemSlots[0].gameObject.activeSelf);
        }
    }
}
