/*
 * Builds a small level scene in the constructor: a main camera, a LevelController with a fresh
 * HotelConfig and mood settings, a floor, and a stage UI with one bubble pool each for bellboy and
 * hostess. An inactive "prefabs" object holds the guest template, which has Logic, Routine and
 * Movement trees. Tests then add a reception, suites or a level director and spawn guests whose
 * Logic tree runs a given root task. They advance the engine with RunFrame, RunFrames or RunFor
 * and check order state, speed bands, likes, queues and bubble visuals. Tests that need a Routine
 * set the shared routine tree's root to an OrderRoutine before spawning. Dispose destroys the
 * hotel and drops this class's event subscriptions.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using EvbeRo;
using EvbeRo.Events;
using EvbeRo.Game;
using EvbeRo.Game.Routines;
using EvbeRo.State;
using EvbeRo.UI;
using EvbeRo.UI.Stage;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Game.Tests
{
    /// <summary>
    /// A level as its scene holds it: camera, LevelController with its hotel, a floor, the stage UI
    /// with bubble pools, the reception and suites; prefabs stand under an inactive object.
    /// </summary>
    public partial class LevelTests : World
    {
        /// <summary>The trees' sequence node (tree assets are editor data): runs its tasks in turn.</summary>
        public class Seq : Action
        {
            /// <summary>
            /// Children run in array order. OnStart reads tasks[0], so an empty array throws there
            /// rather than succeeding.
            /// </summary>
            public Task[] tasks;
            /// <summary>
            /// Index of the running child. After the last child succeeds it equals tasks.Length,
            /// which OnEnd checks so that no child is ended twice.
            /// </summary>
            int i;

            /// <summary>
            /// Every child is woken up front, before any of them starts, so each has registered its
            /// events before its turn comes.
            /// </summary>
            public override void OnAwake() { foreach (var t in tasks) t.OnAwake(); }

            public override void OnStart() { i = 0; tasks[0].OnStart(); }

            /// <summary>
            /// Running or Failure from the current child is passed straight up. On Success the
            /// child is ended and the next one is started in the same update. For example, with
            /// four tasks the fourth Success leaves i at 4 and returns Success.
            /// </summary>
            public override TaskStatus OnUpdate()
            {
                var status = tasks[i].OnUpdate();
                if (status != TaskStatus.Success) return status;
                tasks[i++].OnEnd();
                if (i == tasks.Length) return TaskStatus.Success;
                tasks[i].OnStart();
                return TaskStatus.Running;
            }

            /// <summary>
            /// Ends only a child stopped mid-run. After a full run i equals tasks.Length and
            /// nothing is ended again.
            /// </summary>
            public override void OnEnd() { if (i < tasks.Length) tasks[i].OnEnd(); }
        }

        /// <summary>
        /// The Routine tree's part in an order (editor data): it takes a place in the queue of its
        /// "desk", makes the order servable, completes it on doneEvent and ends with the order.
        /// </summary>
        public class OrderRoutine : Action
        {
            /// <summary>
            /// The Name values tie these fields to the tree's shared variables "orderState" and
            /// "desk".
            /// </summary>
            public SharedOrderState orderState = new SharedOrderState { Name = "orderState" };
            public SharedGameObject desk = new SharedGameObject { Name = "desk" };
            public string doneEvent;

            public override void OnAwake()
            {
                // Both the plain and the one-argument form of the event are registered, so either
                // kind of send completes the order; the argument is ignored.
                Owner.RegisterEvent(doneEvent, Done);
                Owner.RegisterEvent<object>(doneEvent, o => Done());
            }

            void Done() => orderState.Value = Order.State.COMPLETE;

            /// <summary>
            /// The TRANSLATING branch switches the state to SERVABLE, so the guest joins the desk
            /// queue on one update only; with no desk set, the order still becomes servable. The
            /// task keeps Running until the order is COMPLETE or EXPIRED.
            /// </summary>
            public override TaskStatus OnUpdate()
            {
                if (orderState.Value == Order.State.TRANSLATING)
                {
                    if (desk.Value) desk.Value.GetComponent<GuestQueue>().Enqueue(gameObject);
                    orderState.Value = Order.State.SERVABLE;
                }
                return orderState.Value == Order.State.COMPLETE || orderState.Value == Order.State.EXPIRED ? TaskStatus.Success : TaskStatus.Running;
            }
        }

        /// <summary>An order that no Routine tree performs, and its asset.</summary>
        public class PlainOrder : Order
        {
            /// <summary>
            /// Returns no interactable. OrderWithoutRoutineShowsItsBubbleAndEndsOnExpiry drives
            /// such an order only by setting its state and letting time pass.
            /// </summary>
            public override Interactable Interactable => null;
        }

        public class PlainOrderAsset : OrderAsset
        {
            /// <summary>
            /// Builds a bare PlainOrder and assigns the guest, the asset, and the asset's servant
            /// role and timing config, which are the fields the tests read back.
            /// </summary>
            public override Order CreateOrder(Guest guest)
            {
                var order = CreateInstance<PlainOrder>();
                (order.guest, order.asset, order.servant, order.config) = (guest, this, servant, config);
                return order;
            }
        }

        readonly LevelController level;
        readonly Transform prefabs;
        /// <summary>
        /// Template asset the guests are spawned from. The constructor names it "Tourist" and gives
        /// it a visual.
        /// </summary>
        readonly GuestAsset guests = ScriptableObject.CreateInstance<GuestAsset>();
        /// <summary>
        /// Routine tree shared by every guest of the template. Tests set its RootTask before
        /// spawning.
        /// </summary>
        readonly ExternalBehavior routine = Tree(null);
        /// <summary>
        /// A single sprite instance, so tests can check by reference that bubbles and hint clouds
        /// show it.
        /// </summary>
        readonly Sprite icon = new Sprite();

        public LevelTests()
        {
            // HotelConfig keeps the first level's hotel; one left by an earlier test goes.
            Object.DestroyImmediate(HotelConfig.Instance);
            // The MainCamera tag is what Camera.main looks for.
            new GameObject("camera", typeof(Camera)).tag = "MainCamera";
            level = new GameObject("level").AddComponent<LevelController>();
            GameState.Instance.Reload(false);
            level.IsPlaying = true;
            // The tests' asserts follow from these numbers. A fast order raises 5 to 7, past
            // happyThreshold 6, which adds happyBonus 3 to the likes (5 + 4 + 3 for a fast move-in
            // to a single suite). An expired order leaves Happiness at 0, the angryThreshold.
            level.moodSettings = new Mood.Settings { initialScore = 5, fastScore = 2, slowScore = -2, expiredScore = -5, happyThreshold = 6, angryThreshold = 0, happyBonus = 3 };
            level.hotel = ScriptableObject.CreateInstance<HotelConfig>();
            // An empty array rather than null, so code that reads the banish orders finds none.
            level.hotel.banishOrders = new OrderAsset[0];
            new GameObject("floor").AddComponent<Floor>().navigationArea = "floor 0";
            prefabs = new GameObject("prefabs").transform;
            // Inactive, so templates parented here stay inactive and their components do not run;
            // spawned and pooled copies are what the tests watch.
            prefabs.gameObject.SetActive(false);

            level.stageUI = new GameObject("stage", typeof(Animator)).AddComponent<StageUI>();
            level.stageUI.UICamera = new GameObject("ui camera").AddComponent<Camera>();
            level.stageUI.bubbles = new StageUI.BubblePools();
            // One pool per servant role, each with its own bubble template; these are the only two
            // roles the tests' orders use.
            foreach (var role in new[] { Servant.Role.Bellboy, Servant.Role.Hostess })
                level.stageUI.bubbles.Add(role, Pool(level.stageUI.transform, Bubble()));

            // The three trees are added in the order Logic, Routine, Movement. The [1] and [2]
            // indexes below, and Spawn's first-tree lookup, depend on that order.
            var guest = Child(prefabs, "guest", typeof(NavMeshAgent));
            foreach (var name in new[] { "Logic", "Routine", "Movement" })
                guest.AddComponent<BehaviorTree>().BehaviorName = name;
            var movement = Tree(null);
            movement.Variables.Add(new SharedTransform { Name = "room" });
            movement.Variables.Add(new SharedTransform { Name = "floor" });
            guest.GetComponents<BehaviorTree>()[1].ExternalBehavior = routine;
            guest.GetComponents<BehaviorTree>()[2].ExternalBehavior = movement;
            guest.AddComponent<PersonWalker>();
            guest.AddComponent<Guest>();
            guest.AddComponent<Mood>();
            // Starts with an empty variant table; the variant-order test expects it filled with
            // "tea" and "coffee" once that order runs.
            Child(guest.transform, "receiver", typeof(ItemConsumerVariant)).GetComponent<ItemConsumerVariant>().variants = new ItemConsumerVariant.ItemTypeVariantCallbacks();
            // Spawn swaps the first tree of this template before each guest, so every spawned
            // guest copies the root set at that moment.
            level.hotel.guestBase = guest;
            guests.guestVisual = Child(prefabs, "visual", typeof(Animator));
            // BubbleOf matches bubbles to guests through guest.bubblePin; this child of the visual
            // is the pin point.
            Child(guests.guestVisual.transform, "BubblePin");
            // Spawned guests carry this name, as the first test checks.
            guests.name = "Tourist";
        }

        public override void Dispose()
        {
            // Each test builds its own HotelConfig, so it is destroyed with the test.
            Object.DestroyImmediate(level.hotel);
            // Without this, counters subscribed by earlier test instances would keep receiving
            // later tests' events.
            EventManager.UnsubscribeAll(this);
            base.Dispose();
        }

        static GameObject Child(Transform parent, string name, params System.Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent);
            return go;
        }

        static ExternalBehavior Tree(Task root)
        {
            var tree = ScriptableObject.CreateInstance<ExternalBehavior>();
            tree.RootTask = root;
            // Every tree gets a "self" variable. A null root gives a tree that does nothing, used
            // for guests that only stand in a queue.
            tree.Variables.Add(new SharedGameObject { Name = "self" });
            return tree;
        }

        static ObjectPool Pool(Transform parent, GameObject sample)
        {
            // The pool object is named after its sample plus "s" and placed under parent.
            var pool = Child(parent, sample.name + "s").AddComponent<ObjectPool>();
            pool.sample = sample;
            return pool;
        }

        /// <summary>
        /// Builds a bubble template under prefabs, with a big and a small part that each hold base,
        /// fill and gray-code images. The three big bases are named green, yellow and red, so tests
        /// read the current speed band from the base sprite's name.
        /// </summary>
        GameObject Bubble()
        {
            var bubble = Child(prefabs, "bubble", typeof(Animator), typeof(CanvasPin));
            var b = bubble.AddComponent<GuestBubble>();
            b.icon = Child(bubble.transform, "icon", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
            b.grayOutCurve = new AnimationCurve();
            foreach (var size in new[] { "big", "small" })
            {
                var part = Child(bubble.transform, size);
                foreach (var name in new[] { "base", "fill", "baseGrayCode", "fillGrayCode" })
                    Child(part.transform, name, typeof(Image));
            }
            b.big = bubble.transform.Find("big").gameObject;
            b.small = bubble.transform.Find("small").gameObject;
            (b.green.bigBase, b.yellow.bigBase, b.red.bigBase) = (new Sprite { name = "green" }, new Sprite { name = "yellow" }, new Sprite { name = "red" });
            return bubble;
        }

        /// <summary>The reception: move-in and move-out desks with their queues, their dual desk and the hostess.</summary>
        Servant Reception()
        {
            new GameObject("hints").AddComponent<HintController>();
            // Created inactive, so role, marker and sprites are assigned before the TaskQueue
            // wakes on SetActive(true).
            var tasks = new GameObject("hostess tasks");
            tasks.SetActive(false);
            var queue = tasks.AddComponent<TaskQueue>();
            (queue.servantRole, queue.markerPrefab, queue.specialSprites) = (Servant.Role.Hostess, new GameObject("marker", typeof(Animation)), new Sprite[0]);
            tasks.SetActive(true);
            // The hostess's task for serving either desk; one test expects it to stay her current
            // task after a refused selection.
            new GameObject("reception").AddComponent<DualReceptionDesk>().servantRole = Servant.Role.Hostess;
            foreach (var tag in new[] { "MoveInReception", "MoveOutReception" })
            {
                // Each desk is found later by tag through Waypoint.Get, and each has two seats in
                // its queue.
                var desk = new GameObject(tag, typeof(Waypoint), typeof(GuestQueue), typeof(ReceptionDesk));
                desk.GetComponent<Waypoint>().tag = tag;
                desk.GetComponent<GuestQueue>().seats = new GameObject[2];
            }
            var hostess = new GameObject("hostess", typeof(Animator));
            var logic = hostess.AddComponent<BehaviorTree>();
            (logic.BehaviorName, logic.ExternalBehavior) = ("Logic", Tree(null));
            hostess.AddComponent<Servant>().role = Servant.Role.Hostess;
            return hostess.GetComponent<Servant>();
        }

        static ReceptionDesk Desk(string tag) => Waypoint.Get(tag).GetComponent<ReceptionDesk>();

        /// <summary>The hostess's Logic tree takes her next task and operates it (she stands there).</summary>
        static void Serve(Servant hostess)
        {
            // The task is taken first, so the Interact root set next operates that task.
            hostess.GetNextTask();
            hostess.LogicBehavior.ExternalBehavior = Tree(new Interact());
        }

        static Suite Suite(string name, string type, bool clean)
        {
            var suite = new GameObject(name, typeof(RoomBase)).AddComponent<Suite>();
            suite.type = new SuiteType { key = type };
            suite.selector = Child(suite.transform, "selector", typeof(Selector)).GetComponent<Selector>();
            // The selector starts hidden; a served move-in shows it.
            suite.selector.gameObject.SetActive(false);
            suite.cleanStation = Child(suite.transform, "cleaning", typeof(ItemConsumer)).GetComponent<ItemConsumer>();
            // An active cleaning station is what makes a suite dirty here; one test switches
            // stations off to make suites offerable.
            suite.cleanStation.gameObject.SetActive(!clean);
            return suite;
        }

        static MoveInAsset MoveIn()
        {
            // A hostess order with bands of 5, 10 and 15 seconds and 5 likes; single suites add 4
            // likes. suiteEffect starts empty.
            var asset = Asset<MoveInAsset>(Servant.Role.Hostess, 5, 10, 15, 5);
            (asset.suites, asset.suiteEffect) = (new MoveInAsset.SuiteBonuses(), new MoveInAsset.SuiteBonuses());
            asset.suites.Add(new SuiteType { key = "single" }, new LikesBonus(4));
            return asset;
        }

        /// <summary>A guest of the guest asset whose Logic tree runs root.</summary>
        Guest Spawn(Task root)
        {
            // Replaces the Logic root on the template, so only guests spawned after this call run
            // root.
            level.hotel.guestBase.GetComponent<BehaviorTree>().ExternalBehavior = Tree(root);
            var guest = guests.SpawnGuest(Vector3.zero).GetComponent<Guest>();
            // One frame lets the new guest's trees start.
            Engine.RunFrame();
            return guest;
        }

        /// <summary>
        /// fast, medium and slow are band limits in seconds. With 2, 4 and 6, an order is green up
        /// to 2 s, yellow to 4 s, red to 6 s and expired after that, as the timing test traces.
        /// </summary>
        static T Asset<T>(Servant.Role servant, float fast, float medium, float slow, int likes) where T : OrderAsset
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.servant = servant;
            asset.config = new Order.Config { fast = fast, medium = medium, slow = slow };
            asset.likes = new LikesBonus(likes);
            return asset;
        }

        static PerformOrder Perform(OrderAsset asset) => new PerformOrder { orderAsset = new SharedOrderAsset { Value = asset } };

        /// <summary>
        /// Bubbles live in the stage's pools, not under the guest, so a guest's bubble is found by
        /// what its CanvasPin is pinned to.
        /// </summary>
        static GuestBubble BubbleOf(Guest guest) => System.Array.Find(Object.FindObjectsOfType<GuestBubble>(), b => b.GetComponent<CanvasPin>().pinnedTo == guest.bubblePin);

        [Fact]
        public void GuestChecksInAndOutThroughReception()
        {
            // Move-ins complete when "suite-ready" is sent.
            routine.RootTask = new OrderRoutine { doneEvent = "suite-ready" };
            var hostess = Reception();
            // Only the clean suite should become selectable; the dirty one is shown but refused.
            var dirty = Suite("dirty", "single", false);
            var clean = Suite("clean", "single", true);
            var moveIn = MoveIn();
            var deck = ScriptableObject.CreateInstance<GuestDeck>();
            deck.options = new GuestAssetBase[] { guests };
            // The guest's Logic performs the move-in, then the same asset again for the move-out
            // half, then moves out at once and is evicted; the last success ends the Seq.
            level.hotel.guestBase.GetComponent<BehaviorTree>().ExternalBehavior = Tree(new Seq { tasks = new Task[] { Perform(moveIn), Perform(moveIn), new InstantMoveOut(), new EvictGuest() } });
            // The director spawns one guest from a deck whose only option is the Tourist asset.
            new GameObject("director", typeof(BehaviorTree), typeof(LevelDirector)).GetComponent<BehaviorTree>().ExternalBehavior =
                Tree(new SpawnGuest { guest = deck, spawnPoint = new SharedGameObject { Value = new GameObject("street") } });
            Guest spawned = null;
            level.OnGuestSpawned.AddListener(g => spawned = g);
            int served = 0;
            EventManager.Subscribe<Objective_GuestServed>(this, e => served++);
            // Four frames are enough for the director to spawn the guest and for its Routine to
            // queue it at the move-in desk.
            Engine.RunFrames(4);

            Assert.Equal("Tourist", spawned.name);
            var order = (MoveInOrder)spawned.order;
            Assert.Same(spawned, Desk("MoveInReception").queue.current);
            Assert.Equal((Order.State.SERVABLE, false), (order.state, order.moveOut));

            BubbleOf(spawned).OnMouseDown();
            // Clicking the bubble queues a hostess task, and Serve makes her operate it, which
            // opens the suite selectors.
            Serve(hostess);
            Engine.RunFrame();
            Assert.True(dirty.selector.gameObject.activeSelf);
            Assert.Equal((false, true), (dirty.selector.IsSelectable, clean.selector.IsSelectable));
            clean.selector.OnMouseDown();
            Engine.RunFrames(4);
            Assert.Same(clean, spawned.suite);
            Assert.Same(spawned, clean.Owner);
            Assert.False(clean.selector.gameObject.activeSelf);
            Assert.Equal(Order.State.COMPLETE, order.state);
            // Likes of 5, plus 4 for a single suite, plus the happy bonus of 3 that a fast order
            // earns (5 + 2 = 7, at least 6).
            Assert.Equal(5 + 4 + 3, order.Reward.likes);
            Assert.Null(Desk("MoveInReception").queue.current);

            // After completion the guest's order is marked as the move-out and it waits at the
            // other desk.
            Assert.True(((MoveInOrder)spawned.order).moveOut);
            Assert.Same(spawned, Desk("MoveOutReception").queue.current);
            Desk("MoveOutReception").OnMouseDown();
            Serve(hostess);
            Engine.RunFrames(5);
            Assert.Null(spawned.suite);
            Assert.Null(clean.Owner);
            // Moving out frees the suite and leaves it dirty.
            Assert.False(clean.IsClean());
            Assert.Equal(TaskStatus.Success, spawned.LogicBehavior.ExecutionStatus);
            // The served objective counts once for the whole stay.
            Assert.Equal(1, served);
        }

        [Fact]
        public void ReceptionOffersFreeCleanSuitesOfTheOrderAndAngersOnFailure()
        {
            routine.RootTask = new OrderRoutine { doneEvent = "suite-ready" };
            var hostess = Reception();
            var hints = HintController.Instance;
            // Hint clouds come from a pool whose clouds have a "content" image, which shows the
            // hint icon.
            var cloud = Child(prefabs, "cloud", typeof(CanvasPin));
            Child(cloud.transform, "content", typeof(RectTransform), typeof(Image));
            hints.clouds = Pool(hints.transform, cloud);
            (level.hotel.itemTypes, level.hotel.customHints) = (new HotelConfig.ItemTypeDictionary(), new HotelConfig.CustomHintDictionary());
            // The icon the "no-rooms" hint shows, which the first service expects when nothing can
            // be offered.
            level.hotel.customHints.Add("no-rooms", icon);
            var dirty = Suite("dirty", "single", false);
            var odd = Suite("odd", "deluxe", false);
            // No suite can be offered at first: dirty is dirty, odd is dirty and of another type,
            // and taken has a lodger.
            var taken = Suite("taken", "single", true);
            var moveIn = MoveIn();
            // The single suite's effect; the final asserts find it as the guest's LikesModifier
            // bonus.
            moveIn.suiteEffect.Add(new SuiteType { key = "single" }, new LikesBonus(2));
            var lodger = Spawn(null);
            lodger.suite = taken;
            var guest = Spawn(Perform(moveIn));
            Engine.RunFrame();
            var desk = Desk("MoveInReception");
            desk.queue.Enqueue(Spawn(null).gameObject); // a guest whose order is still to come

            // While the level is not playing, a desk click queues no task.
            level.IsPlaying = false;
            desk.OnMouseDown();
            Assert.True(TaskQueue.GetInstance(Servant.Role.Hostess).IsEmpty());
            level.IsPlaying = true;
            desk.OnMouseDown();
            Serve(hostess);
            // The failed service shows the no-rooms cloud, angers the guest and drops the order to
            // the MEDIUM band.
            Engine.RunFrames(2);
            Assert.Same(icon, hints.clouds.pool[0].transform.Find("content").GetComponent<Image>().sprite);
            Assert.True(guest.animator.GetBool("Angry"));
            Assert.Equal(Order.Speed.MEDIUM, guest.order.speed);

            // Cleaning both suites makes them offerable, including the deluxe one.
            dirty.cleanStation.gameObject.SetActive(false);
            odd.cleanStation.gameObject.SetActive(false);
            desk.OnMouseDown();
            Serve(hostess);
            Engine.RunFrame();
            Assert.Equal((true, true, false), (dirty.selector.IsSelectable, odd.selector.IsSelectable, taken.selector.IsSelectable));
            // Choosing the deluxe suite for a single move-in gives no suite, and the order falls
            // to SLOW.
            odd.selector.OnMouseDown();
            Engine.RunFrames(2);
            Assert.Null(guest.suite);
            Assert.Equal(Order.Speed.SLOW, guest.order.speed);

            desk.OnMouseDown();
            Serve(hostess);
            Engine.RunFrame();
            // Vacated but still dirty, taken stays unselectable; clicking it leaves the hostess on
            // the desk.
            lodger.ForceVacate();
            Assert.Equal((false, false), (taken.selector.IsSelectable, taken.IsClean()));
            taken.selector.OnMouseDown();
            Engine.RunFrame();
            Assert.Same(hostess.CurrentTask, Object.FindObjectOfType<DualReceptionDesk>());
            dirty.selector.OnMouseDown();
            Engine.RunFrames(3);
            Assert.Same(dirty, guest.suite);
            Assert.False(odd.selector.gameObject.activeSelf);
            // Five likes, plus 4 for the single suite, plus 2; the asserts expect no happy bonus
            // after the two failures.
            Assert.Equal(5 + 4 + 2, guest.order.Reward.likes);
            Assert.Equal(new LikesBonus(2), guest.GetComponent<LikesModifier>().bonus);
        }

        [Fact]
        public void OrderPassesBandsExpiresOrCompletesWithLikes()
        {
            routine.RootTask = new OrderRoutine { doneEvent = "item-received" };
            // Bands of 2, 4 and 6 seconds, worth 7 likes.
            var asset = Asset<OrderItemAsset>(Servant.Role.Bellboy, 2, 4, 6, 7);
            asset.itemType = "tea";
            asset.icon = icon;
            int expired = 0, levelExpired = 0;
            EventManager.Subscribe<Objective_OrderExpired>(this, e => expired++);
            level.OnOrderExpired.AddListener(o => levelExpired++);
            var variant = Asset<OrderItemVariantAsset>(Servant.Role.Bellboy, 2, 4, 6, 7);
            (variant.itemType, variant.variants) = ("tea", new OrderItemVariantAsset.ItemTypeVariantBonus());
            // The variant order takes tea or coffee; coffee adds 2 likes.
            variant.variants.Add("coffee", new LikesBonus(2));
            var slow = Spawn(Perform(asset));
            var served = Spawn(Perform(variant));
            // At 1 s the slow guest's order is still in the green band.
            Engine.RunFor(1);

            var bubble = BubbleOf(slow);
            Assert.True(bubble.gameObject.activeSelf);
            Assert.Same(icon, bubble.icon.sprite);
            Assert.Equal("green", bubble.big.transform.Find("base").GetComponent<Image>().sprite.name);
            Assert.True(slow.itemReceiver.gameObject.activeSelf);

            Assert.Equal(new ItemType[] { "tea", "coffee" }, served.itemReceiver.variants.Keys);
            // Delivering coffee sends the completion event that OrderRoutine waits on.
            served.itemReceiver.onDone.Invoke("coffee", null);
            Engine.RunFrames(2);
            Assert.Equal(Order.State.COMPLETE, served.order.state);
            Assert.Equal(Order.Speed.FAST, served.order.speed);
            // Likes of 7, plus happy bonus 3 for a fast order, plus 2 for coffee.
            Assert.Equal(7 + 3 + 2, served.order.Reward.likes);
            Assert.True(BubbleOf(served).GetComponent<Animator>().GetBool("Complete"));

            // The timeline runs to 3 s (MEDIUM, yellow), then 5 s (SLOW, red), then 6.5 s, past
            // the 6 s limit, where the order expires.
            Engine.RunFor(2);
            Assert.Equal((Order.Speed.MEDIUM, "yellow"), (slow.order.speed, bubble.big.transform.Find("base").GetComponent<Image>().sprite.name));
            Engine.RunFor(2);
            Assert.Equal((Order.Speed.SLOW, "red"), (slow.order.speed, bubble.big.transform.Find("base").GetComponent<Image>().sprite.name));
            Engine.RunFor(1.5f);
            Assert.Equal(Order.State.EXPIRED, slow.order.state);
            // The objective event and the level callback each fire once.
            Assert.Equal((1, 1), (expired, levelExpired));
            Assert.True(bubble.GetComponent<Animator>().GetBool("Expire"));
            // Expiry leaves Happiness at 0, the angryThreshold, so the guest is angry.
            Assert.Equal(0, slow.GetComponent<Mood>().Happiness);
            Assert.True(slow.GetComponent<Mood>().isAngry);

            // The score widget is created now, with a label and a pool of "like" objects, so only
            // the likes shown from here on are counted.
            var score = Child(level.stageUI.transform, "score", typeof(TMP_Text)).AddComponent<ScoreObjWidget>();
            (score.label, score.likesPool) = (score.GetComponent<TMP_Text>(), Pool(score.transform, Child(prefabs, "like")));
            BubbleOf(served).ShowLikes(); // the Complete clip's event
            Engine.RunFor(1);
            // The 12 likes shown by the completed order become the score and its label text.
            Assert.Equal((12, "12"), (ObjectivesController.ScoreObjective.Score, score.label.text));
        }

        [Fact]
        public void OrderWithoutRoutineShowsItsBubbleAndEndsOnExpiry()
        {
            // Bands of 1, 2 and 3 seconds; PlainOrder has no Routine to make it servable, so the
            // test sets the state itself.
            var guest = Spawn(Perform(Asset<PlainOrderAsset>(Servant.Role.Bellboy, 1, 2, 3, 5)));
            guest.order.state = Order.State.SERVABLE;
            Assert.True(BubbleOf(guest).gameObject.activeSelf);
            // At 3.1 s the order is past its 3 s limit and expires, which also ends the guest's
            // Logic tree.
            Engine.RunFor(3.1f);
            Assert.Equal((Order.State.EXPIRED, TaskStatus.Success), (guest.order.state, guest.LogicBehavior.ExecutionStatus));
        }

        [Fact]
        public void SpriteSwapperPutsBackOnlyTheMaterialItSwapped()
        {
            new GameObject("day and night").AddComponent<DayNightCycler>();
            var own = new Material();
            // The first lambda gives the swapper a new material of its own; the second gives the
            // wall's renderer the material own.
            var swapper = Make<SpriteSwapperBlock>("wall", 0, s => s.material = new Material(), go => go.AddComponent<SpriteRenderer>().sharedMaterial = own);
            swapper.enabled = false;
            Assert.Same(own, swapper.GetComponent<SpriteRenderer>().sharedMaterial);
        }

        [Fact]
        public void DirectedOrderTakesTheIssuedOrderItAccepts()
        {
            routine.RootTask = new OrderRoutine { doneEvent = "item-received" };
            var tea = Asset<OrderItemAsset>(Servant.Role.Bellboy, 5, 10, 15, 4);
            tea.itemType = "tea";
            var bar = new SharedString { Value = "bar" };
            // Both guests wait on queue "bar". The asserts expect the unfiltered guest, not the
            // one whose list holds tea, to get the tea.
            var picky = Spawn(new FilteredDirectedOrder { orderQueue = bar, orderAsset = new SharedOrderAsset(), filter = new SharedObjectList { Value = new List<Object> { tea } } });
            var thirsty = Spawn(new DirectedOrder { orderQueue = bar, orderAsset = new SharedOrderAsset() });
            // Nothing has been issued yet, so the guest waits without an order.
            Assert.Null(thirsty.order);

            var director = new GameObject("director", typeof(BehaviorTree), typeof(LevelDirector)).GetComponent<BehaviorTree>();
            // The director issues a single tea to "bar" and succeeds once it has been handed over.
            director.ExternalBehavior = Tree(new IssueOrder { orderAsset = tea, orderQueue = bar });
            Engine.RunFrames(3);
            Assert.Null(picky.order);
            Assert.Same(tea, thirsty.order.asset);
            Assert.Equal(Order.State.SERVABLE, thirsty.order.state);
            Assert.Equal(TaskStatus.Success, director.ExecutionStatus);
        }
        [Fact]
        public void QueuedOrdersWaitLockedRenewAndMayNeverExpire()
        {
            routine.RootTask = new OrderRoutine { doneEvent = "suite-ready" };
            Reception();
            (level.moodSettings.instantDecay, level.moodSettings.mediumScore) = (true, -1);
            var patient = MoveIn();
            // This asset's order never expires, however long it waits.
            patient.config.neverExpires = true;
            var first = Spawn(Perform(MoveIn()));
            var second = Spawn(new PerformOrderLegacy { orderAsset = patient });
            int ready = 0;
            second.RoutineBehavior.RegisterEvent("queue-ready", () => ready++);
            Engine.RunFor(6);
            var queue = Desk("MoveInReception").queue;
            Assert.Same(first, queue.current);
            // The second guest waits behind the first with its order locked and its timer at 0,
            // and its bubble shows Locked.
            Assert.Equal((false, true), (first.order.IsLocked, second.order.IsLocked));
            Assert.True(BubbleOf(second).GetComponent<Animator>().GetBool("Locked"));
            Assert.Equal((Order.Speed.MEDIUM, 0f), (first.order.speed, second.order.t));
            Assert.Equal(4, first.GetComponent<Mood>().Happiness);

            // The booster resets the first order's timer to 0 and its band to FAST.
            RocketBooster.Use();
            Assert.Equal((0f, Order.Speed.FAST), (first.order.t, first.order.speed));
            // 15.5 s passes the 15 s slow limit, so the first order expires, the queue moves on,
            // and the second guest gets "queue-ready" once and unlocks.
            Engine.RunFor(15.5f);
            Assert.Equal(Order.State.EXPIRED, first.order.state);
            Assert.Same(second, queue.current);
            Assert.Equal(1, ready);
            Assert.False(second.order.IsLocked);
            // After 16 s, past its slow limit, the never-expiring order stays SERVABLE at SLOW
            // with full decay and no end time.
            Engine.RunFor(16);
            Assert.Equal((Order.State.SERVABLE, Order.Speed.SLOW, 1f), (second.order.state, second.order.speed, second.order.GetStageDecayPercent()));
            Assert.Equal(float.PositiveInfinity, second.order.GetRemainingTime());
        }

        [Fact]
        public void OrderQueueKeepsIssuedOrdersAndWaitingGuestsUntilMatched()
        {
            routine.RootTask = new OrderRoutine { doneEvent = "item-received" };
            var (tea, cake) = (Asset<OrderItemAsset>(Servant.Role.Bellboy, 5, 10, 15, 4), Asset<OrderItemAsset>(Servant.Role.Bellboy, 5, 10, 15, 6));
            var lobby = new SharedString { Value = "lobby" };
            var director = new GameObject("director", typeof(BehaviorTree), typeof(LevelDirector)).GetComponent<BehaviorTree>();
            // With no guest waiting on "lobby", issuing cake keeps the director Running.
            director.ExternalBehavior = Tree(new IssueOrder { orderAsset = cake, orderQueue = lobby });
            Engine.RunFrame();
            Assert.Equal(TaskStatus.Running, director.ExecutionStatus);
            director.DisableBehavior();
            // With instantAction the tea issue succeeds at once, even though no guest waits.
            director.ExternalBehavior = Tree(new IssueOrder { orderAsset = tea, orderQueue = lobby, instantAction = true });
            Engine.RunFrame();
            Assert.Equal(TaskStatus.Success, director.ExecutionStatus);

            // The first guest takes the tea already in "lobby"; the late one waits with no order.
            var first = Spawn(new DirectedOrder { orderQueue = lobby, orderAsset = new SharedOrderAsset() });
            var late = Spawn(new DirectedOrderLegacy { orderQueue = lobby });
            Assert.Same(tea, first.order.asset);
            Assert.Null(late.order);
            director.ExternalBehavior = Tree(new IssueOrder { orderAsset = cake, orderQueue = lobby });
            // A new cake issue reaches the waiting guest within two frames, and the director
            // succeeds.
            Engine.RunFrames(2);
            Assert.Same(cake, late.order.asset);
            Assert.Equal(TaskStatus.Success, director.ExecutionStatus);
        }

        [Fact]
        public void StageTimerHoldsTheLevelClockWhileAnyOwnerPauses()
        {
            var timer = Child(level.stageUI.transform, "timer").AddComponent<StageTimer>();
            Engine.RunFrame(); // the level starts its clock
            var clock = ObjectivesController.TimeObjective;
            // After a reset, a pause and unpause pair does not start the clock.
            clock.Reset();
            timer.PauseBy("bark");
            timer.UnpauseBy("bark");
            Assert.False(clock.TimerStarted);

            clock.Start();
            timer.PauseBy("bark");
            timer.PauseBy("tutorial");
            // "bark" pausing twice still counts as one owner, so a single UnpauseBy releases it.
            timer.PauseBy("bark");
            Engine.RunFor(1);
            timer.UnpauseBy("bark");
            // The "tutorial" pause still holds, so no time has been counted.
            Assert.Equal((false, 0f), (clock.TimerStarted, clock.Time));
            timer.UnpauseBy("tutorial");
            Engine.RunFor(1);
            // Once the last owner unpauses, about one second accrues.
            Assert.InRange(clock.Time, 0.9f, 1.1f);
        }
    }
}
