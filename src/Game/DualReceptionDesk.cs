using System;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Takes the taps of the reception desks and queues them as its sub tasks.
    /// </summary>
    public class DualReceptionDesk : MonoBehaviour
    {
        public void EnqueueSubTask(ReceptionDesk desk)
        {
            throw new NotImplementedException();
        }
    }
}
