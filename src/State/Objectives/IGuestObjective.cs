/*
 * Tracks how many guests have been served against the level's guest total, counting one per
 * Objective_GuestServed event once Start subscribes. It never blocks completion itself. Instead it
 * forces the level to end when every guest is served while the score objective is still
 * incomplete.
 */
using EvbeRo.Events;

namespace EvbeRo.State.Objectives
{
    public class IGuestObjective : ILevelObjective
    {
        private int _totalGuests;
        private int _guestsServed;

        public int TotalGuests => _totalGuests;

        public int GuestsServed
        {
            get { return _guestsServed; }
            // Every assignment, including the ++ in OnGuestServed, fires Objective_Update.
            set
            {
                _guestsServed = value;
                EventManager.Fire(new Objective_Update(Type));
            }
        }


        public override ObjectiveType Type
        {
            get { return ObjectiveType.Guests; }
        }

        public override bool IsComplete
        {
            get { return true; }
        }

        /// <summary>
        /// Inactive when the level defines no guests, including when info was null.
        /// </summary>
        public override bool IsActive => _totalGuests > 0;

        public IGuestObjective(LevelInfo info)
        {
            if (info == null)
                return;

            _totalGuests = info.Guests;
            _guestsServed = 0;

            // The constructor only unsubscribes; receiving events depends on Start subscribing.
            EventManager.Unsubscribe<Objective_GuestServed>(OnGuestServed);
        }

        public override void Start()
        {
            EventManager.Subscribe<Objective_GuestServed>(this, OnGuestServed);
        }

        void OnGuestServed(Objective_GuestServed e)
        {
            GuestsServed++;
        }

        public override void Reset()
        {
            // Sets the field directly, so unlike the setter no update event fires.
            _guestsServed = 0;
        }

        /// <summary>
        /// Example: total 5 and served 5 give 0 remaining; the level is then forced to end if
        /// ScoreObjective is not complete.
        /// </summary>
        public override bool ForceLevelEnd => _totalGuests - _guestsServed <= 0 && !ObjectivesController.ScoreObjective.IsComplete;
        /// <summary>
        /// Continuing is allowed while guests remain, e.g. 3 served out of 5.
        /// </summary>
        public override bool AllowToContinue => _totalGuests > GuestsServed;
    }
}
