/*
 * Leaves a level for the menu: it hides the window, lifts the pause held by this window, fires
 * Game_ForceEnd and loads the menu.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using EvbeRo.State;
using DG.Tweening;

namespace EvbeRo.UI
{
	public class LevelExitWindow : MonoBehaviour
	{
		private bool quitOnce = false;
		private WindowController _controller;

		public void ReturnToMenu()
		{
			if (quitOnce)
				return;
			// Set before the steps run so a second click cannot start them twice.
			quitOnce = true;
			_controller.Hide();
			PauseController.Instance.UnpauseBy(this);
			EvbeRo.Events.EventManager.Fire(new Events.Game_ForceEnd());
			ScenesController.Instance.ToMenu();
		}

		private void Awake()
		{
			_controller = GetComponent<WindowController>();
		}
	}
}
