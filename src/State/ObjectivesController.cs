using System.Collections.Generic;
using EvbeRo.Events;
using EvbeRo.State.Objectives;
using UnityEngine.SceneManagement;

namespace EvbeRo.State
{
    /// <summary>
    /// The current level's objectives; each stays null until they are built for a level. They are
    /// built again for the current level at load and on every scene load, so the menu shows the
    /// next level's goals after a win while a level's windows still read the finished ones.
    /// </summary>
    public class ObjectivesController : StateController<ObjectivesController>
    {
        public ObjectivesController(GameState owner) : base(owner) { }

        public static IScoreObjective ScoreObjective { get; private set; }
        public static ICustomEventObjective CustomObjective { get; private set; }
        public static IGuestObjective GuestsObjective { get; private set; }
        public static ITimeObjective TimeObjective { get; private set; }
        public static INoExpiredObjective NoExpired { get; private set; }
        public static INoTrashObjective NoTrash { get; private set; }
        public static INoBanished NoBanished { get; private set; }

        public static IEnumerable<ILevelObjective> All => new ILevelObjective[] { ScoreObjective, CustomObjective, GuestsObjective, TimeObjective, NoExpired, NoTrash, NoBanished };

        public override void Init()
        {
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        public override void PostLoad()
        {
            BuildObjectives(StateController<ConfsController>.Instance.FindLevelInfo(StateController<ProgressController>.Instance.LevelId));
        }

        public override void Update()
        {
            TimeObjective?.Update();
        }

        public override void Reset()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            base.Reset();
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode) => PostLoad();

        /// <summary>
        /// Replaces the objectives with new ones for the level; the old ones stop hearing events.
        /// </summary>
        public void BuildObjectives(LevelInfo info)
        {
            foreach (var o in All)
                if (o != null)
                    EventManager.UnsubscribeAll(o);

            ScoreObjective = new IScoreObjective(info);
            CustomObjective = new ICustomEventObjective(info);
            GuestsObjective = new IGuestObjective(info);
            TimeObjective = new ITimeObjective(info);
            NoExpired = new INoExpiredObjective(info);
            NoTrash = new INoTrashObjective(info);
            NoBanished = new INoBanished(info);
        }

        /// <summary>
        /// The level has begun: its active objectives start counting, but for the clock, which
        /// starts with play (LevelController).
        /// </summary>
        public void StartObjectives()
        {
            foreach (var o in All)
                if (o.IsActive && o != TimeObjective)
                    o.Start();
        }
    }
}
