using System.Collections;
using UnityEngine;

namespace EvbeRo.Game
{
    /// <summary>
    /// Fills its target heap over time while running.
    /// </summary>
    public class AutoProducer : MonoBehaviour
    {
        public ItemHeap targetHeap;
        public float produceTime = 1;

        protected bool isRunning;

        void Update()
        {
            if (!isRunning)
                TryStart();
        }

        /// <summary>
        /// Starts a run when idle and the heap has room.
        /// </summary>
        public virtual void TryStart()
        {
            if (!isRunning && targetHeap.Count < targetHeap.MaxCount)
            {
                isRunning = true;
                StartCoroutine(Run());
            }
        }

        /// <summary>
        /// A run adds one item every produceTime until the heap is full.
        /// </summary>
        protected IEnumerator Run()
        {
            while (targetHeap.Count < targetHeap.MaxCount)
            {
                yield return new WaitForSeconds(produceTime);
                targetHeap.ChangeCountBy(1);
            }
            isRunning = false;
        }
    }
}
