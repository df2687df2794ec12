/*
 * Constraint that fails when an expired order is a MoveInOrder whose moveOut is false. Init
 * enables it and subscribes to the LevelController's expired-order event only when the level sets
 * NoBanished.
 */
using UnityEngine;
using EvbeRo.Game;
using EvbeRo.Game.Routines;
using EvbeRo.State;

namespace EvbeRo.UI.Stage
{
    public class NoBanishedObjective : LevelConstraint
    {
        void OnOrderUpdate(Order order)
        {
            if(order is MoveInOrder && (order as MoveInOrder).moveOut == false)
            {
                IsFailed = true;
            }
        }

        public override void Init(LevelInfo levelInfo)
        {
            if (levelInfo.NoBanished)
            {
                gameObject.SetActive(true);
                CommonStarter<LevelController>.Instance.OnOrderExpired.AddListener(OnOrderUpdate);
            }else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
