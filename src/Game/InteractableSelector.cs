/*
 * Composite interactable that starts child interactables according to a mode and reports their
 * combined result. Slot 0 of its list holds priorityChoice and the remaining slots hold options in
 * order; null or inactive entries are skipped. OnStart decides which children start, OnUpdate
 * advances only the running ones, and OnEnd forwards the end only to children that finished.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    /// <summary>
    /// Returns Running if any interactables are running; returns Failure if all of the interactables return Failure; otherwise returns Success. 
    /// </summary>
    public class InteractableSelector : Interactable
    {
        public enum Mode
        {
            /// <summary>
            /// FirstActive starts only the first usable entry; StartUntilFirstSuccess starts
            /// entries in order until one starts; StartAll tries every usable entry.
            /// </summary>
            FirstActive, StartUntilFirstSuccess, StartAll
        }

        protected struct InteractableNode
        {
            public Interactable interactable;
            public TaskStatus status;
        }

        public Mode mode;
        public Interactable[] options;
        public Interactable priorityChoice;
        protected InteractableNode[] list;

        public void Awake()
        {
            // One extra slot for priorityChoice, so with three options the list has four entries.
            list = new InteractableNode[options.Length + 1];
            ClearList();
        }

        protected void ClearList()
        {
            list[0].status = TaskStatus.Inactive;
            list[0].interactable = priorityChoice;

            for (int i = 1; i < list.Length; i++)
            {
                list[i].status = TaskStatus.Inactive;
                list[i].interactable = options[i - 1];
            }
        }

        public override bool OnStart(Servant servant)
        {
            ClearList();

            switch (mode)
            {
                case Mode.FirstActive:
                    for (int i = 0; i < list.Length; i++)
                    {
                        if (list[i].interactable && list[i].interactable.isActiveAndEnabled)
                        {
                            var res = list[i].interactable.OnStart(servant);
                            list[i].status = res ? TaskStatus.Running : TaskStatus.Failure;
                            // The first usable entry decides the outcome even if its start fails;
                            // later entries are not tried.
                            return res;
                        }
                    }
                    return false;
                case Mode.StartUntilFirstSuccess:
                    {
                        var start = false;
                        for (int i = 0; i < list.Length; i++)
                        {
                            if (list[i].interactable && list[i].interactable.isActiveAndEnabled)
                            {
                                var res = list[i].interactable.OnStart(servant);
                                list[i].status = res ? TaskStatus.Running : TaskStatus.Failure;
                                start |= res;
                            }
                            // Entries before the first successful start stay marked Failure, and
                            // entries after it stay Inactive.
                            if (start) return true;
                        }
                    }
                    return false;
                case Mode.StartAll:
                    {
                        bool success = false;
                        for (int i = 0; i < list.Length; i++)
                        {
                            if (list[i].interactable && list[i].interactable.isActiveAndEnabled)
                            {
                                var res = list[i].interactable.OnStart(servant);
                                list[i].status = res ? TaskStatus.Running : TaskStatus.Failure;
                                success |= res;
                            }
                        }
                        return success;
                    }
            }

            return false;
        }

        public override TaskStatus OnUpdate(Servant servant)
        {
            var anyRunning = false;
            var anySuccess = false;

            for (int i = 0; i < list.Length; i++)
            {
                // Inactive entries, which never started, are skipped and count as neither running
                // nor successful.
                if (list[i].status == TaskStatus.Running)
                {
                    list[i].status = list[i].interactable.OnUpdate(servant);
                }
                anyRunning |= list[i].status == TaskStatus.Running;
                anySuccess |= list[i].status == TaskStatus.Success;
            }

            if (!anyRunning)
            {
                // One child Success and one Failure gives Success; two Failures, or nothing
                // started at all, give Failure.
                return anySuccess ? TaskStatus.Success : TaskStatus.Failure;
            }

            return TaskStatus.Running;
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            for (int i = 0; i < list.Length; i++)
            {
                // Children that failed to start are marked Failure and so receive OnEnd too;
                // children still Running or never started get none.
                if (list[i].status == TaskStatus.Success || list[i].status == TaskStatus.Failure)
                {
                    list[i].interactable.OnEnd(servant, list[i].status);
                }
            }

            // Clears the flag directly, as the base OnEnd would.
            isQueued = false;
        }
    }
}
