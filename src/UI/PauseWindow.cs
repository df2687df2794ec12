/*
 * Pause window whose return-to-menu action opens the exit confirmation window rather than leaving
 * directly.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using EvbeRo.State;
using DG.Tweening;
using EvbeRo.Game;

namespace EvbeRo.UI
{
	public class PauseWindow : MonoBehaviour
	{
		private WindowController _controller;

		public void ReturnToMenu()
		{
			WindowManager.ShowWindow<LevelExitWindow>();
		}

		private void Awake()
		{
			_controller = this.GetComponent<WindowController>();
		}
	}
}
