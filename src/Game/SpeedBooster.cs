/*
 * While enabled, raises the walker's speed to boostedSpeed and shows fx. On disable it restores
 * the speed saved at enable time. Each change sends speed-changed to the walker's behavior tree.
 */
using UnityEngine;

namespace EvbeRo.Game
{
	public class SpeedBooster : MonoBehaviour
	{
		public float boostedSpeed = 16f;
		public GameObject fx;
		public GameObject heelsFx;
		public float boostedInteractionTime = 0.25f;
		private float normalSpeed;
		private PersonWalker pw;

		public void OnEnable()
		{
			if (pw == null)
			{
				pw = GetComponent<PersonWalker>();
			}
			normalSpeed = pw.speed;
			pw.speed = boostedSpeed;
			pw.behaviorTree.SendEvent("speed-changed");
			if (fx)
				fx.SetActive(true);
		}

		public void OnDisable()
		{
			pw.speed = normalSpeed;
			pw.behaviorTree.SendEvent("speed-changed");
			if (fx)
				fx.SetActive(false);
		}

		public void ActivateHeels()
		{
			if (pw != null)
			{
				// The heels fx shows only while the walker is moving.
				heelsFx.SetActive(pw.CurrentSpeed > 0);
			}
		}
	};
}
