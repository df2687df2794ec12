/*
 * Custom level goal that counts down Clean tap sequences. Init reads the event name and count from
 * the level's custom settings, or switches the object off when no event name is set. Each Clean
 * TapTapTap_OnDone lowers the counter. At zero it plays a sound and sends the event to the
 * LevelDirector's behavior tree. The goal completes only when that tree sends the same event back
 * to OnCustomEvent.
 */
using EvbeRo.Events;
using EvbeRo.Game;
using EvbeRo.State;
using EvbeRo.Utils;
using System;
using TMPro;
using UnityEngine;


namespace EvbeRo.UI.Stage
{
    public class BuildObjective : LevelObjective
    {
        string eventName;
        bool isComplete = false;

        public GameObject counter;
        public GameObject done;
 

        public int maxCount;

        int count;
        

        public override void Init(LevelInfo levelInfo)
        {
            if (levelInfo.Custom == null || String.IsNullOrEmpty(levelInfo.Custom.EventName))
            {
                gameObject.SetActive(false);
                return;
            }

            eventName = levelInfo.Custom.EventName;
            maxCount = levelInfo.Custom.Count;
            // count starts at the target and counts down; for example, a count of 3 needs three
            // Clean events before the event is sent.
            count = levelInfo.Custom.Count;
            counter.GetComponentInChildren<TMP_Text>().text =   count.ToString();
            gameObject.SetActive(true);
            
            EventManager.Subscribe<TapTapTap_OnDone>(this, OnTapTapTapDone);

            LevelDirector.Instance.GetComponent<BehaviorDesigner.Runtime.Behavior>()
                .RegisterEvent(eventName, OnCustomEvent);
        }

        public override bool IsComplete()
        {
            return isComplete;
        }

        public override void Reset()
        {
            isComplete = false;
        }

        void OnDisable()
        {
            // Any exception from the lookup or the unregister call is logged as a warning instead
            // of propagating; this includes eventName still being null because Init returned
            // early.
            try
            {
                LevelDirector.Instance.GetComponent<BehaviorDesigner.Runtime.Behavior>()
                    .UnregisterEvent(eventName, OnCustomEvent);

            }
            catch (Exception ex)
            {
                Debug.LogWarningFormat("Error LevelObjectiveCustomEvents.OnDisable(): {0}", ex.Message);
            }
        }

        void OnCustomEvent()
        {
            done.SetActive(true);
            counter.SetActive(false);
            isComplete = true;
            OnObjectiveUpdate.Invoke();
        }

        void Start()
        {
            done.SetActive(false);
            counter.SetActive(true);
            counter.GetComponentInChildren<TMP_Text>().text = count.ToString();
        }

        private void OnTapTapTapDone(TapTapTap_OnDone e)
        {
            if (e.Type == TapTapTapType.Clean)
            {
                count--;
                // The event is sent when the count reaches exactly zero.
                if(count == 0)
                {
                    Sound.Play(AudioEvent.ObjectiveComplete);
                    LevelDirector.Instance.GetComponent<BehaviorDesigner.Runtime.Behavior>()
                        .SendEvent(eventName);
                }
                counter.GetComponentInChildren<TMP_Text>().text = count.ToString();
            }
        }
    }
}
