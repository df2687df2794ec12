using EvbeRo.State;
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game
{
    /// <summary>
    /// Represents a level goal, GUI and game logic.
    /// </summary>
    public abstract class LevelObjective : MonoBehaviour
    {
        /// <summary>
        /// Initializes objective for a level.
        /// </summary>
        public virtual void Init(LevelInfo LevelInfo)
        {
        }

        /// <summary>
        /// Called when the level becomes active.
        /// </summary>
        public virtual void StartWork()
        {
        }

        /// <summary>
        /// Returns true if a level goal is complete.
        /// </summary>
        public virtual bool IsComplete()
        {
            // By default a goal reports complete, so it never blocks the level from being won.
            return true;
        }

        /// <summary>
        /// For a constraint forces a level ending when it fails (e.g. deadline).
        /// </summary>
        public virtual bool ForceLevelEnd()
        {
            // Only constraints force the level to end, so plain goals return false.
            return false;
        }

        /// <summary>
        /// Returns true if this goal allows to continue level after lose (Hand of fate)
        /// </summary>
        public virtual bool AllowToContinue()
        {
            // By default a failed goal does not let the player continue after losing.
            return false;
        }

        /// <summary>
        /// Resets the objective for a level retry.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// Should be called by a goal or constraint when its state is changed.
        /// </summary>
        public UnityEvent OnObjectiveUpdate = new UnityEvent();
    }

    /// <summary>
    /// Represents a constraint on gameplay. E.g. guest's deadline is exceeded.
    /// Constraint is failed if stage receives no likes from a guest.
    /// </summary>
    public abstract class LevelConstraint : LevelObjective
    {
        protected bool _isFailed;

        /// <summary>
        /// Is constraint failed?
        /// </summary>
        public bool IsFailed
        {
            get { return _isFailed; }
            protected set
            {
                // Listeners are notified only when the value actually changes.
                if (_isFailed != value)
                {
                    _isFailed = value;
                    OnObjectiveUpdate.Invoke();
                }
            }
        }

        /// <summary>
        /// A constraint counts as met until it fails.
        /// </summary>
        public override bool IsComplete()
        {
            return !IsFailed;
        }

        public override bool ForceLevelEnd()
        {
            return IsFailed;
        }

        public override void Reset()
        {
            // Writes the field directly, so a retry reset raises no OnObjectiveUpdate.
            _isFailed = false;
        }
    }
}
