/*
 * Defines SuiteType, a string key that converts to the suite prefab registered under that key in
 * HotelConfig, and Suite, the room component. Setting Suite.Owner notifies the level controller,
 * switches the vacant and occupied visuals and opens the door only when the suite is vacant. Start
 * runs that setter once so the visuals match the serialized owner. Cleanliness and laundry are
 * shown by activating their station objects.
 */
using EvbeRo.UI.Stage;
using UnityEngine;
using UnityEngine.Events;

namespace EvbeRo.Game
{
	[System.Serializable]
	public struct SuiteType
	{
		public string key;

		public static bool operator ==(SuiteType it1, SuiteType it2) => it1.key == it2.key;
		public static bool operator !=(SuiteType it1, SuiteType it2) => it1.key != it2.key;

		public override bool Equals(object obj)
		{
			return obj is SuiteType && key == ((SuiteType)obj).key;
		}

		public override int GetHashCode()
		{
			// A null key hashes to 0, so two default values agree in both hash and equality.
			return (key == null ? 0 : key.GetHashCode());
		}

		public static implicit operator GameObject(SuiteType suiteType)
		{
			// A missing config or an unknown key gives null.
			if (!HotelConfig.Instance || !HotelConfig.Instance.suiteTypes.ContainsKey(suiteType.key))
				return null;
			return HotelConfig.Instance.suiteTypes[suiteType.key];
		}
	}

	public class Suite : MonoBehaviour
	{
		public SuiteType type;
		public Guest owner;
		public Waypoint servantPoint;
		public Waypoint guestPoint;
		public GameObject door;
		public GameObject vacant;
		public GameObject occupied;
		public ItemConsumer cleanStation;
		public ManualProducer crappedLaundry;
		public Selector selector;

		public Guest Owner
		{
			get => owner;
			set
			{
				owner = value;
				CommonStarter<LevelController>.Instance.OnSuitesChanged.Invoke(this);
				if (vacant)
					vacant.SetActive(owner == null);
				if (occupied)
					occupied.SetActive(owner != null);
				DoorOpen = owner == null;
			}
		}

		public bool DoorOpen
		{
			// A missing door counts as open; the door object is active while closed.
			get => !door || !door.activeSelf;
			set
			{
				if (door)
					door.SetActive(!value);
			}
		}

		private void Start()
		{
			Owner = owner;
		}

		public bool IsClean()
		{
			// A suite without a clean station is always clean; otherwise it is dirty while the
			// station is active.
			if (!cleanStation)
				return true;
			return !cleanStation.gameObject.activeSelf;
		}

		public void MakeDirty()
		{
			if (cleanStation)
				cleanStation.gameObject.SetActive(true);
		}

		public void SpawnDirtyLaundry()
		{
			if (crappedLaundry)
				crappedLaundry.gameObject.SetActive(true);
		}
	}
}
