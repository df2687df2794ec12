/*
 * Room trigger volume tied to a floor. It reports walkers entering and leaving to their
 * PersonWalker, and makes a guest play the Angry emote when entering a Suite that is not clean.
 * Curtains are optional and can be toggled.
 */
using UnityEngine;
using DG.Tweening;

namespace EvbeRo.Game
{
	public class RoomBase : MonoBehaviour
	{
		public Floor floor;
		public GameObject curtains;

		void Start()
		{
			if (floor == null){
				floor = GetComponentInParent<Floor>();
			}
		}

		void OnTriggerEnter(Collider other)
		{
			PersonWalker pw = other.GetComponent<PersonWalker>();
			if (pw != null)
			{
				Suite suite = GetComponent<Suite>();
				Guest guest = other.GetComponent<Guest>();

				if (suite && !suite.IsClean() && guest)
				{
					guest.PlayEmote(Character.Emote.Angry);
				}

				pw.OnRoomEnter(this);
			}
		}

		void OnTriggerExit(Collider other)
		{
			PersonWalker pw = other.GetComponent<PersonWalker>();
			if (pw != null)
			{
				pw.OnRoomExit(this);
			}
		}

		public void SetCurtains(bool show)
		{
			if (!curtains)
				return;
			curtains.SetActive(show);
		}
	}
}
