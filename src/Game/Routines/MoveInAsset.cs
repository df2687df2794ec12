/*
 * Asset that builds MoveInOrder objects. It maps suite types to likes bonuses: suites lists
 * accepted suites and their reward, and suiteEffect lists suites whose bonus is applied to the
 * guest as a modifier on move-in.
 */
using UnityEngine;

namespace EvbeRo.Game.Routines
{

    [CreateAssetMenu(fileName = "New MoveIn", menuName = "Hotel/Move In", order = 1)]
    public class MoveInAsset : GuestRoutineOrder<MoveInOrder>
    {
        public Sprite moveOutIcon;

        [System.Serializable]
        public class SuiteBonuses : SerializableDictionary<SuiteType, LikesBonus>
        {

        }

        [SerializableDictionary()]
        public SuiteBonuses suites;

        [SerializableDictionary()]
        public SuiteBonuses suiteEffect;

        public override Order CreateOrder(Guest guest)
        {
            var moveInOrder = base.ICreateOrder(guest);
            // The move-out icon is copied onto the order, because the order only decides whether
            // it is a move-out when its behavior starts.
            moveInOrder.moveOutIcon = moveOutIcon;
            return moveInOrder;
        }
    }
}
