using EvbeRo.Events;

namespace EvbeRo.State.Objectives
{
    /// <summary>
    /// Object which tells us should level end or continue.
    /// </summary>
    public abstract class ILevelObjective
    {
        /// <summary>
        /// Type of objective.
        /// </summary>
        public abstract ObjectiveType Type { get; }

        /// <summary>
        /// Is this objective completed.
        /// </summary>
        public abstract bool IsComplete { get; }

        /// <summary>
        /// If true, level will be finished immediately, no matter what other
        /// objectives want to say.
        /// </summary>
        public virtual bool ForceLevelEnd
        {
            // Objectives do not end the level early unless they override this.
            get { return false; }
        }

        /// <summary>
        /// By default an objective gives no permission to keep playing.
        /// </summary>
        public virtual bool AllowToContinue
        {
            get { return false; }
        }

        /// <summary>
        /// Reset to initial state.
        /// </summary>
        public abstract void Reset();

        /// <summary>
        /// This objective became important to track.
        /// </summary>
        public virtual void Start()
        {
        }

        /// <summary>
        /// Is this objective currently active.
        /// </summary>
        public abstract bool IsActive { get; }
    }

    /// <summary>
    /// Represents level objective in the form of constraint (i.e. level failing criteria).
    /// </summary>
    public abstract class ILevelConstraint : ILevelObjective
    {
        /// <summary>
        /// Written directly by Reset so that resetting fires no update event.
        /// </summary>
        protected bool _isFailed = false;

        /// <summary>
        /// Did player fail the constraint.
        /// </summary>
        public bool IsFailed
        {
            get => _isFailed;
            protected set
            {
                // Fires Objective_Update only on an actual change, so repeated failures notify
                // once.
                if (_isFailed != value)
                {
                    _isFailed = value;
                    EventManager.Fire(new Objective_Update(Type));
                }
            }
        }

        /// <summary>
        /// This auto-property is never assigned here. Subclasses override it with their fixed type.
        /// </summary>
        public override ObjectiveType Type { get; }

        public override bool IsComplete
        {
            // A constraint counts as complete until it is broken, and a broken one ends the level.
            get { return !IsFailed; }
        }

        public override bool ForceLevelEnd
        {
            get { return IsFailed; }
        }

        public override void Reset()
        {
            _isFailed = false;
        }
    }
}
