/*
 * After its timer, lets the player pick a fuel tank through its Selector, and fills the chosen
 * tank to 1 on success.
 */
using UnityEngine;
using Behavior = BehaviorDesigner.Runtime.Behavior;
using BehaviorDesigner.Runtime.Tasks;

namespace EvbeRo.Game {
	public class Refueller : TimedInteractable {
		private FuelTank selected;
		private bool selectionEnabled;
		
		public override bool OnStart(Servant servant) {
			selectionEnabled = false;
			selected = null;
			return base.OnStart(servant);
		}

		public override TaskStatus OnUpdate(Servant servant) {
			var status = base.OnUpdate(servant);
			// Once the base timer succeeds, every tank's selector is made selectable and shown,
			// and the task runs until a selector sets selected.
			if (status == TaskStatus.Success) {
				if (!selectionEnabled) {
					var tanks = FindObjectsOfType<FuelTank>();
					bool anyFree = false;
					
					foreach (var tank in tanks) {
						var selector = tank.GetComponentInChildren<Selector>(true);
						
						if (selector) {
							anyFree |= selector.IsSelectable = true;
							
							selector.onSelected = () => selected = tank;
							selector.gameObject.SetActive(true);
						}
					}
					
					// Fails when no tank has a Selector child.
					if (!anyFree) {
						return TaskStatus.Failure;
					}
				}

				if (!selected) {
					return TaskStatus.Running;
				}

				return TaskStatus.Success;
			}

			return status;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			if (status == TaskStatus.Success && selected) {
				selected.Value = 1f;
			}

			foreach (var tank in FindObjectsOfType<FuelTank>()) {
				// Without includeInactive this finds only the shown selectors, which are the ones
				// to hide; it runs whatever the status.
				var select = tank.GetComponentInChildren<Selector>();
				if (select) {
					select.gameObject.SetActive(false);
				}
			}
			
			base.OnEnd(servant, status);
		}

		public override bool IsInstant() {
			return false;
		}
	}
}
