using System;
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

        protected bool isRunning;

        public virtual void TryStart()
        {
            throw new NotImplementedException();
        }

        protected IEnumerator Run()
        {
            throw new NotImplementedException();
        }
    }
}
