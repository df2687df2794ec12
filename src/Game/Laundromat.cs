/*
 * Runs a washing machine whose cycle is driven by a Behavior component: loading dirty laundry
 * sends it "dirty-loaded", and SpawnClean lights one clean slot and marks the machine idle. The
 * cleans objects are display slots; each pickup takes a pooled cleanLaundry object and hides one
 * lit slot. isEmpty means idle, and the animation and roomLight show while it is false. The static
 * AllowStoreClean lets a servant put clean laundry into a free slot, and OnDjinn resets the
 * machine and strips both laundry types from every servant.
 */
using System;
using DG.Tweening;
using UnityEngine;
using Random = UnityEngine.Random;

using Behavior = BehaviorDesigner.Runtime.Behavior;
using Object = UnityEngine.Object;

namespace EvbeRo.Game {
	[SelectionBase]
	public class Laundromat : TimedInteractable {
		public new Animation animation;
		public GameObject roomLight;
		public ItemType dirtyLaundry;
		public ItemType cleanLaundry;
		public bool isEmpty = true;
		public int poolSize = 2;
		public GameObject[] cleans;
		public static bool AllowStoreClean = false;
		public static bool PoopDirtyLaundry = true;

		private Behavior behavior;
		private ObjectPool pool;

		private void Awake() {
			pool = gameObject.AddComponent<ObjectPool>();
			pool.sample = cleanLaundry;
			pool.InstantiateSample(poolSize);

			if (!GetComponent<Hint>()) {
				Hint.AddTo(gameObject, cleanLaundry);
			}
		}

		private void Start() {
			behavior = GetComponent<Behavior>();
			animation.gameObject.SetActive(!isEmpty);
			// With PoopDirtyLaundry set, all clean slots start hidden, whatever the scene had.
			if (PoopDirtyLaundry) {
				foreach (var clean in cleans) {
					clean.SetActive(false);
				}
			}
		}

		public override bool OnStart(Servant servant) {
			if (!base.OnStart(servant)) {
				return false;
			}

			// has_clean is true if any slot is lit, and has_space_clean if any slot is dark; with
			// two slots and one of them lit, both are true.
			bool has_clean = false;
			bool has_space_clean = false;
			foreach (var g in cleans) {
				has_clean |= g.activeInHierarchy;
				has_space_clean |= !g.activeInHierarchy;
				
			}
			var result = ((has_clean && servant.HasFreeHands(1)) || (isEmpty && servant.HasItem(dirtyLaundry) && has_space_clean)
			|| (AllowStoreClean && has_space_clean && servant.HasItem(cleanLaundry) && isEmpty));
			// A refused servant is pointed toward dirty laundry when the machine is idle and they
			// carry none; a running machine shows the no-hands hint instead.
			if (!servant.HasItem(dirtyLaundry) && isEmpty && !result) {
				HintController.Show(dirtyLaundry, servant);
			} else if (!isEmpty && !result) {
				HintController.Show("no-hands", servant);
			}
			return result;
		}

		public void SpawnClean() {
			// Takes the first dark slot; when every slot is lit, nothing changes and isEmpty keeps
			// its value.
			var clean = Array.Find(cleans, g => !g.activeInHierarchy);
			if (clean) {
				clean.SetActive(true);
				isEmpty = true;
			}
		}
		
		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success) {
				// Dirty laundry is loaded only into a machine that was idle when the task ended.
				var dirty = servant.HasItem(dirtyLaundry) && isEmpty ? servant.UseItem(dirtyLaundry, false) : null;

				// Slots are searched in array order, so the first lit slot is the one hidden on
				// pickup.
				var clean = Array.Find(cleans, g => g.activeInHierarchy);
				var free_clean = Array.Find(cleans, g => !g.activeInHierarchy);
				if (clean && servant.HasFreeHands(1)) {
					servant.PickUpItem(pool.Get());
					clean.SetActive(false);
				} else if (AllowStoreClean && free_clean && servant.HasItem(cleanLaundry)) {
					SpawnClean();
					servant.UseItem(cleanLaundry, false);
				}
				// A pickup leaves isEmpty as it is: a running cycle goes on, and only its end in
				// SpawnClean marks the machine idle. Picking up and loading at once leaves it
				// running.
				if (dirty) {
					isEmpty = false;
					behavior.SendEvent("dirty-loaded");
				}
				// Set after the load check so the light matches the final isEmpty.
				roomLight.SetActive(!isEmpty);
			}
			
			base.OnEnd(servant, status);
		}

		public void OnDjinn() {	
			behavior.DisableBehavior();
			isEmpty = true;
			// Start is rerun while the behavior is off to restore the idle look: hidden animation
			// and, with PoopDirtyLaundry, hidden clean slots.
			Start();
			behavior.EnableBehavior();
			var servants = FindObjectsOfType<Servant>();
			foreach (var servant in servants) {
				// Each loop repeats until HasItem reports none of that type for the servant.
				while (servant.HasItem(dirtyLaundry)) {
					servant.UseItem(dirtyLaundry, false);
				}
				while (servant.HasItem(cleanLaundry)) {
					servant.UseItem(cleanLaundry, false);
				}
			}
		}
	}
}
