/*
 * Shows how many guests are still to be served. It starts from the total and, on each guests
 * objective update, recomputes the total minus those served.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EvbeRo.State;
using EvbeRo.Events;

namespace EvbeRo.UI.Stage
{
	public class GuestCounter : MonoBehaviour 
	{
        private TMP_Text progressLabel;
		
		void Awake () 
		{
			progressLabel = GetComponentInChildren<TMP_Text>() ;
			
			if (progressLabel)
			{
				progressLabel.text = ObjectivesController.GuestsObjective.TotalGuests.ToString();
			}

            EventManager.Subscribe<Objective_Update>(this, OnObjectiveUpdate);
		}

        private void OnObjectiveUpdate(Objective_Update e)
        {
            if (e.Type != ObjectiveType.Guests)
                return;

            if (progressLabel)
            {
                // With 10 total and 3 served the label reads 7. Updates of other objective types
                // are ignored above.
                progressLabel.text = (ObjectivesController.GuestsObjective.TotalGuests - ObjectivesController.GuestsObjective.GuestsServed).ToString();
            }
        }
    }
}
