/*
 * Interactable whose task takes operationTime seconds, optionally paying fuel from a tank at
 * start. OnStart spends fuel and shows the servant's timer, OnUpdate counts down and fills the
 * timer mask, and OnEnd refunds the fuel on failure and hides the timer.
 */
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using EvbeRo.Utils;

namespace EvbeRo.Game
{
    public class TimedInteractable : Interactable
    {
        [System.Serializable]
        public struct FuelSource
        {
            public FuelTank source;
            public float amount;
        }

        [UnityEngine.Tooltip("Operating this interactable spends specified fuel amount")]
        public FuelSource fuelSource;

        public float operationTime = 1;

        private float t;
        private float _operationTime;

        protected GameObject timer;
        protected SpriteMask timerMask;
        bool fuelSpent;

        public override bool OnStart(Servant servant)
        {
            fuelSpent = false;
            if (fuelSource.source)
            {
                // Only an empty tank stops the start: a tank at 0.5 with amount 1 still starts and
                // drops to -0.5. The hint is shown without a character, so only pings appear.
                if (fuelSource.source.Value <= 0)
                {
                    var hint = fuelSource.source.GetComponent<Hint>();
                    if (hint)
                    {
                        HintController.Show(hint.hint);
                    }
                    return false;
                }

                fuelSource.source.Value -= fuelSource.amount;
                fuelSpent = true;
            }

            // The duration is copied at start so progress is measured against the value in force
            // when the task began.
            _operationTime = operationTime;

            t = _operationTime;
            // The mask is only looked up when t is above zero, so the progress division below
            // never runs with a zero duration.
            timerMask = null;

            if (t > 0)
            {
                timer = servant.timer;
                if (timer == null)
                {
                    var timerRoot = servant.transform.Find("timer");
                    timer = timerRoot ? timerRoot.gameObject : null;
                }

                if (timer)
                {
                    timerMask = timer.transform.GetComponentInChildren<SpriteMask>(true);
                    if (timerMask)
                    {
                        timerMask.alphaCutoff = 0;
                    }
                    timer.SetActive(true);
                }
            }
            return true;
        }

        public override TaskStatus OnUpdate(Servant servant)
        {
            t -= Time.deltaTime;

            if (timerMask)
            {
                // With operationTime 2, after 0.5 seconds t is 1.5 and the cutoff is 0.25.
                timerMask.alphaCutoff = (_operationTime - t) / _operationTime;
            }

            if (t > 0)
            {
                return TaskStatus.Running;
            }
            return TaskStatus.Success;
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            // Any other status, including Success, keeps the fuel spent.
            if (fuelSpent && status == TaskStatus.Failure) //spent, but fail - return back
            {
                fuelSource.source.Value += fuelSource.amount;
            }

            fuelSpent = false;

            if (timer)
            {
                timer.SetActive(false);
            }
            base.OnEnd(servant, status);
        }

        public override bool IsInstant()
        {
            // Zero or negative durations mark the task instant; OnUpdate then succeeds on its
            // first call.
            return operationTime <= 0;
        }
    }
}
