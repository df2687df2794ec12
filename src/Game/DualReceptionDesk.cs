using System.Collections.Generic;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    /// <summary>
    /// Takes the taps of the reception desks and queues them as its sub tasks: the hostess serves
    /// the tapped desks from here, in tap order.
    /// </summary>
    public class DualReceptionDesk : Interactable
    {
        readonly Queue<ReceptionDesk> subTasks = new Queue<ReceptionDesk>();
        ReceptionDesk desk;

        public void EnqueueSubTask(ReceptionDesk desk)
        {
            if (LevelController.Instance.IsPlaying && TaskQueue.GetInstance(servantRole).Enqueue(this))
            {
                isQueued = true;
                subTasks.Enqueue(desk);
            }
        }

        public override bool OnStart(Servant servant)
        {
            desk = subTasks.Dequeue();
            return desk.OnStart(servant);
        }

        public override TaskStatus OnUpdate(Servant servant)
        {
            return desk.OnUpdate(servant);
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            desk.OnEnd(servant, status);
            base.OnEnd(servant, status);
        }

        public override bool IsInstant()
        {
            return desk.IsInstant();
        }
    }
}
