/*
 * Wraps AutoProducer with a budget of produceCount runs: each start that base.TryStart actually
 * makes uses one, and starts stop once the budget reaches zero.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game {
    public class LimitedAutoProducer : AutoProducer
    {
        public TimedInteractable.FuelSource fuelSource;
        public int produceCount;
        
        public int ProduceCount
        {
            get {
                return produceCount;
            }
            set {
                // Raising the budget while enabled tries a start at once; for example, going from
                // 0 to 3 starts a run and leaves 2.
                produceCount = value;
                if (enabled)
                    TryStart();
            }
        }

        public override void TryStart() {
            // A running producer starts no new run, so nothing is used.
            if (produceCount <= 0 || isRunning)
                return;
                
            base.TryStart();
            
            if (isRunning)
                --produceCount;
        }
    }
}
