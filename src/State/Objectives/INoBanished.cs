/*
 * Fails the level when an expired order uses one of the hotel config's banish order assets. Its
 * subscription to order expiry is set up in the constructor.
 */
using EvbeRo.Events;
using EvbeRo.Game;

namespace EvbeRo.State.Objectives
{
    public class INoBanished : ILevelConstraint
    {
        bool isActive;

        public override ObjectiveType Type
        {
            get { return ObjectiveType.NoBanished; }
        }

        public INoBanished(LevelInfo info)
        {
            if (info == null)
                return;

            isActive = info.NoBanished;

            // Removing before adding keeps this handler from being registered twice with the event
            // manager.
            EventManager.Unsubscribe<Objective_OrderExpired>(OnOrderExpire);
            EventManager.Subscribe<Objective_OrderExpired>(this, OnOrderExpire);
        }

        public void OnOrderExpire(Objective_OrderExpired e)
        {
            // Stops at the first matching asset; expiries of other assets leave the constraint as
            // it is.
            foreach (OrderAsset asset in HotelConfig.Instance.banishOrders)
                if (e.Order.asset == asset)
                {
                    // The IsFailed setter fires Objective_Update only on the first change, so
                    // later matches are silent.
                    IsFailed = true;
                    return;
                }
        }

        public override bool IsActive
        {
            get { return isActive; }
        }
    }
}
