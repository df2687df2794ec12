/*
 * Constraint with no event subscription of its own; something outside must call Failed to mark a
 * trash violation.
 */
using EvbeRo.Events;

namespace EvbeRo.State.Objectives
{
    public class INoTrashObjective : ILevelConstraint
    {
        bool isActive;

        public override ObjectiveType Type
        {
            get { return ObjectiveType.NoTrash; }
        }

        public INoTrashObjective(LevelInfo info)
        {
            if (info == null)
                return;

            isActive = info.NoTrash;
        }

        public void Failed()
        {
            // The setter fires Objective_Update only on the first failure.
            IsFailed = true;
        }

        public override bool IsActive
        {
            get { return isActive; }
        }
    }
}
