/*
 * Objective payloads for EventManager; the empty structs carry nothing but their type, which alone
 * picks the handlers.
 */
using EvbeRo.Game;
using EvbeRo.State;

namespace EvbeRo.Events
{
    public struct Objective_GuestServed
    {
    }

    public struct Objective_TimeTick
    {
    }

    /// <summary>
    /// LevelController handles this by checking every active objective: all complete wins the
    /// level, and any that forces the end loses it.
    /// </summary>
    public struct Objective_Update
    {
        public ObjectiveType Type;

        public Objective_Update(ObjectiveType type)
        {
            Type = type;
        }
    }

    public struct Objective_ScoreChange
    {
        public ObjectiveType Type;
        public int Score;

        public Objective_ScoreChange(ObjectiveType type, int score)
        {
            Type = type;
            Score = score;
        }
    }

    public struct Objective_OnCustomCountChange
    {
        public int Count;

        public Objective_OnCustomCountChange(int count)
        {
            Count = count;
        }
    }

    public struct Objective_OrderExpired
    {
        /// <summary>
        /// Order is a ScriptableObject, so this holds a reference to the expired order itself.
        /// </summary>
        public Order Order;

        public Objective_OrderExpired(Order order)
        {
            Order = order;
        }
    }
}
