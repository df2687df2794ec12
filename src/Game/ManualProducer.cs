/*
 * Lets a servant run a timed job that ends by putting one pooled result item into their hand and
 * raising onDone.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

using Behavior = BehaviorDesigner.Runtime.Behavior;
using Object = UnityEngine.Object;

namespace EvbeRo.Game {
	[SelectionBase]
	public class ManualProducer : TimedInteractable {
		public ItemType result;
		public int poolSize = 2;
		public UnityEvent onDone;

		private ObjectPool pool;

		private void Awake() {
			pool = gameObject.AddComponent<ObjectPool>();
			pool.sample = result;
			pool.InstantiateSample(poolSize);

			if (!GetComponent<Hint>()) {
				Hint.AddTo(gameObject, result);
			}
		}

		public override bool OnStart(Servant servant) {

			// The free-hand check comes before base.OnStart, so a servant with full hands gets the
			// hint and the base start never runs.
			if (!servant.HasFreeHands(1))
			{
				HintController.Show("no-hands", servant);
				return false;
			}

			if (!base.OnStart(servant))
			{
				return false;
			}
			return true;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			// Base cleanup runs first; the item is handed over only on success.
			base.OnEnd(servant, status);
			
			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success) {
				servant.PickUpItem(pool.Get());
				onDone.Invoke();
			}
		}
	}
}
