/*
 * Serves the first guest in the queue whose order is SERVABLE. Orders that are not a MoveInOrder,
 * or that have moveOut set, finish at once with a payment sound. Move-ins need a suite with no
 * owner that is clean, picked by the player through Selector objects when ManualRoomSelection is
 * set, or at random otherwise. OnStart picks the guest and subscribes to its order updates.
 * OnUpdate waits for or makes the choice and calls TryMoveIn, and OnEnd reports the outcome to the
 * guest, unlocks the next one and removes listeners and selectors.
 */
using System;
using EvbeRo.Game.Routines;
using System.Collections.Generic;
using EvbeRo.Utils;
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game {
	public class ReceptionDesk : Interactable {
		public Transform guestPoint;
		public Transform servantPoint;
		public Transform leavePoint;
		public RoomBase room;
		public static BarkBubble bark;
		
		public static bool ManualRoomSelection = true;
		
		private Suite moveInTo;
		private bool moveOut;
		private MoveInOrder order;

		public GuestQueue queue;
		private Guest currentGuest;

		private bool guestExpired = false;
		
		public void Awake() {
			if (!queue) {
				queue = GetComponent<GuestQueue>();
			}
		}
		
		private void OnOrderUpdate(Order order)
		{
			// Only expiry of the guest being served sets the flag, which makes the next OnUpdate
			// fail.
			if (currentGuest == order.guest && order.state == Order.State.EXPIRED)
			{
				guestExpired = true;
			}
		}
		
		public override bool OnStart(Servant servant) {
			// Cleared first, before any early return, so no flag from an earlier guest survives
			// into this session.
			guestExpired = false;
			
			if (!base.OnStart(servant)) {
				return false;
			}

			// A choice left from a previous session is dropped; OnUpdate waits until a selector
			// sets it again.
			moveInTo = null;

			currentGuest = queue.FindFirst(g => g.order != null && g.order.state == Order.State.SERVABLE);

			if (!currentGuest) {
				currentGuest = null;
				return false;
			}
			
			currentGuest.OnOrderUpdate.AddListener(OnOrderUpdate);

			order = currentGuest ? currentGuest.order as MoveInOrder : null;
			// A guest without a MoveInOrder is treated as moving out.
			moveOut = order != null ? order.moveOut : true;

			if (ManualRoomSelection && !moveOut) {
				// While selection is open, suite changes update which selectors can be chosen.
				LevelController.Instance.OnSuitesChanged.AddListener(OnSuitesChanged);
				
				if (!EnableSelection()) {
					HintController.Show("no-rooms", servant);
					return false;
				}
			}

			return true;
		}

		public override BehaviorDesigner.Runtime.Tasks.TaskStatus OnUpdate(Servant servant) {
			if (guestExpired)
			{
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
			}
			
			if (moveOut) {
				Sound.Play(AudioEvent.ReceptionPayment);
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
			}

			if (ManualRoomSelection) {
				if (moveInTo) {
					if (!order.TryMoveIn(moveInTo)) {
						return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
					}
					return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
				}
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Running;
			}
			
			var suites = GetAvailableSuites();
			
			if (suites.Count > 0) {
				// The int Random.Range excludes its upper bound, so any index from 0 to Count - 1
				// can be picked.
				moveInTo = suites[UnityEngine.Random.Range(0, suites.Count)];

				if (!order.TryMoveIn(moveInTo)) {
					return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
				}
				return BehaviorDesigner.Runtime.Tasks.TaskStatus.Success;
			}

			return BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure;
		}

		public override void OnEnd(Servant servant, BehaviorDesigner.Runtime.Tasks.TaskStatus status) {
			if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Success) {
				// moveInTo is null for move-outs, so the event then carries null.
				currentGuest.RoutineBehavior.SendEvent<object>("suite-ready", moveInTo ? moveInTo.gameObject : null);

				var next_guest = queue.FindFirst(c => c != currentGuest && c.order != null && c.order.state == Order.State.SERVABLE);
				if (next_guest)
				{
					// Clears IsLocked on the next servable guest's order, skipping the current
					// guest.
					next_guest.GetComponent<Guest>().order.IsLocked = false;
				}
			} else if (status == BehaviorDesigner.Runtime.Tasks.TaskStatus.Failure) {
				// A failure on an order that is still SERVABLE makes the guest angry; an expired
				// order does not.
				if (currentGuest && currentGuest.order.state == Order.State.SERVABLE) {
					currentGuest.RoutineBehavior.SendEvent("get-angry");
				}
			}

			if (ManualRoomSelection && !moveOut && currentGuest) {
				// Hides every suite selector, including ones that EnableSelection left
				// unselectable.
				foreach (var suite in FindObjectsOfType<Suite>()) {
					suite.GetComponentInChildren<Selector>(true).gameObject.SetActive(false);
				}

				LevelController.Instance.OnSuitesChanged.RemoveListener(OnSuitesChanged);
			}

			if (currentGuest)
			{
				currentGuest.OnOrderUpdate.RemoveListener(OnOrderUpdate);
			}
			
			base.OnEnd(servant, status);
		}

		protected void OnSuitesChanged(Suite suite) {
			if (suite) {
				suite.selector.IsSelectable = !suite.Owner && suite.IsClean();
			}
		}
		
		protected bool EnableSelection() {
			var suites = FindObjectsOfType<Suite>();
			bool anyFree = false;
			
			foreach (var suite in suites) {
				var s = suite;
				var selector = s.selector;

				// A suite is selectable only when it has no owner and is clean; each selector's
				// callback records its own suite as the choice.
				anyFree |= selector.IsSelectable = !s.Owner && s.IsClean();
				
				selector.onSelected = () => moveInTo = s;
			}

			foreach (var suite in suites) {
				// Selectors are shown only when at least one suite is free; then all of them are
				// shown, selectable or not.
				if (anyFree) {
					suite.selector.gameObject.SetActive(true);
				}
			}

			return anyFree;
		}

		protected List<Suite> GetAvailableSuites() {
			var suites = FindObjectsOfType<Suite>();
			var result = new List<Suite>();
			
			foreach (var suite in suites) {
				if (!suite.owner && suite.IsClean()) {
					result.Add(suite);
				}
			}

			return result;
		}

		public override bool IsInstant() {
			// With manual selection the desk waits for a click, so it is never instant.
			return base.IsInstant() && !ManualRoomSelection;
		}
		
		public override void OnMouseDown()
		{
			// A click does not start this desk directly; it is queued on the DualReceptionDesk in
			// the scene.
			FindObjectOfType<DualReceptionDesk>().EnqueueSubTask(this);
		}

		

		protected void KekBark(bool en)
		{
			// The bubble is static, so all desks share one. It is created only when none exists
			// and hidden only when one does.
			if (!bark && en)
			{
				bark = MonobehSingleton<BarkController>.Instance.Play(Servant.GetServant(Servant.Role.Hostess).bubblePin, "ДРАТУТИ", false, false);
			}
			else if (bark && !en)
			{
				bark.Hide();
				bark = null;
			}
		}
	}
}
