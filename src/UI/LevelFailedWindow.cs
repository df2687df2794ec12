/*
 * Shows why a level was failed and hides itself after DisappearTime seconds; a hide event then
 * opens the retry window. SetGoals runs once in Awake and shows one reason in a fixed priority:
 * banished, then expired, then trash, and otherwise the unmet score and build objectives. Event
 * subscriptions follow the enabled state, so OnShown starts the countdown only while the window is
 * enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EvbeRo.State;
using EvbeRo.Events;
using TMPro;

namespace EvbeRo.UI
{
	public class LevelFailedWindow : MonoBehaviour
	{
		public float DisappearTime = 3f;
		private WindowController _controller;

		public GameObject scoreObj, buildObj, noExpired, noTrash, noBanished;
		public TMP_Text text;

		private void Awake()
		{
			_controller = GetComponent<WindowController>();
			SetGoals();
		}

		private void SetGoals()
		{
			scoreObj.SetActive(false);
			buildObj.SetActive(false);
			noExpired.SetActive(false);
			noTrash.SetActive(false);
			noBanished.SetActive(false);

			// The first failed rule objective wins; with both NoBanished and NoTrash failed, only
			// the banished icon and text appear.
			if (ObjectivesController.NoBanished.IsActive && !ObjectivesController.NoBanished.IsComplete)
			{
				noBanished.SetActive(true);
				text.text = LocaleController.Instance.Trans("LevelFailedWindow.Banished");
			}
			else if (ObjectivesController.NoExpired.IsActive && !ObjectivesController.NoExpired.IsComplete)
			{
				noExpired.SetActive(true);
				text.text = LocaleController.Instance.Trans("LevelFailedWindow.Expired");
			}
			else if (ObjectivesController.NoTrash.IsActive && !ObjectivesController.NoTrash.IsComplete)
			{
				noTrash.SetActive(true);
				text.text = LocaleController.Instance.Trans("LevelFailedWindow.Trash");
			}
			else
			{
				// Score and build can both show here, each only when active and not complete.
				scoreObj.SetActive(ObjectivesController.ScoreObjective.IsActive && !ObjectivesController.ScoreObjective.IsComplete);
				buildObj.SetActive(ObjectivesController.CustomObjective.IsActive && !ObjectivesController.CustomObjective.IsComplete);
				// The type is assigned even when the build icon stays hidden.
				buildObj.GetComponent<ObjectiveIcon>().type = ObjectivesController.CustomObjective.Type;
				text.text = LocaleController.Instance.Trans("LevelFailedWindow.LikesOrBuild");
			}
		}

		private void OnEnable()
		{
			EventManager.Subscribe<Window_Hide>(this, OnHide);
			EventManager.Subscribe<Window_Show>(this, OnShown);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<Window_Hide>(OnHide);
			EventManager.Unsubscribe<Window_Show>(OnShown);
		}

		private void OnShown(Window_Show e)
		{
			StartCoroutine(Wait());
		}

		private void OnHide(Window_Hide e)
		{
			WindowManager.ShowWindow<RetryLevelWindow>();
		}

		private IEnumerator Wait()
		{
			// A real-time wait, so the countdown runs regardless of Time.timeScale.
			yield return new WaitForSecondsRealtime(this.DisappearTime);
			_controller.Hide();
		}
	}
}
