/*
 * Holds a fuel amount; every write through Value pushes it to an optional progress bar and
 * switches each threshold object on once the amount reaches its threshold.
 */
using UnityEngine;
using System;

namespace EvbeRo.Game
{
    public class FuelTank : MonoBehaviour
    {
        public float value;
        public SpriteBar bar;

        [Serializable]
        public struct ThresholdObject
        {
            public GameObject Object;
            public float threshold;
        }

        public ThresholdObject[] thresholds;

        public float Value
        {
            get => value;
            set
            {
                this.value = value;
                if (bar) bar.Progress = value;
                // For thresholds 0.25 and 0.5, a value of 0.3 shows the first object and hides the
                // second.
                for (var i = 0; i < thresholds.Length; i++)
                {
                    thresholds[i].Object.SetActive(
                        thresholds[i].threshold <= value);
                }
            }
        }

        public bool Consume(float amount)
        {
            // Only an already empty tank refuses; otherwise the whole amount is subtracted, so 0.5
            // minus 1 leaves -0.5.
            if (value <= 0)
            {
                return false;
            }

            Value -= amount;
            return true;
        }

        private void OnEnable()
        {
            Value = value;
        }

        public void AddFuel(float amount)
        {
            Value += amount;
        }
    }
}
