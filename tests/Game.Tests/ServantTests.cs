/*
 * Tests of the bellboy servant, run as part of the LevelTests class in the level it builds. Make
 * builds each object inactive and fills its fields before switching it on, so components wake
 * already configured, as they would in a scene. Bellboy uses it to set up the hint controller, the
 * bellboy task queue, the hands HUD and a servant with a Logic tree (next task, walk there,
 * interact) and a Movement tree, both left disabled. Each test taps objects through OnMouseDown to
 * queue tasks, then calls Work to run the Logic tree for one task and checks positions, held
 * items, queue markers and object state. Static flags changed by a test are restored in finally
 * blocks so later tests see their defaults.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using System.Collections.Generic;
using System.Linq;
using EvbeRo;
using EvbeRo.Game;
using EvbeRo.Game.Routines;
using EvbeRo.State;
using EvbeRo.State.Common;
using EvbeRo.UI;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;
using Action = BehaviorDesigner.Runtime.Tasks.Action;

namespace Game.Tests
{
    /// <summary>
    /// The servant side of a level (issue 8), in the level that LevelTests builds: the bellboy with his
    /// task queue, hints and hands display; tapped tasks, items, producers, stations, lifts.
    /// </summary>
    public partial class LevelTests
    {
        /// <summary>The Logic tree's first node (editor data): takes the servant's next task.</summary>
        public class NextTask : Action
        {
            /// <summary>
            /// Returns Success unconditionally, so any failure to find a task is left to the GoTo
            /// and Interact nodes that follow it in the Logic sequence.
            /// </summary>
            public override TaskStatus OnUpdate()
            {
                GetComponent<Servant>().GetNextTask();
                return TaskStatus.Success;
            }
        }

        /// <summary>The Movement tree's lift nodes (editor data): plan the next lift and queue there.</summary>
        public class QueueAtLift : Action
        {
            /// <summary>
            /// Bound by name to the "liftStop" variable that Bellboy adds to the Movement tree, so
            /// its value comes from that tree.
            /// </summary>
            public SharedGameObject liftStop = new SharedGameObject { Name = "liftStop" };

            public override void OnStart()
            {
                // The event goes out before liftStop.Value is read on the next line; in the lift
                // test, liftStop holds the ground floor's stop after the first frame.
                Owner.SendEvent("plan-next-lift");
                liftStop.Value.GetComponent<LiftStop>().QueuePerson(gameObject);
            }
        }

        /// <summary>... then wait to arrive.</summary>
        public class WaitLift : Action
        {
            /// <summary>
            /// Set only by the lift-arrived event handler and cleared at each start.
            /// </summary>
            bool arrived;

            /// <summary>
            /// Registered once in OnAwake rather than on every start, so repeated runs of the node
            /// do not stack handlers.
            /// </summary>
            public override void OnAwake() => Owner.RegisterEvent("lift-arrived", () => arrived = true);

            /// <summary>
            /// Clearing here keeps an arrival from an earlier ride from ending this wait at once.
            /// </summary>
            public override void OnStart() => arrived = false;

            public override TaskStatus OnUpdate() => arrived ? TaskStatus.Success : TaskStatus.Running;
        }

        /// <summary>
        /// The destination is resolved through the named transform variable; targetObject is given
        /// an empty SharedGameObject.
        /// </summary>
        static Seek SeekTo(string target) => new Seek { targetTransform = new SharedTransform { Name = target }, targetObject = new SharedGameObject() };

        /// <summary>Hints, the bellboy's task queue and hands display, and the bellboy at x whose Movement tree runs movement; more adds to him before he wakes.</summary>
        Servant Bellboy(float x = 0, Task movement = null, System.Action<GameObject> more = null)
        {
            // Tests later reach this controller through HintController.Instance.
            var hints = new GameObject("hints").AddComponent<HintController>();
            // Cloud prefab with a "content" Image; the hint tests read that Image's sprite to see
            // which icon a cloud shows.
            var cloud = Child(prefabs, "cloud", typeof(CanvasPin));
            Child(cloud.transform, "content", typeof(RectTransform), typeof(Image));
            (hints.pings, hints.clouds) = (Pool(hints.transform, Child(prefabs, "ping")), Pool(hints.transform, cloud));
            (level.hotel.itemTypes, level.hotel.customHints) = (new HotelConfig.ItemTypeDictionary(), new HotelConfig.CustomHintDictionary());
            // The carrying test expects this icon in the last active cloud after a heap task fails
            // with both hands full.
            level.hotel.customHints.Add("no-hands", icon);
            // Marker prefab whose "number" text is what Markers() reads, such as "1+3" for an
            // object queued at positions 1 and 3.
            var marker = Child(prefabs, "marker", typeof(Animation));
            Child(marker.transform, "number", typeof(TMP_Text));
            // Empty specialSprites array; the queue is keyed by the Bellboy role and fetched with
            // TaskQueue.GetInstance.
            Make<TaskQueue>("bellboy tasks", 0, q => (q.servantRole, q.markerPrefab, q.specialSprites) = (Servant.Role.Bellboy, marker, new Sprite[0]));
            // HUD with left and right hand images and drop buttons; tests read the image sprites'
            // names and the buttons' active state.
            var hud = new GameObject("hud").AddComponent<InventoryTest>();
            (hud.leftPos, hud.rightPos) = (Child(hud.transform, "left", typeof(RectTransform), typeof(Image)).GetComponent<Image>(), Child(hud.transform, "right", typeof(RectTransform), typeof(Image)).GetComponent<Image>());
            (hud.leftButton, hud.rightButton) = (Child(hud.transform, "drop left"), Child(hud.transform, "drop right"));

            // The second lambda runs before Servant is added and the first before the object is
            // activated, so Servant wakes with its slots, trees and walker in place.
            return Make<Servant>("bellboy", x, s =>
            {
                // Order matters: the first item taken goes to the left hand, as the carrying and
                // no-trash tests show through leftPos.
                s.itemSlots = new List<Transform> { Child(s.transform, "left hand").transform, Child(s.transform, "right hand").transform };
            }, go =>
            {
                // Navigation agent, collider and animated sprite are added before Servant so they
                // already exist when it wakes.
                go.AddComponent<NavMeshAgent>();
                go.AddComponent<BoxCollider>();
                Child(go.transform, "sprite", typeof(Animator));
                // Logic sequence: NextTask picks the task, GoTo walks to the transform in
                // "nextTaskTransform", Interact operates it.
                var logic = go.AddComponent<BehaviorTree>();
                logic.BehaviorName = "Logic";
                logic.ExternalBehavior = Tree(new Seq { tasks = new Task[] { new NextTask(), new GoTo { target = new SharedTransform { Name = "nextTaskTransform" }, targetObject = new SharedGameObject() }, new Interact() } });
                logic.ExternalBehavior.Variables.Add(new SharedGameObject { Name = "nextTask" });
                // Left disabled so nothing runs until Work or a test enables it.
                logic.DisableBehavior();
                var walk = go.AddComponent<BehaviorTree>();
                walk.BehaviorName = "Movement";
                // Without a movement argument, the Movement tree seeks whatever transform
                // "targetTransform" holds.
                walk.ExternalBehavior = Tree(movement ?? SeekTo("targetTransform"));
                // Shared variables the movement and lift nodes resolve by these names; a misspelt
                // name would leave a node with no value.
                foreach (var name in new[] { "room", "floor", "targetFloor", "targetTransform", "queuePoint", "liftRoom", "queueRoom" })
                    walk.ExternalBehavior.Variables.Add(new SharedTransform { Name = name });
                walk.ExternalBehavior.Variables.Add(new SharedGameObject { Name = "liftStop" });
                walk.DisableBehavior();
                // Added last, after both trees exist on the object.
                go.AddComponent<PersonWalker>();
                // Lets a caller add more components before the object wakes.
                more?.Invoke(go);
            });
        }

        /// <summary>A component of an object at x whose fields are set before it wakes, as a scene's are.</summary>
        static T Make<T>(string name, float x, System.Action<T> setup = null, System.Action<GameObject> before = null, Transform parent = null) where T : Component
        {
            // A fresh object is active, so it is switched off first to hold back Awake of the
            // components added below.
            var go = new GameObject(name);
            go.SetActive(false);
            // With no parent this is SetParent(null) and the object stays at the scene root.
            go.transform.SetParent(parent);
            // Height comes from the parent, so an object placed on a floor sits at floor level: a
            // bell at x 3 on a floor at y 20 lands at (3, 20, 0).
            go.transform.position = new Vector3(x, parent ? parent.position.y : 0, 0);
            // Runs before T is added, so components T depends on are already present.
            before?.Invoke(go);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            // Activation wakes every component at once, with the fields from setup already set.
            go.SetActive(true);
            return c;
        }

        /// <summary>An item type of the hotel: its prefab and icon.</summary>
        ItemType Type(string key, params System.Type[] more)
        {
            // Prefab placed under the class's prefabs object, tagged with an Item of the same type
            // key.
            var prefab = Child(prefabs, key, more);
            prefab.AddComponent<Item>().type = key;
            // The icon sprite is named after the key, which lets tests compare hand and cloud
            // sprites by name; calling this twice with one key registers it twice.
            level.hotel.itemTypes.Add(key, new HotelConfig.ItemTypeData { prefab = prefab, icon = new Sprite { name = key } });
            // Returned as ItemType through its conversion from string, so callers can assign it to
            // typed fields.
            return key;
        }

        /// <summary>
        /// A heap of max visual slots with the first count showing; Heap("tea", 4, 4, 3) shows all
        /// four, while Heap("cake", 0, 3, 2) starts empty.
        /// </summary>
        ItemHeap Heap(string type, int count, int max, float x) => Make<ItemHeap>(type + " heap", x, h =>
        {
            // Registers the item type anew through Type on each call.
            h.itemType = Type(type);
            h.items = Enumerable.Range(0, max).Select(i => Child(h.transform, "visual " + i)).ToArray();
            // Slots from count up to max - 1 start hidden.
            for (int i = count; i < max; i++) h.items[i].SetActive(false);
        });

        /// <summary>The servant's Logic tree runs (next task, walk there, operate it) until it ends, at most 10 s.</summary>
        static TaskStatus Work(Servant servant)
        {
            // Enabling restarts the tree from its first node, so each call works through one
            // queued task.
            servant.LogicBehavior.EnableBehavior();
            // Stops after 300 frames; if the tree is still running the result is Running, as the
            // refuelling step expects while the bellboy waits for a tank to be chosen.
            for (int i = 0; i < 300 && servant.LogicBehavior.ExecutionStatus == TaskStatus.Running; i++)
                Engine.RunFrame();
            return servant.LogicBehavior.ExecutionStatus;
        }

        /// <summary>
        /// GetComponentsInChildren skips inactive objects, so only markers currently showing are
        /// read.
        /// </summary>
        static string[] Markers() => HintController.Instance.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToArray();

        [Fact]
        public void TapsQueueTasksForTheServantWhilePlaying()
        {
            var bellboy = Bellboy();
            var bells = Enumerable.Range(1, 3).Select(i => Make<Interactable>("bell " + i, i * 2)).ToArray();
            // While the level is not playing a tap queues nothing.
            level.IsPlaying = false;
            bells[0].OnMouseDown();
            Assert.True(TaskQueue.GetInstance(Servant.Role.Bellboy).IsEmpty());

            level.IsPlaying = true;
            // The first bell is tapped twice and takes positions 1 and 3, the second bell 2; after
            // the fourth tap the third bell is still not queued.
            foreach (var i in new[] { 0, 1, 0, 2 }) bells[i].OnMouseDown();
            Assert.Equal(new[] { true, true, false }, bells.Select(b => b.isQueued));
            Assert.Equal(new[] { "1+3", "2" }, Markers());

            // With MultiTask off, tapping the queued second bell takes it out, and the first
            // bell's positions renumber to 1 and 2; finally puts the static flag back for other
            // tests.
            Interactable.MultiTask = false;
            try { bells[1].OnMouseDown(); }
            finally { Interactable.MultiTask = true; }
            Assert.False(bells[1].isQueued);
            Assert.Equal(new[] { "1+2" }, Markers());

            // One Work call serves only the first entry: the bellboy stops at the first bell at x
            // 2 and its marker drops to "1".
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal(2f, bellboy.transform.position.x, 2);
            Assert.Equal(new[] { "1" }, Markers());
        }

        [Fact]
        public void BellboyCarriesAnItemFromTheHeapToTheGuest()
        {
            // Guests spawned from here on finish their order routine on item-received.
            routine.RootTask = new OrderRoutine { doneEvent = "item-received" };
            var bellboy = Bellboy(-3);
            var heap = Heap("tea", 4, 4, 3);
            var order = Asset<OrderItemAsset>(Servant.Role.Bellboy, 10, 20, 30, 5);
            order.itemType = "tea";
            var guest = Spawn(Perform(order));
            var hands = InventoryTest.Instance;

            // Taking one tea: the heap goes from 4 to 3 and the left hand image and drop button
            // appear.
            heap.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal((3, true), (heap.Count, bellboy.HasItem("tea")));
            Assert.Equal(("tea", true), (hands.leftPos.sprite.name, hands.leftButton.activeSelf));

            BubbleOf(guest).OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            // One more frame after Work is needed before the order reads COMPLETE.
            Engine.RunFrame();
            Assert.Equal(Order.State.COMPLETE, guest.order.state);
            Assert.Equal((false, false), (bellboy.HasItem("tea"), hands.leftPos.enabled));

            // With empty hands the first two takes succeed and the third fails for lack of a hand:
            // 3 - 2 leaves 1 in the heap, and the no-hands cloud shows.
            for (int i = 0; i < 3; i++) heap.OnMouseDown();
            Assert.Equal(new[] { TaskStatus.Success, TaskStatus.Success, TaskStatus.Failure }, new[] { Work(bellboy), Work(bellboy), Work(bellboy) });
            Assert.Equal(1, heap.Count);
            Assert.Same(icon, HintController.Instance.clouds.pool.Last(c => c.activeSelf).transform.Find("content").GetComponent<Image>().sprite);
        }

        [Fact]
        public void ProducersFillHeapsWhileFuelAndCountLast()
        {
            var bellboy = Bellboy();
            // With a two-second operation, Work ends with Time.time between 2 and 3.
            var kettle = Make<ManualProducer>("kettle", 1, p => (p.result, p.operationTime, p.onDone) = (Type("tea"), 2, new UnityEngine.Events.UnityEvent()));
            kettle.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.True(bellboy.HasItem("tea"));
            Assert.InRange(Time.time, 2, 3);

            // The cake heap starts empty with room for 3; it holds two after 2.1 s and its third,
            // the maximum, after two more seconds.
            var oven = Make<AutoProducer>("oven", 2, p => p.targetHeap = Heap("cake", 0, 3, 2));
            Engine.RunFor(2.1f);
            Assert.Equal(2, oven.targetHeap.Count);
            Engine.RunFor(2);
            Assert.Equal(3, oven.targetHeap.Count);

            var full = Child(prefabs, "full");
            // Tank half full, with the "full" object tied to the 0.5 threshold and the selector
            // child hidden at start.
            var tank = Make<FuelTank>("tank", 3, t => (t.value, t.thresholds, t.bar) = (0.5f, new[] { new FuelTank.ThresholdObject { Object = full, threshold = 0.5f } },
                Make<SpriteBar>("bar", 3, b => b.GetComponent<SpriteRenderer>().sprite = new Sprite())), go => Child(go.transform, "select", typeof(Selector)).SetActive(false));
            // Each still run draws 0.5 from the tank: after 2.1 s the heap is full at 2, the tank
            // reads empty and "full" is off; with no fuel the heap stays at 1 after a take.
            var still = Make<FueledAutoProducer>("still", 3, p => (p.targetHeap, p.fuelSource) = (Heap("gin", 0, 2, 3), new TimedInteractable.FuelSource { source = tank, amount = 0.5f }));
            Engine.RunFor(2.1f);
            Assert.Equal((2, 0f, false), (still.targetHeap.Count, tank.bar.Progress, full.activeSelf));
            still.targetHeap.TakeOne();
            Engine.RunFor(1.1f);
            Assert.Equal(1, still.targetHeap.Count);
            // Refuelling waits on a choice of tank, so Work returns Running until the tank's
            // selector is tapped; then the tank is back at 0.5 and the selector is hidden again.
            Make<Refueller>("pump", 3, r => r.servantRole = Servant.Role.Bellboy).OnMouseDown();
            Assert.Equal(TaskStatus.Running, Work(bellboy));
            tank.GetComponentInChildren<Selector>().OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal((0.5f, true), (tank.Value, full.activeSelf));
            Assert.False(tank.GetComponentInChildren<Selector>(true).gameObject.activeSelf);
            Engine.RunFor(1.1f);
            Assert.Equal(2, still.targetHeap.Count);

            // A heap with room for one and two runs allowed: fill (count 2 to 1), take, refill (1
            // to 0), take, and then nothing more is made.
            var press = Make<LimitedAutoProducer>("press", 4, p => (p.targetHeap, p.produceCount) = (Heap("juice", 0, 1, 4), 2));
            Engine.RunFor(1.1f);
            Assert.Equal((1, 1), (press.targetHeap.Count, press.ProduceCount));
            for (int i = 0; i < 2; i++)
            {
                press.targetHeap.TakeOne();
                Engine.RunFor(1.1f);
            }
            Assert.Equal((0, 0), (press.targetHeap.Count, press.ProduceCount));
            press.ProduceCount = 1;
            press.ProduceCount = 1; // set again during the run: it starts nothing and uses nothing
            // After the new count is set, one run fills the heap and the count still reads 1.
            Engine.RunFor(1.1f);
            Assert.Equal((1, 1), (press.targetHeap.Count, press.ProduceCount));
        }

        [Fact]
        public void StationsServeWithTheBellboy()
        {
            var bellboy = Bellboy();
            // One dirty item at x 1; the laundromat gets its own BehaviorTree before it wakes so
            // the test can listen for its events.
            var dirty = Heap("dirty", 1, 1, 1);
            var laundry = Make<Laundromat>("laundry", 2, l =>
            {
                (l.dirtyLaundry, l.cleanLaundry, l.roomLight) = ("dirty", Type("clean"), Child(l.transform, "light"));
                (l.animation, l.cleans) = (Child(l.transform, "drum", typeof(Animation)).GetComponent<Animation>(), new[] { Child(l.transform, "clean") });
            }, go => go.AddComponent<BehaviorTree>());
            int loads = 0;
            laundry.GetComponent<BehaviorTree>().RegisterEvent("dirty-loaded", () => loads++);
            // Take the dirty item, then load it: one dirty-loaded event, the machine is no longer
            // empty, its light is on and the hand is free.
            dirty.OnMouseDown();
            laundry.OnMouseDown();
            Assert.Equal((TaskStatus.Success, TaskStatus.Success), (Work(bellboy), Work(bellboy)));
            Assert.Equal((1, false, true, false), (loads, laundry.isEmpty, laundry.roomLight.activeSelf, bellboy.HasItem("dirty")));
            laundry.SpawnClean(); // the wash cycle's end in the laundromat's tree
            // After the cycle's end, a tap hands over the clean load and hides its visual.
            laundry.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal((true, false), (bellboy.HasItem("clean"), laundry.cleans[0].activeSelf));

            // The shelf takes only clean items: the first tap stores the held clone, the second
            // gives it back.
            var shelf = Make<ItemKeeper>("shelf", 3, k => k.filter = new ItemType[] { "clean" });
            shelf.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal(("clean(Clone)", false), (shelf.item.name, bellboy.HasItem("clean")));
            shelf.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal((null, true), (shelf.item, bellboy.HasItem("clean")));

            // Three papers with the third hidden, and an animated child added before the stand
            // wakes.
            var papers = Make<NewspaperStand>("papers", 4, n => n.items = new[] { Child(n.transform, "paper"), Child(n.transform, "paper"), Child(n.transform, "paper") },
                go => Child(go.transform, "raccoon", typeof(Animator), typeof(EnotScript)));
            papers.items[2].SetActive(false);
            Engine.RunFrame();
            papers.OnMouseDown();
            // With isTapTap as left by setup, the tap sets the child's Tap parameter; the count
            // reads 3 after the frame.
            Assert.Equal((3, true), (papers.Count, papers.GetComponentInChildren<Animator>().GetBool("Tap")));
            Assert.True(papers.TakeOne());
            // With isTapTap off the tap becomes a bellboy task, and the count is back at 3 after
            // it.
            papers.isTapTap = false;
            papers.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal(3, papers.Count);

            var desk = Make<ScratchStation>("desk", 5, d => (d.orderFilter, d.onSuccessfulStart, d.onScratched) = (new List<OrderAsset>(), new UnityEngine.Events.UnityEvent(), new UnityEngine.Events.UnityEvent()),
                go => go.AddComponent<GiveAwayStation>().queue = go.AddComponent<GuestQueue>());
            desk.GetComponent<GuestQueue>().seats = new GameObject[2];
            // Guests' routines find the desk through this "desk" variable.
            routine.Variables.Add(new SharedGameObject { Name = "desk", Value = desk.gameObject });
            var balloon = Asset<OrderItemAsset>(Servant.Role.Bellboy, 10, 20, 30, 5);
            balloon.itemType = Type("balloon", typeof(Balloon));
            // RootTask is swapped between spawns so the first guest finishes on "scratched" and
            // the second on "item-received".
            routine.RootTask = new OrderRoutine { doneEvent = "scratched" };
            var itchy = Spawn(Perform(balloon));
            routine.RootTask = new OrderRoutine { doneEvent = "item-received" };
            var child = Spawn(Perform(balloon));
            // The balloon is expected to end up parented to this slot, whose parent is the guest.
            child.itemSlot = Child(child.transform, "itemSlot", typeof(Spine.Unity.BoneFollower)).transform;
            desk.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Engine.RunFrame();
            // A single desk task completes the first guest's order while the second is still only
            // servable.
            Assert.Equal((Order.State.COMPLETE, Order.State.SERVABLE), (itchy.order.state, child.order.state));
            desk.Release(itchy.gameObject); // the scratched guest's tree leaves
            // The pool samples the balloon prefab and is passed to GiveAway as its source.
            var balloons = Make<ObjectPool>("balloons", 5, p => p.sample = balloon.itemType);
            desk.GetComponent<GiveAwayStation>().GiveAway(balloons);
            Engine.RunFrame();
            Assert.Equal(Order.State.COMPLETE, child.order.state);
            Assert.Same(child.transform, balloons.pool[0].transform.parent.parent);
            Assert.NotNull(balloons.pool[0].transform.parent.GetComponent<Spine.Unity.BoneFollower>());

            var glider = Make<GliderStation>("glider", 6, g => (g.glider, g.straps, g.prePad) = (Child(g.transform, "glider"), Child(g.transform, "straps"), Child(g.transform, "pad").transform),
                go => go.AddComponent<Animation>());
            glider.straps.SetActive(false);
            // A guest spawned with a null order, whose routine events the test counts.
            var pilot = Spawn(null);
            int ready = 0, landed = 0;
            pilot.RoutineBehavior.RegisterEvent("glider-ready", () => ready++);
            pilot.RoutineBehavior.RegisterEvent("glider-landed", () => landed++);
            glider.OnMouseDown();
            // Before the pilot is strapped in, the bellboy's task fails.
            Assert.Equal(TaskStatus.Failure, Work(bellboy));
            glider.StrapMe(pilot.gameObject); // the pilot's tree, as the next calls
            glider.OnMouseDown();
            // After strapping, the task succeeds and fires glider-ready once; Launch fires it
            // again, shows the straps, turns off the pilot's agent and parents the pilot to the
            // glider, and Land undoes all three.
            Assert.Equal((TaskStatus.Success, 1), (Work(bellboy), ready));
            glider.Launch(pilot.gameObject);
            Assert.Equal((2, true, false), (ready, glider.straps.activeSelf, pilot.GetComponent<NavMeshAgent>().enabled));
            Assert.Same(glider.glider.transform, pilot.transform.parent);
            glider.Land();
            Assert.Equal((1, false, true, null), (landed, glider.straps.activeSelf, pilot.GetComponent<NavMeshAgent>().enabled, pilot.transform.parent));

            var firework = Make<Firework>("firework", 7, f => (f.happinessBonus, f.animation) = (2, f.gameObject.AddComponent<Animation>()));
            // The clip is given a name before the tap.
            firework.animation.clip = new AnimationClip { name = "boom" };
            var mood = pilot.GetComponent<Mood>().Happiness;
            firework.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            // The tap raises the pilot's happiness by the bonus of 2 and switches the firework
            // off.
            Assert.Equal((mood + 2, false), (pilot.GetComponent<Mood>().Happiness, firework.gameObject.activeSelf));
        }

        static BoxCollider Box(Transform parent, string name, float size)
        {
            // A child box collider placed at its parent's origin as a cube of the given edge.
            var box = Child(parent, name, typeof(BoxCollider)).GetComponent<BoxCollider>();
            (box.transform.localPosition, box.size) = (Vector3.zero, Vector3.one * size);
            return box;
        }

        [Fact]
        public void ServantRidesTheLiftsToAnotherFloor()
        {
            // The scene's existing Floor plus floors 1 and 2 at y 10 and y 20, each with its own
            // navigation area name.
            var floors = new[] { Object.FindObjectOfType<Floor>() }.Concat(Enumerable.Range(1, 2).Select(i => Make<Floor>("floor " + i, 0, f => (f.index, f.navigationArea, f.transform.position) = (i, "floor " + i, new Vector3(0, 10 * i))))).ToArray();
            // Kept inactive so that every lift stop under it wakes only once all of them have
            // their shaft array.
            var shaft = new GameObject("shaft");
            shaft.SetActive(false);
            var fakes = floors.Select(f => Make<LiftStopFake>("lift " + f.index, -5, l =>
            {
                (l.floor, l.innerCollider, l.outerCollider) = (f, Box(l.transform, "inner", 1), Box(l.transform, "outer", 3));
                (l.door, l.queuePoint, l.hall) = (Child(l.transform, "door", typeof(NavMeshObstacle)), Child(l.transform, "queue", typeof(Waypoint)).GetComponent<Waypoint>(), Child(l.transform, "hall", typeof(RoomBase)).GetComponent<RoomBase>());
                // Make took the height from the shaft at y 0, so each stop is moved to its floor's
                // height here.
                l.transform.position = new Vector3(-5, f.transform.position.y);
            }, parent: shaft.transform)).ToArray();
            foreach (var fake in fakes) fake.shaft = fakes;
            // Set before the shaft is switched on, so the stops find the "Lift" variable when they
            // wake.
            GlobalVariables.Instance.SetVariable("Lift", new SharedGameObject());
            // Switching the parent on wakes all three stops together.
            shaft.SetActive(true);
            // Movement here: queue at a lift, walk into its room, wait for lift-arrived, then seek
            // the target.
            var bellboy = Bellboy(0, new Seq { tasks = new Task[] { new QueueAtLift(), SeekTo("liftRoom"), new WaitLift(), SeekTo("targetTransform") } });
            var bell = Make<Interactable>("bell", 3, parent: floors[2].transform);
            // A room of size 4 around the bell, which the bellboy should end up in.
            var lounge = Make<RoomBase>("lounge", 3, before: go => go.AddComponent<BoxCollider>().size = Vector3.one * 4, parent: floors[2].transform);

            bell.OnMouseDown();
            bellboy.LogicBehavior.EnableBehavior();
            Engine.RunFrame();
            // After one frame the planned stop is the ground floor's, and its door object is
            // inactive.
            Assert.Equal((fakes[0].gameObject, false), (((SharedGameObject)bellboy.GetComponent<PersonWalker>().behaviorTree.GetVariable("liftStop")).Value, fakes[0].door.activeSelf));
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            // The whole ride ends at the bell on floor 2, inside the lounge, with every door
            // object active again.
            Assert.Equal(new Vector3(3, 20), bellboy.transform.position);
            Assert.Equal((floors[2], lounge), (bellboy.GetComponent<PersonWalker>().currentFloor, bellboy.GetComponent<PersonWalker>().currentRoom));
            Assert.Equal(new[] { true, true, true }, fakes.Select(f => f.door.activeSelf));
            Assert.Empty(floors[2].GetRouteTo(floors[2]));

            // Second part: real LiftStops at x 8 on each floor, served by one LiftController car.
            var stops = floors.Select(f => Make<LiftStop>("stop " + f.index, 8, s => s.door = Child(s.transform, "door"), parent: f.transform)).ToArray();
            var currentStop = new SharedTransform { Name = "currentStop" };
            var car = Make<LiftController>("car", 8, c => (c.floors, c.innerCollider) = (stops, Box(c.transform, "inside", 1)), go =>
            {
                go.AddComponent<BoxCollider>().size = Vector3.one * 3;
                var tree = go.AddComponent<BehaviorTree>();
                // The three nodes share a single SharedTransform instance, so the stop written by
                // one node is read by the next.
                tree.ExternalBehavior = Tree(new Seq { tasks = new Task[] { new LiftMove { currentStop = currentStop }, new LiftMove { currentStop = currentStop }, new LiftArrivedTask { currentStop = currentStop } } });
                tree.ExternalBehavior.Variables.Add(new SharedTransform { Name = "nextStop" });
                tree.DisableBehavior();
            });
            foreach (var stop in stops) stop.lift = car;
            var rider = Spawn(null).GetComponent<PersonWalker>();
            var waiter = Spawn(null).GetComponent<PersonWalker>();
            (rider.transform.position, waiter.transform.position) = (car.transform.position, new Vector3(14, 20));
            rider.gameObject.AddComponent<BoxCollider>();
            waiter.gameObject.AddComponent<BoxCollider>();
            int arrived = 0, ready = 0;
            rider.behaviorTree.RegisterEvent("lift-arrived", () => arrived++);
            waiter.behaviorTree.RegisterEvent("lift-ready", () => ready++);
            stops[2].QueuePerson(waiter.gameObject);
            rider.targetFloor = floors[2]; // set by the rider's GoTo
            Engine.RunFrame();
            // After a frame only the rider, whose position is inside the car, is counted as a
            // passenger.
            Assert.Equal(new[] { rider }, car.passengers);

            car.UpdateDirection(); // the lift tree's nodes
            car.GetComponent<BehaviorTree>().EnableBehavior();
            Engine.RunFor(1.1f);
            // After 1.1 s the car is at floor 2's stop: the rider has had lift-arrived and is no
            // longer parented, the waiter has not been called and the door object is inactive.
            Assert.Equal((stops[2].transform.position, 1, 0, false), (car.transform.position, arrived, ready, stops[2].door.activeSelf));
            Assert.Equal((floors[2], null), (rider.currentFloor, rider.transform.parent));
            // Once the rider steps out, two frames are enough for the stop to signal lift-ready
            // and set sendThemIn.
            rider.transform.position = new Vector3(12, 20);
            Engine.RunFrames(2);
            Assert.Equal((1, true), (ready, stops[2].sendThemIn));
            waiter.transform.position = car.transform.position;
            // With the waiter inside, the car's tree finishes, the door object is active again,
            // the waiter is the only passenger and the queue is empty.
            Engine.RunFor(1);
            Assert.Equal((TaskStatus.Success, true), (car.GetComponent<BehaviorTree>().ExecutionStatus, stops[2].door.activeSelf));
            Assert.Equal(new[] { waiter }, car.passengers);
            Assert.Empty(stops[2].queue);
        }

        [Fact]
        public void HintPingsEveryObjectWithItAndShowsTheCloud()
        {
            var bellboy = Bellboy();
            // The point the hint cloud pins to.
            bellboy.bubblePin = Child(bellboy.transform, "pin").transform;
            var heap = Heap("tea", 1, 1, 2);
            // Tea is found at the heap (x 2) and the kettle (x 4); the cake heap at 6 and the cake
            // counter at 8 do not hold it.
            Make<ManualProducer>("kettle", 4, p => p.result = "tea");
            var counter = Make<ItemConsumerNotifier>("counter", 8, c => c.itemType = "cake");
            Heap("cake", 1, 1, 6);
            // The counter's bubble is found by the transform it is pinned to; it shows the cake
            // icon, and tapping it queues the counter.
            var bubble = Object.FindObjectsOfType<GuestBubble>().Single(b => b.GetComponent<CanvasPin>().pinnedTo == counter.transform);
            Assert.Equal("cake", bubble.icon.sprite.name);
            bubble.OnMouseDown();
            Assert.True(counter.isQueued);

            HintController.Show("tea", bellboy);
            // Showing the tea hint pings only the heap and the kettle, at x 2 and 4.
            Assert.Equal(new[] { 2f, 4f }, HintController.Instance.pings.pool.Where(p => p.activeSelf).Select(p => Mathf.Round(p.transform.position.x)));
            var cloud = HintController.Instance.clouds.pool.Single(c => c.activeSelf);
            Assert.Same(bellboy.bubblePin, cloud.GetComponent<CanvasPin>().pinnedTo);
            Assert.Equal("tea", cloud.transform.Find("content").GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void DroppingAHeldItemFailsTheNoTrashGoal()
        {
            var bellboy = Bellboy();
            var heap = Heap("tea", 2, 2, 2);
            heap.OnMouseDown();
            heap.OnMouseDown();
            // Both takes succeed, so both hands hold tea.
            Assert.Equal((TaskStatus.Success, TaskStatus.Success), (Work(bellboy), Work(bellboy)));
            // Objectives are built after the teas are taken and before any drop, so the drop below
            // counts against them.
            StateController<ObjectivesController>.Instance.BuildObjectives(StateController<ConfsController>.Instance.FindLevelInfo(new LevelId(0, 1, 1, 0, 0)));
            var hands = InventoryTest.Instance;
            Assert.Equal(("tea", "tea"), (hands.leftPos.sprite.name, hands.rightPos.sprite.name));

            hands.DropLeft();
            // Dropping the left tea hides only the left button and leaves the right hand holding
            // tea.
            Assert.Equal((false, true, "tea"), (hands.leftButton.activeSelf, hands.rightButton.activeSelf, hands.rightPos.sprite.name));
            Assert.True(bellboy.HasFreeHands());
            // One object in the heap's pool is inactive after the drop, and the no-trash goal has
            // failed.
            Assert.Equal(1, heap.GetComponent<ObjectPool>().pool.Count(i => !i.activeSelf));
            Assert.True(ObjectivesController.NoTrash.IsFailed);
            hands.DropRight();
            Assert.Equal((false, false), (bellboy.HasItem("tea"), hands.rightPos.enabled));
        }

        [Fact]
        public void TaskGoneWhileWalkingThereFailsOnItsStandIn()
        {
            var bellboy = Bellboy();
            var bell = Make<Interactable>("bell", 6);
            bell.OnMouseDown();
            bellboy.LogicBehavior.EnableBehavior();
            // Five frames leave the bellboy on his way; the bell is then switched off under him.
            Engine.RunFrames(5);
            bell.gameObject.SetActive(false);
            // The current task becomes a FailedInteractable while the marker "1" is still showing.
            Assert.IsType<FailedInteractable>(bellboy.CurrentTask);
            Assert.Equal(new[] { "1" }, Markers());
            Assert.Equal(TaskStatus.Failure, Work(bellboy));
            // The task fails, yet the bellboy still walks on to x 6.
            Assert.Equal(6f, bellboy.transform.position.x, 2);
            Engine.RunFrame();
            // One frame later both the current task and the failed object are gone, and so are the
            // markers.
            Assert.Equal((null, null), (bellboy.CurrentTask, Object.FindObjectOfType<FailedInteractable>()));
            Assert.Empty(Markers());
        }

        [Fact]
        public void HandsTakeLooseItemsKeepIndestructibleOnesAndJuggle()
        {
            var bellboy = Bellboy();
            var keyType = Type("key", typeof(BoxCollider2D));
            ((GameObject)keyType).GetComponent<Item>().indestructible = true;
            var key = Object.Instantiate((GameObject)keyType).GetComponent<Item>();
            // A loose key on the floor, not part of any heap.
            key.transform.position = new Vector3(2, 0);
            var heap = Heap("tea", 2, 2, 4);
            key.OnMouseDown();
            key.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            // After two taps on the key and one Work, the queue is empty.
            Assert.True(TaskQueue.GetInstance(Servant.Role.Bellboy).IsEmpty());
            // While held, the key's 2D collider is off.
            Assert.Equal((true, false), (bellboy.HasItem("key"), key.GetComponent<BoxCollider2D>().enabled));
            InventoryTest.Instance.DropLeft();
            // Dropping the left hand keeps the indestructible key in hand.
            Assert.True(bellboy.HasItem("key"));

            // With the juggler flag on, taking two teas while holding the key releases it: the
            // collider is back on, it has no parent and both hands show tea.
            InventoryTest.EnableJugglerTest = true;
            try
            {
                heap.OnMouseDown();
                heap.OnMouseDown();
                Assert.Equal((TaskStatus.Success, TaskStatus.Success), (Work(bellboy), Work(bellboy)));
            }
            finally { InventoryTest.EnableJugglerTest = false; }
            Assert.Equal((false, true, null), (bellboy.HasItem("key"), key.GetComponent<BoxCollider2D>().enabled, key.transform.parent));
            Assert.False(bellboy.HasFreeHands());
            Assert.Equal(("tea", "tea"), (InventoryTest.Instance.leftPos.sprite.name, InventoryTest.Instance.rightPos.sprite.name));
        }

        [Fact]
        public void CompositeAndLongTasksRunTheirParts()
        {
            var bellboy = Bellboy();
            var kettle = Make<ManualProducer>("kettle", 1, p => (p.result, p.onDone) = (Type("tea"), new UnityEngine.Events.UnityEvent()));
            var cup = Make<ItemConsumer>("cup", 1, c => (c.itemType, c.onDone) = ("tea", new UnityEngine.Events.UnityEvent()));
            int drunk = 0;
            cup.onDone.AddListener(() => drunk++);
            // Cup, kettle, cup: the first cup fails with empty hands, the kettle makes tea and the
            // second cup drinks it, so drunk is 1, no tea is left and the whole task fails.
            var brew = Make<InteractableSequence>("brew", 1, q => (q.options, q.successMode) = (new Interactable[] { cup, kettle, cup }, InteractableSequence.SuccessMode.OnAllSuccess));
            brew.OnMouseDown();
            Assert.Equal(TaskStatus.Failure, Work(bellboy));
            Assert.Equal((1, false), (drunk, bellboy.HasItem("tea")));

            // Cup, then kettle, until the first success: the first tap's cup fails and the kettle
            // succeeds, so tea is held; the second tap's cup then drinks it, making drunk 2.
            var serve = Make<InteractableSelector>("serve", 1, q => (q.options, q.mode) = (new Interactable[] { cup, kettle }, InteractableSelector.Mode.StartUntilFirstSuccess));
            serve.OnMouseDown();
            serve.OnMouseDown();
            Assert.Equal((TaskStatus.Success, true), (Work(bellboy), bellboy.HasItem("tea")));
            Assert.Equal((TaskStatus.Success, 2, false), (Work(bellboy), drunk, bellboy.HasItem("tea")));

            // A three-second repair queued ahead of a bell.
            var repair = Make<PersistentProgressTask>("repair", 2, r => r.maxTime = 3);
            var bell = Make<Interactable>("bell", 2);
            repair.OnMouseDown();
            bell.OnMouseDown();
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            // The first Work ends with about one second of repair done, the progress kept on the
            // task.
            Assert.InRange(repair.totalProgress, 1, 1.1f);
            Work(bellboy);
            repair.OnMouseDown();
            // The next tap finishes the repair: its progress reaches 3 and the component is
            // disabled.
            Assert.Equal(TaskStatus.Success, Work(bellboy));
            Assert.Equal((false, 3f), (repair.enabled, Mathf.Round(repair.totalProgress)));

            // With empty hands the cup fails first and the kettle is not run; the task still
            // returns Success and no tea is held.
            var sip = Make<InteractableSequence>("sip", 1, q => (q.options, q.executeMode) = (new Interactable[] { cup, kettle }, InteractableSequence.ExecuteMode.UntilFirstFailure));
            sip.OnMouseDown();
            Assert.Equal((TaskStatus.Success, false), (Work(bellboy), bellboy.HasItem("tea")));
            // The kettle succeeds first, so the cup is not run: tea is held and drunk stays at 2.
            var make = Make<InteractableSequence>("make", 1, q => (q.options, q.executeMode) = (new Interactable[] { kettle, cup }, InteractableSequence.ExecuteMode.UntilFirstSuccess));
            make.OnMouseDown();
            Assert.Equal((TaskStatus.Success, true, 2), (Work(bellboy), bellboy.HasItem("tea"), drunk));
        }

        [Fact]
        public void SeekKeepsEachFramesTimeAcrossSpeedingUpCruisingAndBrakingThenFacesItsTarget()
        {
            var spot = new GameObject("spot");
            spot.transform.position = new Vector3(12, 0);
            var bellboy = Bellboy(0, new Seq { tasks = new Task[] { SeekTo("targetTransform"), new Face { target = new SharedGameObject { Value = spot } } } });
            Make<Interactable>("bell", 10).OnMouseDown();
            bellboy.LogicBehavior.EnableBehavior();
            // Speed 4 and acceleration 20: speeding up ends at 0.2 s (0.4), cruising at 2.5 s, braking at 2.7 s (10).
            float S(float t) => t < 0.2f ? 10 * t * t : t < 2.5f ? 0.4f + 4 * (t - 0.2f) : t < 2.7f ? 9.6f + 4 * (t - 2.5f) - 10 * (t - 2.5f) * (t - 2.5f) : 10;
            // Only positions past x 0 are kept, so sample n is the position after frame n + 1 of
            // walking.
            var walked = new List<float>();
            for (int i = 0; i < 40; i++)
            {
                Engine.RunFrame(0.08f);
                if (bellboy.transform.position.x > 0) walked.Add(bellboy.transform.position.x);
            }
            // 34 samples reach 2.72 s, past the 2.7 s stop; for example sample 0 is S(0.08) =
            // 0.064 and sample 2 is S(0.24) = 0.4 + 4 × 0.04 = 0.56.
            for (int n = 0; n < 34; n++)
                Assert.Equal(S((n + 1) * 0.08f), walked[n], 3);
            var walker = bellboy.GetComponent<PersonWalker>();
            // Once stopped, velocity rounds to 0 and the bellboy faces right toward the spot at x
            // 12.
            Assert.Equal((0f, false), ((float)System.Math.Round(walker.velocity, 3), walker.IsFacingLeft));
        }

        [Fact]
        public void LaundromatRunsOnWhenACleanLoadIsTakenMidCycle()
        {
            var bellboy = Bellboy();
            var dirty = Heap("dirty", 1, 1, 1);
            // finally puts the static flag back for other tests.
            Laundromat.PoopDirtyLaundry = false; // two clean loads the scene shows
            try
            {
                var laundry = Make<Laundromat>("laundry", 2, l =>
                {
                    (l.dirtyLaundry, l.cleanLaundry, l.roomLight) = ("dirty", Type("clean"), Child(l.transform, "light"));
                    (l.animation, l.cleans) = (Child(l.transform, "drum", typeof(Animation)).GetComponent<Animation>(), new[] { Child(l.transform, "clean"), Child(l.transform, "clean") });
                }, go => go.AddComponent<BehaviorTree>());
                dirty.OnMouseDown();
                laundry.OnMouseDown();
                Assert.Equal((TaskStatus.Success, TaskStatus.Success), (Work(bellboy), Work(bellboy)));
                // The third tap takes a clean load; the machine stays non-empty with its light on,
                // and the second clean visual is inactive.
                laundry.OnMouseDown();
                Assert.Equal(TaskStatus.Success, Work(bellboy));
                Assert.Equal((false, true, false), (laundry.isEmpty, laundry.roomLight.activeSelf, laundry.cleans[1].activeSelf));
            }
            finally { Laundromat.PoopDirtyLaundry = true; }
        }

        [Fact]
        public void ClearAllClearsTheLiveQueuesPastADestroyedOne()
        {
            Bellboy();
            var bell = Make<Interactable>("bell", 2);
            bell.OnMouseDown();
            // A hostess queue is made and destroyed at once, before ClearAll runs.
            Object.DestroyImmediate(Make<TaskQueue>("hostess tasks", 0, q => (q.servantRole, q.markerPrefab, q.specialSprites) = (Servant.Role.Hostess, new GameObject("marker"), new Sprite[0])).gameObject);
            TaskQueue.ClearAll();
            // ClearAll still empties the bellboy queue and leaves the bell unqueued.
            Assert.Equal((true, false), (TaskQueue.GetInstance(Servant.Role.Bellboy).IsEmpty(), bell.isQueued));
        }
}
}
