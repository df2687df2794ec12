/*
 * Holds at most one item GameObject at itemPosition as a slot that a servant can fill or empty.
 * Store makes the object inert by disabling its Item, BoxCollider2D and Hint, parents it in place
 * and points the keeper's own Hint at its type; Take undoes this and returns it. OnStart and OnEnd
 * choose between the two: a full keeper is emptied into a free hand, and an empty one takes the
 * first filter type the servant carries.
 */
using UnityEngine;
using UnityEngine.Events;

using Behavior = BehaviorDesigner.Runtime.Behavior;

namespace EvbeRo.Game {
	public class ItemKeeper : Interactable {
		public Transform itemPosition;
		public GameObject item;
		public ItemType[] filter;

		public UnityEvent onFilled = new UnityEvent();
		public UnityEvent onEmptied = new UnityEvent();

		private Hint hint;
		
		private void Awake() {
			if (!itemPosition) {
				itemPosition = transform;
			}
			hint = GetComponent<Hint>();
			if (!hint) {
				hint = gameObject.AddComponent<Hint>();
			}
		}

		private void OnEnable() {
			if (item) {
				var _item = item;
				// Store ignores calls while item is set, so an item assigned before enabling is
				// cleared first and then stored to get the same setup.
				item = null;

				Store(_item);
			} else {
				hint.enabled = false;
			}
		}

		public void Store(ItemType itemType) {
			if (!item) {
				Store((GameObject)itemType);
			}
		}

		public void Store(GameObject go) {
			// Does nothing when the keeper is already full or go is missing, so a held item is
			// never replaced.
			if (item || !go) {
				return;
			}

			var i = go.GetComponent<Item>();
			if (i) {
				i.enabled = false;
			}
			var c = go.GetComponent<BoxCollider2D>();
			if (c) {
				c.enabled = false;
			}
			var h = go.GetComponent<Hint>();
			if (h) {
				h.enabled = false;
			}
			
			item = go;
			
			go.transform.parent = itemPosition;
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;

			hint.enabled = true;
			// An object without an Item component leaves the hint text empty.
			hint.hint = i ? (string)i.type : "";

			onFilled.Invoke();
		}

		public GameObject Take() {
			if (!item) {
				return null;
			}

			var g = item;
			
			var i = g.GetComponent<Item>();
			if (i) {
				i.enabled = true;
			}
			var c = g.GetComponent<BoxCollider2D>();
			if (c) {
				c.enabled = true;
			}
			var h = g.GetComponent<Hint>();
			if (h) {
				h.enabled = true;
			}
			
			item = null;
			hint.enabled = false;

			onEmptied.Invoke();

			return g;
		}

		public override bool OnStart(Servant servant) {
			if (!base.OnStart(servant)) {
				return false;
			}

			if (item) {
				if (!servant.HasFreeHands(1)) {
					HintController.Show("no-hands", servant);
					return false;
				}
				return true;
			}

			// With an empty filter, an empty keeper accepts nothing.
			for (var i = 0; i < filter.Length; i++) {
				if (servant.HasItem(filter[i])) {
					return true;
				}
			}

			return false;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			base.OnEnd(servant, status);
			
			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success) {
				if (item && servant.HasFreeHands(1)) {
					servant.PickUpItem(Take());

				} else if (!item) {
					for (var i = 0; i < filter.Length; i++) {
						if (servant.HasItem(filter[i])) {
							// This local item shadows the field; only the first filter type that
							// yields an item is stored, then the method returns.
							var item = servant.UseItem(filter[i], true);
							if (item) {
								Store(item.gameObject);
								return;
							}
						}
					}
				}
			}
		}
	}
}
