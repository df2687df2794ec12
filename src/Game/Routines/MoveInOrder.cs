/*
 * Drives a guest's check-in or check-out at reception. InitBehavior treats a guest who already has
 * a suite as moving out. It chooses the icon and the matching reception waypoint's desk, then
 * writes moveOut, desk and leavePoint into the tree. TryMoveIn accepts a suite only if the asset
 * lists its type, and GetLikes adds that type's bonus. OnEnd frees the guest's place in the desk
 * queue.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using EvbeRo.UI;

namespace EvbeRo.Game.Routines
{
    public class MoveInOrder : RoutineOrder
    {
        public Sprite moveOutIcon;
        public bool moveOut;

        private SuiteType suiteType;
        private ReceptionDesk desk;

        public override void InitBehavior(Behavior behavior)
        {
            base.InitBehavior(behavior);

            moveOut = guest.suite != null;
            // Remembering the current suite's type lets GetLikes reward the move-out as well as
            // the move-in.
            if (moveOut) 
                suiteType = guest.suite.type;

            icon = moveOut ? moveOutIcon : icon;

            desk = Waypoint.Get(moveOut ? "MoveOutReception" : "MoveInReception").GetComponent<ReceptionDesk>();

            behavior.SetVariableValue("moveOut", moveOut);
            behavior.SetVariableValue("desk", desk.gameObject);
            // When the desk has no leavePoint, the guest leaves from its guestPoint instead.
            behavior.SetVariableValue("leavePoint", desk.leavePoint ? desk.leavePoint : desk.guestPoint);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            guest.animator.SetBool("WalkHappy", false);

            // desk is null if InitBehavior never ran, so the release is skipped in that case.
            if (desk != null)
                desk.queue.Release(guest.gameObject);
        }

        public override Interactable Interactable
        {
            get
            {
                return desk;
            }
        }

        public override LikesBonus GetLikes()
        {
            var bonus = base.GetLikes();

            var moveInAsset = asset as MoveInAsset;
            // suiteType keeps its default value unless a move-out or a successful TryMoveIn set
            // it, so a bonus is only added if suites has a key for that value.
            if (moveInAsset.suites.ContainsKey(suiteType))
                bonus.Apply(moveInAsset.suites[suiteType]);

            return bonus;
        }

        public bool TryMoveIn(Suite suite)
        {
            var moveInAsset = asset as MoveInAsset;

            // suiteEffect is checked first. A type listed in both dictionaries gets the modifier
            // applied. A type found only in suiteEffect is still accepted, but GetLikes then adds
            // no suite bonus for it.
            if (moveInAsset.suiteEffect.ContainsKey(suite.type))
            {
                guest.suite = suite;
                suiteType = suite.type;
                moveInAsset.suiteEffect[suite.type].ApplyModifier(guest);
                guest.animator.SetBool("WalkHappy", true);
                return true;
            }

            if (moveInAsset.suites.ContainsKey(suite.type))
            {
                guest.suite = suite;
                suiteType = suite.type;
                guest.animator.SetBool("WalkHappy", true);
                return true;
            }

            return false;
        }
    }
}
