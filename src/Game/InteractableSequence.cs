/*
 * Composite interactable that runs its children one at a time, priorityChoice in slot 0 and then
 * the options, and turns their results into one status. Each OnUpdate advances at most one entry
 * and returns Running, the final status being decided on the call after the last entry; the
 * execute mode can stop early and the success mode decides how recorded statuses combine. There is
 * no OnEnd override, so a child still running when the sequence ends is not sent OnEnd.
 */
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    public class InteractableSequence : Interactable
    {
        public enum ExecuteMode
        {
            All, UntilFirstSuccess, UntilFirstFailure
        }

        public enum SuccessMode
        {
            Always, OnAnySuccess, OnAllSuccess, AlwaysFailure
        }

        protected struct InteractableNode
        {
            public Interactable interactable;
            public TaskStatus status;
        }

        public ExecuteMode executeMode;
        public SuccessMode successMode;
        public Interactable[] options;
        public Interactable priorityChoice;

        protected InteractableNode[] list;

        protected int index;
        
        public void Awake()
        {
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
            // Starting always succeeds; the first child is started on the next update.
            index = 0;
            return true;
        }

        public override TaskStatus OnUpdate(Servant servant)
        {
            if (index >= list.Length)
            {
                if (successMode == SuccessMode.Always)
                {
                    return TaskStatus.Success;
                }
                if (successMode == SuccessMode.AlwaysFailure)
                {
                    return TaskStatus.Failure;
                }

                // Skipped entries keep Inactive, which counts as not failed for OnAllSuccess and
                // as not succeeded for OnAnySuccess.
                var succeeds = successMode == SuccessMode.OnAllSuccess;
                for (int i = 0; i < list.Length; i++)
                {
                    if (successMode == SuccessMode.OnAllSuccess)
                    {
                        succeeds &= list[i].status != TaskStatus.Failure;
                    }
                    else if (successMode == SuccessMode.OnAnySuccess)
                    {
                        succeeds |= list[i].status == TaskStatus.Success;
                    }
                }
                // With OnAllSuccess, statuses Success and Inactive give Success; with
                // OnAnySuccess, every entry skipped gives Failure.
                if (!succeeds)
                {
                    return TaskStatus.Failure;
                }
                return TaskStatus.Success;
            }

            if (list[index].status == TaskStatus.Inactive)
            {
                if (list[index].interactable && list[index].interactable.isActiveAndEnabled)
                {
                    // A failed start is recorded as Failure and falls through to the finished
                    // branch below, so the child still gets OnEnd.
                    list[index].status = list[index].interactable.OnStart(servant) ? TaskStatus.Running : TaskStatus.Failure;
                }
                else
                {
                    // A null or inactive entry costs one update: with priorityChoice unset and two
                    // instant options, the calls skip slot 0, finish the first option, finish the
                    // second, then return the result.
                    index++;
                    return TaskStatus.Running;
                }
            } 

            if (list[index].status == TaskStatus.Running)
            {
                list[index].status = list[index].interactable.OnUpdate(servant);
            }

            if (list[index].status == TaskStatus.Success || list[index].status == TaskStatus.Failure)
            {
                // Each finished entry gets OnEnd, and the result is decided on the following call.
                // The stop-early modes skip the remaining entries after their first such result.
                list[index].interactable.OnEnd(servant, list[index].status);
                if ((executeMode == ExecuteMode.UntilFirstSuccess && list[index].status == TaskStatus.Success)
                    || (executeMode == ExecuteMode.UntilFirstFailure && list[index].status == TaskStatus.Failure))
                {
                    // Jumping to the end leaves the remaining entries Inactive.
                    index = list.Length;
                }
                else
                {
                    index++;
                }
                return TaskStatus.Running;
            }

            return TaskStatus.Running;
        }
    }
}
