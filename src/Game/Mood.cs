/*
 * Tracks a guest's happiness score from the guest's order events and shows the happy or angry
 * object while the score is past their thresholds. Each setting comes from the local settings when
 * overrideSettings is set, and from the level's mood settings otherwise. Awake finds the level and
 * subscribes to the parent Guest's events; Start then sets the initial score through the property,
 * which also sets the flags and indicators.
 */
using UnityEngine;

namespace EvbeRo.Game
{
    public class Mood : MonoBehaviour
    {
        [System.Serializable]
        public struct Settings {
            public float initialScore;
            public float fastScore;
            public float mediumScore;
            public float slowScore;
            public float expiredScore;
            public bool instantDecay;
            public float happyThreshold;
            public float angryThreshold;
            public int happyBonus;
        }
        protected float happiness;
        public bool isHappy = false;
        public bool isAngry = false;
        public GameObject happy;
        public GameObject angry;
        public bool overrideSettings;
        public Settings settings;
        Guest guest;
        LevelController level;

        public float Happiness
        {
            get
            {
                return happiness;
            }
            set
            {
                happiness = value;
                // Both flags are recomputed on every assignment, including each +=, and the
                // thresholds are inclusive: with happyThreshold 10, a score of exactly 10 is
                // happy.
                isHappy = happiness >= (overrideSettings ? settings.happyThreshold : level.moodSettings.happyThreshold);
                isAngry = happiness <= (overrideSettings ? settings.angryThreshold : level.moodSettings.angryThreshold);
                if (happy != null)
                    happy.SetActive(isHappy);
                if (angry != null)
                    angry.SetActive(isAngry);
            }
        }

        public int HappyBonus
        {
            get
            {
                return overrideSettings ? settings.happyBonus : level.moodSettings.happyBonus;
            }
        }

        void Awake()
        {
            level = FindObjectOfType<LevelController>();
            guest = GetComponentInParent<Guest>();
            guest.OnOrderUpdate.AddListener(OnOrderUpdate);
            guest.OnOrderDecay.AddListener(OnOrderDecay);
        }

        /// <summary>
        /// Completed orders score by speed; with instantDecay on, medium and slow scores come from
        /// OnOrderDecay instead, so only fast completions add here.
        /// </summary>
        public void OnOrderUpdate(Order order)
        {
            if (order.state == Order.State.COMPLETE)
            {
                if (order.speed == Order.Speed.FAST)
                {
                    Happiness += overrideSettings ? settings.fastScore : level.moodSettings.fastScore;
                }
                else if (!(overrideSettings ? settings.instantDecay : level.moodSettings.instantDecay))
                {
                    if (order.speed == Order.Speed.MEDIUM)
                    {
                        Happiness += overrideSettings ? settings.mediumScore : level.moodSettings.mediumScore;
                    }
                    else if (order.speed == Order.Speed.SLOW)
                    {
                        Happiness += overrideSettings ? settings.slowScore : level.moodSettings.slowScore;
                    }
                }
            }
            else if (order.state == Order.State.EXPIRED)
            {
                // An expired order adds expiredScore whatever its speed.
                Happiness += overrideSettings ? settings.expiredScore : level.moodSettings.expiredScore;
            }
        }

        public void OnOrderDecay(Order order)
        {
            // Does nothing unless instantDecay is on, and fast orders add nothing here.
            if (overrideSettings ? settings.instantDecay : level.moodSettings.instantDecay)
            {
                if (order.speed == Order.Speed.MEDIUM)
                {
                    Happiness += overrideSettings ? settings.mediumScore : level.moodSettings.mediumScore;
                }
                else if (order.speed == Order.Speed.SLOW)
                {
                    Happiness += overrideSettings ? settings.slowScore : level.moodSettings.slowScore;
                }
            }
        }

        void Start()
        {
            Happiness = overrideSettings ? settings.initialScore : level.moodSettings.initialScore;
        }
    }
}
