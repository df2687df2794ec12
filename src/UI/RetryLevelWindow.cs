/*
 * Shows the level's objectives and whether each was met in the retry window, and handles the retry
 * choice. RetryLevel opens the play window when lives remain, otherwise the additional window for
 * lives. Each time the window is enabled it subscribes to window-disappear events and refreshes
 * the objective widgets. When this window disappears and no retry was chosen, the game returns to
 * the menu.
 */
using EvbeRo.Events;
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.UI
{
	public class RetryLevelWindow : MonoBehaviour 
	{
		public GameObject scoreObj;
		public GameObject buildObj;
		public GameObject noExpired;
		public GameObject noTrash;
		public GameObject noBanished;
        
        private WindowController _controller;
        /// <summary>
        /// Set by RetryLevel so that OnDisappear does not send the player to the menu.
        /// </summary>
        private bool retry = false;
        
        public void RetryLevel()
        {
			// With zero lives there is no retry, so the additional window is asked to show its
			// "Live" content instead.
			if (StateController<LivesController>.Instance.Lives > 0)
			{
				retry = true;
				WindowManager.ShowWindow<PlayWindow>(null);
			}
			else
			{
				WindowManager.ShowWindow<AdditionalWindow>(w =>
				{
					w.Show("Live");
				});
			}
		}

		private void Awake()
		{
			_controller = GetComponent<WindowController>();
		}

		private void OnEnable()
		{
            EventManager.Subscribe<Window_Disappear>(this, OnDisappear);
			SetObjectives();
		}
		
		private void OnDisable()
		{
			EventManager.Unsubscribe<Window_Disappear>(OnDisappear);
		}
		
		private void OnDisappear(Window_Disappear e)
		{
			// Disappear events arrive for every window, so only this window's own controller
			// counts.
			if(e.Window == _controller && !retry)
			{
				StateController<ScenesController>.Instance.ToMenu ();
			}
		}
		
		private void SetObjectives()
		{
			if(ObjectivesController.ScoreObjective.IsActive)
			{
				scoreObj.SetActive(true);
				var toggle = scoreObj.GetComponent<ObjectiveToggle>();
				toggle.Completed = ObjectivesController.ScoreObjective.IsComplete;
				toggle.SetScore(ObjectivesController.ScoreObjective.Score, ObjectivesController.ScoreObjective.TargetScore);
			}
			else
			{
				scoreObj.SetActive(false);
			}

			if(ObjectivesController.CustomObjective.IsActive)
			{
				buildObj.GetComponent<ObjectiveIcon>().type = ObjectivesController.CustomObjective.Type;
				buildObj.GetComponent<TooltipSummoner>().localeText = "Tooltip.Goal."+ObjectivesController.CustomObjective.Type;
				buildObj.SetActive(true);
				buildObj.GetComponentInChildren<TMPro.TMP_Text>().text = ObjectivesController.CustomObjective.maxCount.ToString();
				var toggle = buildObj.GetComponent<ObjectiveToggle>();
				toggle.Completed = ObjectivesController.CustomObjective.IsComplete;
				// The score shows what is left, not what is done: with maxCount 5 and Count 2,
				// SetScore gets 3 of 5.
				toggle.SetScore(ObjectivesController.CustomObjective.maxCount - ObjectivesController.CustomObjective.Count,
				                ObjectivesController.CustomObjective.maxCount);
			}
			else
			{
				buildObj.SetActive(false);
			}

			// These three objectives only switch visibility and completion, and Completed is set
			// even while the object is hidden.
			noExpired.SetActive(ObjectivesController.NoExpired.IsActive);
			noExpired.GetComponent<ObjectiveToggle>().Completed = ObjectivesController.NoExpired.IsComplete;

			noTrash.SetActive(ObjectivesController.NoTrash.IsActive);
			noTrash.GetComponent<ObjectiveToggle>().Completed = ObjectivesController.NoTrash.IsComplete;

			noBanished.SetActive(ObjectivesController.NoBanished.IsActive);
			noBanished.GetComponent<ObjectiveToggle>().Completed = ObjectivesController.NoBanished.IsComplete;			
		}
	}
}
