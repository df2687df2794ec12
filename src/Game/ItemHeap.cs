/*
 * Keeps a heap whose stock is the number of active objects in items, and gives a servant a pooled
 * itemType object for each unit taken. The Count getter counts the active flags. The setter turns
 * on the first value objects and raises the change events. TakeOne, SetCount and ChangeCountBy all
 * go through Count. An interaction starts only when there is stock and the servant has a free
 * hand, and on success OnEnd puts the object from TakeOne into the servant's hand.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game {
	public class ItemHeap : Interactable {
		public GameObject[] items;
		public ItemType itemType;
		public GameObject provider;

		private ObjectPool pool;

		public string ItemType {
			get { return itemType; }
			set { itemType = value; }
		}

		private void Awake() {
			// The pool makes the objects that are handed out; the display objects in items are
			// only switched on and off.
			pool = gameObject.AddComponent<ObjectPool>();
			pool.sample = itemType;
			pool.InstantiateSample(2);

			if (!GetComponent<Hint>()) {
				Hint.AddTo(gameObject, itemType);
			}
		}

		public int Count {
			// Example: five items with three active, set to 1. items[0] stays on, the rest turn
			// off, then onCountChanged and onCountDecreased fire. Setting the current count does
			// nothing. A negative value turns every item off without onCountEmpty, which needs
			// exactly zero.
			set {
				int count = Count;

				if (count != value) {
					for (int i = 0; i < items.Length; i++) {
						items[i].SetActive(i < value);
					}

					onCountChanged.Invoke();

					if (value > count) {
						onCountIncreased.Invoke();
					}
					if (value < count) {
						onCountDecreased.Invoke();
					}

					if (value == 0) {
						onCountEmpty.Invoke();
					}
				}
			}
			get {
				int count = 0;

				for (int i = 0; i < items.Length; i++) {
					if (items[i].activeSelf) {
						count++;
					}
				}

				return count;
			}
		}

		public int MaxCount {
			get { return items.Length; }
		}

		public GameObject TakeOne() {
			if (Count <= 0) {
				return null;
			}

			for (int i = items.Length - 1; i >= 0; i--) {
				if (items[i].activeSelf) {
					Count--;
					return pool.Get();
				}
			}

			return null;
		}

		public override bool OnStart(Servant servant) {
			if (!base.OnStart(servant)) {
				return false;
			}

			if (Count <= 0) {
				// When the heap is empty, the provider's Hint is shown to point the servant at the
				// source, and the start is refused.
				if (provider != null && provider.GetComponent<Hint>() != null) {
					provider.GetComponent<Hint>().Show(servant);
				}
				return false;
			}

			bool hasHands = servant.HasFreeHands(1);
			
			if (!hasHands) {
				HintController.Show("no-hands", servant);
			}

			return hasHands;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success) {
				servant.PickUpItem(TakeOne());
			}
		}

		public UnityEvent onCountChanged = new UnityEvent();
		public UnityEvent onCountIncreased = new UnityEvent();
		public UnityEvent onCountDecreased = new UnityEvent();
		public UnityEvent onCountEmpty = new UnityEvent();

		public void SetCount(int ItemsToProduce)
		{
			Count = ItemsToProduce;
		}

		public void ChangeCountBy(int d) {
			Count += d;
		}
	}
}
