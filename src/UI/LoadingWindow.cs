/*
 * Full-screen loading window. Show lifts all pauses, picks one random background, stretches itself
 * over its parent and loads the scene: asynchronously when it differs from the active one, and
 * with a plain LoadScene when it reloads the current one. The progress bar follows the async
 * operation. When Unity reports a changed active scene, the bar is tweened to full over minTime,
 * then the window hides itself and fires Loading_Complete.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using EvbeRo.Events;
using EvbeRo.State;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace EvbeRo.UI
{
	public class LoadingWindow : MonoBehaviour
	{
		public Image progressBar;
		public Transform backs;
		/// <summary>
		/// Seconds taken by the final fill to 1 after the scene switch.
		/// </summary>
		private float minTime = 1f;
		private AsyncOperation operation;

		private void OnEnable()
		{
			SceneManager.activeSceneChanged += ChangedActiveScene;
		}

		private void OnDisable()
		{
			SceneManager.activeSceneChanged -= ChangedActiveScene;
		}

		public void Show(string sceneName)
		{
			PauseController.Instance.UnpauseAll();
			SelectBack();
			gameObject.SetActive(true);
			RectTransform rect = GetComponent<RectTransform>();
			rect.localScale = Vector3.one;
			// Zero offsets make the rect fill its anchors.
			rect.offsetMin = Vector2.zero;
			rect.offsetMax = Vector2.zero;
			if (SceneManager.GetActiveScene().name != sceneName)
				StartCoroutine(LoadAsync(sceneName, false));
			else
				SceneManager.LoadScene(sceneName);
		}

		private IEnumerator LoadAsync(string sceneName, bool allowActivation)
		{
			operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Single);
			// Activation starts deferred and is enabled inside the loop; Unity holds progress at
			// 0.9 while activation is off.
			operation.allowSceneActivation = allowActivation;
			while (!operation.isDone)
			{
				if (progressBar != null)
				{
					progressBar.fillAmount = Mathf.Clamp01(operation.progress);
				}
				if (operation.progress < 0.9f)
					yield return null;
				operation.allowSceneActivation = true;
				yield return null;
			}
		}

		private void ChangedActiveScene(Scene current, Scene next)
		{
			var seq = DOTween.Sequence();
			seq.Append(progressBar.DOFillAmount(1f, minTime));
			seq.AppendCallback(() => {
				gameObject.SetActive(false);
				EventManager.Fire(new Loading_Complete());
			});
			seq.Play();
		}

		private void SelectBack()
		{
			Image[] backgrounds = backs.GetComponentsInChildren<Image>(true);
			if (backgrounds == null || backgrounds.Length == 0)
				return;
			foreach (Image img in backgrounds)
				img.gameObject.SetActive(false);
			// Integer Random.Range excludes its maximum, so any one of the Length backgrounds can
			// be picked.
			backgrounds[UnityEngine.Random.Range(0, backgrounds.Length)].gameObject.SetActive(true);
		}
	}
}
