/*
 * Shows the custom objective on the stage. It hides itself when that objective is inactive.
 * Otherwise it sets the icons, the label id and the starting count, then listens for count
 * changes. When the count reaches zero it plays the completion sound and swaps the counter for the
 * done marker.
 */
using EvbeRo.Events;
using EvbeRo.State;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EvbeRo.Utils;

namespace EvbeRo.UI.Stage
{
	public class BuildObjWidget : ObjWidget
	{
		private string eventName;

		public GameObject counter;
		public GameObject done;
		public LocaleText text;

		private void Awake()
		{
			if (!ObjectivesController.CustomObjective.IsActive)
			{
				gameObject.SetActive(false);
				return;
			}

			foreach (var icon in transform.GetComponentsInChildren<ObjectiveIcon>(true))
			{
				icon.type = ObjectivesController.CustomObjective.Type;
			}

			text.Id = "Objectives." + ObjectivesController.CustomObjective.Type;
			
			eventName = ObjectivesController.CustomObjective.EventName;
			
			counter.GetComponentInChildren<TMP_Text>().text = ObjectivesController.CustomObjective.Count.ToString();

			gameObject.SetActive(true);
			done.SetActive(false);
			counter.SetActive(true);

            // The subscription happens only for an active objective, because the inactive case
            // returns early.
            EventManager.Subscribe<Objective_OnCustomCountChange>(this, OnCustomCountChange);
		}

		private void OnDisable()
		{
		}

		private void OnCustomEvent()
		{
			done.SetActive(true);
			counter.SetActive(false);
		}

		private void OnCustomCountChange(Objective_OnCustomCountChange e)
		{
			// Zero remaining means the objective is complete. The label is still updated
			// afterwards, and includeInactive lets it find the now-hidden counter's text.
			if(e.Count == 0)
			{
				Sound.Play(AudioEvent.ObjectiveComplete);
				done.SetActive(true);
				counter.SetActive(false);
			}
			counter.GetComponentInChildren<TMP_Text>(true).text = e.Count.ToString();
		}
	}
}
