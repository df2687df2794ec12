/*
 * Shows a newspaper stand's stock as the first Count objects of items, refilled either by a timed
 * servant job or by taps.
 */
using UnityEngine;

using Behavior = BehaviorDesigner.Runtime.Behavior;

using EvbeRo.State;

namespace EvbeRo.Game {
	[SelectionBase]
	public class NewspaperStand : TimedInteractable {
		public GameObject empty, full;
		public GameObject[] items;
		public bool isTapTap = true;

		protected int count;

		public int Count {
			set {
				// Values are clamped, so Count + 1 on a full stand, or a negative value, stays
				// within 0..items.Length.
				count = Mathf.Clamp(value, 0, items.Length);
				
				for (int i = 0; i < items.Length; i++) {
					items[i].SetActive(i < count);
				}
			}
			get {
				return count;
			}
		}

		private void Start() {
			// Counts the active objects and reapplies the count so they form a prefix: with four
			// items and only [1] and [3] on, Count becomes 2 and [0] and [1] are shown.
			int count = 0;

			for (int i = 0; i < items.Length; i++) {
				if (items[i].activeSelf) {
					count++;
				}
			}

			Count = count;
		}

		public bool TakeOne() {
			if (Count <= 0) {
				return false;
			}

			Count--;
			return true;
		}

		public override bool OnStart(Servant servant) {
			if (!base.OnStart(servant)) {
				return false;
			}

			// Only a stand that is not full accepts the job, and success fills it completely.
			return Count < items.Length;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success) {
				Count = items.Length;
			}

			base.OnEnd(servant, status);
		}

		public void SetCount(int ItemsToProduce)
		{
			Count = ItemsToProduce;
		}

		public void OnMouseDown()
		{
			if (!LevelController.Instance.IsPlaying)
				return;

			// In tap mode a tap adds one newspaper, or fills the stand while the SuperCoon booster
			// is active; otherwise the click runs the inherited Invoke.
			if (isTapTap)
			{
				GetComponentInChildren<EnotScript>(true).Tap();

				if (StateController<BoostersController>.Instance.IsBoosterActive(BoosterName.SuperCoon))
				{
					SetCount(items.Length);
				}
				else
				{
					SetCount(Count + 1);
				}

				return;
			}

			Invoke();
		}
	}
}
