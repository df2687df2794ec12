/*
 * Steps through stages on a timer. Each stage lasts its own time, activates every stage object up
 * to the current one and sets the TapTapTap cost, hiding it when the cost is zero. Reaching the
 * last stage angers every Character and blows up the ShipFloater, and Clean returns to stage 0 and
 * calls Fix.
 */
using System;
using UnityEngine;

namespace EvbeRo.Game
{
	public class Propeller : MonoBehaviour
	{
		public TapTapTap tapTapTap;

		[Serializable]
		public struct Stage
		{
			public GameObject gameObject;
			public float tapTapCost;
			public float time;
		}
		[SerializeField] public Stage[] stages;

		private float t = 0;
		private int currentStage = 0;

		// Use this for initialization
		void Start ()
		{
			SetStage(0);
		}
		
		// Update is called once per frame
		void Update ()
		{
			t += Time.deltaTime;
			if (currentStage < stages.Length - 1 && t >= stages[currentStage].time)
			{
				SetStage(currentStage + 1);
			}
		}

		protected void SetStage(int stageId)
		{
			// lastStage is worked out before clamping, so any id past the end also counts as the
			// last stage.
			bool lastStage = stageId >= stages.Length - 1;
			currentStage = Mathf.Min(stageId, stages.Length - 1);
			for (int i=0; i<stages.Length; i++)
			{
				stages[i].gameObject.SetActive(i <= currentStage);
			}

			tapTapTap.gameObject.SetActive(stages[currentStage].tapTapCost > 0f);
			tapTapTap.tapValue = stages[currentStage].tapTapCost;
			t = 0;

			if (lastStage)
			{
				foreach (Character character in GameObject.FindObjectsOfType<Character>())
				{
					character.RoutineBehavior.SendEvent("get-angry");
				}
				GameObject.FindObjectOfType<ShipFloater>().BlowUp();
			}
		}

		public void Clean()
		{
			SetStage(0);
			GameObject.FindObjectOfType<ShipFloater>().Fix();
		}
	}
}
