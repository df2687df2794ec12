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
			if (this.pw == null)
			{
				pw = this.GetComponent<PersonWalker>();
			}
			// The current speed is saved so OnDisable can restore it; OnDisable relies on pw
			// having been set here.
			this.normalSpeed = this.pw.speed;
			this.pw.speed = this.boostedSpeed;
			// The walker's behavior tree is told to pick up the changed speed.
			this.pw.behaviorTree.SendEvent("speed-changed");
			if (this.fx)
				this.fx.SetActive(true);
		}

		public void OnDisable()
		{
			this.pw.speed = this.normalSpeed;
			this.pw.behaviorTree.SendEvent("speed-changed");
			if (this.fx)
				this.fx.SetActive(false);
		}

		public void ActivateHeels()
		{
			if (this.pw != null)
			{
				// Heels effect is shown only while the walker is moving.
				this.heelsFx.SetActive(this.pw.CurrentSpeed > 0);
			}
		}
	};
}
