/*
 * Settles a save conflict in one of two ways: download calls ResolveConflictTheirs, while keep
 * hides the window, calls ResolveConflictOurs and opens the success window.
 */
using UnityEngine;
using UnityEngine.UI;
using EvbeRo.State;
using Spine;
using DG.Tweening;

namespace EvbeRo.UI
{
	public class FacebookConflictWindow : MonoBehaviour
	{
		public Button download, keep;

		private void Start()
		{
			download.onClick.AddListener(ResolveTheirs);
			keep.onClick.AddListener(ResolveOurs);
		}

		private void ResolveTheirs()
		{
			SocialController.Instance.ResolveConflictTheirs();
		}

		private void ResolveOurs()
		{
			GetComponent<WindowController>().Hide();
			SocialController.Instance.ResolveConflictOurs();
			WindowManager.ShowWindow<FacebookSuccessSyncWindow>();
		}
	}
}
