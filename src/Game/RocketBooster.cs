/*
 * The static Use renews every guest order that is currently servable and makes those guests show a
 * happy emote. It then fires onRocket on every RocketBooster in the scene.
 */
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game
{
	public class RocketBooster : MonoBehaviour
	{
		public UnityEvent onRocket;

		// renews servable orders and invokes onRocket
		public static void Use()
		{
			foreach(var guest in FindObjectsOfType<Guest>())
			{
				// Guests without an order are skipped.
				if (guest.order != null && guest.order.state == Order.State.SERVABLE)
				{
					guest.order.Renew();
					guest.PlayEmote(Character.Emote.Happy);
				}
			}
			foreach (var rocketObj in FindObjectsOfType<RocketBooster>())
			{
				rocketObj.onRocket.Invoke();
			}
		}
	}
}
