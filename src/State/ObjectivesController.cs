using EvbeRo.State.Objectives;

namespace EvbeRo.State
{
    /// <summary>
    /// The current level's objectives; each stays null until they are built for a level.
    /// </summary>
    public class ObjectivesController : StateController<ObjectivesController>
    {
        public ObjectivesController(GameState owner) : base(owner) { }

        public static IScoreObjective ScoreObjective { get; private set; }
        public static ICustomEventObjective CustomObjective { get; private set; }
        public static IGuestObjective GuestsObjective { get; private set; }
        public static INoExpiredObjective NoExpired { get; private set; }
        public static INoTrashObjective NoTrash { get; private set; }
        public static INoBanished NoBanished { get; private set; }
    }
}
