using BehaviorDesigner.Runtime;

namespace EvbeRo.Game
{
    /// <summary>
    /// Holds the level's director tree, which objectives and windows send events to.
    /// </summary>
    public class LevelDirector : MonobehSingleton<LevelDirector>
    {
        public Behavior Behavior
        {
            get { return GetComponent<Behavior>(); }
        }
    }
}
