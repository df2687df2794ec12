/*
 * Fails the level on any order expiry. It subscribes in the constructor, so it reacts before Start
 * is called.
 */
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.State.Objectives;

namespace EvbeRo.State.Objectives
{
    public class INoExpiredObjective : ILevelConstraint
    {
        bool isActive;

        public override ObjectiveType Type
        {
            get { return ObjectiveType.NoExpire; }
        }

        public INoExpiredObjective(LevelInfo info)
        {
            if (info == null)
                return;

            // Active only when the level asks for no expired orders.
            isActive = info.NoExpire;

            EventManager.Unsubscribe<Objective_OrderExpired>(OnOrderExpire);
            EventManager.Subscribe<Objective_OrderExpired>(this, OnOrderExpire);
        }

        public void OnOrderExpire(Objective_OrderExpired e) {
            // Repeated expiries fire no further updates, because the setter ignores an unchanged
            // value.
            IsFailed = true;
        }

        public override bool IsActive
        {
            get { return isActive; }
        }
    }
}
