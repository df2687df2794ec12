/*
 * Timed tasks that need the servant to hold an item of a given type, using it on success and
 * firing onDone. The notifier variant also shows a bubble over itself while some Hint of that item
 * type exists in the scene, listening for new hints when none does.
 */
using UnityEngine;
using UnityEngine.Events;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game
{
    public class ItemConsumer : TimedInteractable
    {
        public ItemType itemType;
        public UnityEvent onDone;

        public override bool OnStart(Servant servant)
        {
            if (!servant.HasItem(itemType))
            {
                // Pings objects carrying this item type's hint and shows a cloud over the servant,
                // then fails before any fuel is spent.
                HintController.Show(itemType, servant);
                return false;
            }
            return base.OnStart(servant);
        }

        public override void OnEnd(Servant servant, TaskStatus status)
        {
            // The base end runs first, refunding fuel on failure and hiding the timer.
            base.OnEnd(servant, status);
            if (status == TaskStatus.Success)
            {
                servant.UseItem(itemType);
                onDone.Invoke();
            }   
        }
    }

    public class ItemConsumerNotifier : ItemConsumer
    {
        public UnityEvent OnAvailable = new UnityEvent();
        public UnityEvent OnUnavailable = new UnityEvent();

        protected UI.GuestBubble bubble;

        public void OnEnable()
        {
            bubble = null;

            // FindObjectsOfType returns only active objects, so only items present now count.
            var hints = UnityEngine.Object.FindObjectsOfType<Hint>();
            if (System.Array.FindIndex(hints, (Hint i) => (ItemType)i.hint == itemType) >= 0)
            {
                Available();
            }
            else
            {
                HintController.Instance.OnHintAdded.AddListener(OnItemAppeared);
                OnUnavailable.Invoke();
            }
        }

        protected void OnItemAppeared(string item)
        {
            if ((ItemType)item == itemType) Available();
        }

        protected void Available()
        {
            // The bubble is cleared in OnEnable, so one is taken from the pool per enable, while
            // OnAvailable fires on every call.
            if (!bubble)
            {
                bubble = LevelController.Instance.stageUI
                    .bubbles[Servant.Role.Bellboy].Get()
                    .GetComponent<UI.GuestBubble>();
                bubble.Interactable = this;
                bubble.GetComponent<UI.CanvasPin>().pinnedTo = markerTransform ? markerTransform : transform;
                bubble.Show(itemType.Icon);
            }
            OnAvailable.Invoke();
        }

        public void OnDisable()
        {
            base.OnDisable();

            HintController.Instance.OnHintAdded.RemoveListener(OnItemAppeared);

            if (bubble)
            {
                bubble.Hide();
            }
        }
    }
}
