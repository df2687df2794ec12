/*
 * Base for things a servant can be sent to use: Invoke puts it on the task queue for its servant
 * role, and subclasses override the OnStart, OnUpdate and OnEnd steps, whose defaults start,
 * succeed at once and clear the queued flag.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    public class Interactable : MonoBehaviour
    {
        /// <summary>
        /// Static switches shared by every interactable; TargetedCancel lets a second click cancel
        /// a queued task, and MultiTask makes a second click queue the same interactable again
        /// instead.
        /// </summary>
        public static bool TargetedCancel = true;
        public static bool MultiTask = true;

        public bool isQueued = false;
        public Servant.Role servantRole;     
        public Transform markerTransform;

        public virtual void OnMouseDown()
        {
            Invoke();
        }

        public void Invoke()
        {
            if (!LevelController.Instance.IsPlaying)
            {
                return;
            }

            if (isQueued && !MultiTask)
            {
                if (TargetedCancel && TaskQueue.GetInstance(servantRole).Cancel(this))
                {
                    isQueued = false;
                }
                return;
            }

            if (TaskQueue.GetInstance(servantRole).Enqueue(this))
            {
                isQueued = true;
            }
        }

        public void OnDisable()
        {
            // With MultiTask on, entries may exist even when isQueued is false, so the queue is
            // asked to cancel either way.
            if (isQueued || MultiTask)
            {
                var queue = TaskQueue.GetInstance(servantRole);
                if (queue)
                {
                    if (isQueued || MultiTask)
                    {
                        queue.Cancel(this, true);
                    }
                }
            }
        }

        public virtual bool OnStart(Servant servant)
        {
            return true;
        }

        public virtual TaskStatus OnUpdate(Servant servant)
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd(Servant servant, TaskStatus status)
        {
            isQueued = false;
        }

        public virtual bool IsInstant()
        {
            return true;
        }
    }
}
