/*
 * Pick-up item: starting needs free hands, success hands it to the servant, and Consume returns it
 * to its object pool or destroys it. Awake tags it with a Hint for its type unless one is already
 * there.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    public class Item : Interactable
    {
        public ItemType type;
        public bool indestructible;

        protected void Awake()
        {
            if (!GetComponent<Hint>())
            {
                Hint.AddTo(gameObject, type);
            }
        }

        public override bool OnStart(Servant servant)
        {
            var hasFreeHands = servant.HasFreeHands();
            if (!hasFreeHands)
            {
                // Shows a "no-hands" cloud over the servant, and the task fails.
                HintController.Show("no-hands", servant);
            }
            return hasFreeHands;
        }

        public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status)
        {
            isQueued = false;

            if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success)
            {
                servant.PickUpItem(gameObject);

                // With MultiTask the item may be queued several times, so the role's queue is
                // asked to cancel it once it is picked up.
                if (MultiTask)
                {
                    TaskQueue.GetInstance(servantRole).Cancel(this);
                }
            }
        }

        public void Consume()
        {
            var pooled = GetComponent<ObjectPool.PooledObject>();
            if (pooled)
            {
                pooled.ReturnToPool();
            } else
            {
                Destroy(gameObject);
            }
        }
    }
}
