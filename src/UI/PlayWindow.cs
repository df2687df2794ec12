/*
 * Pre-level window. In Start it shows the current level's objectives from ObjectivesController and
 * the level config, a localized title with the level number, and one booster button per entry in
 * usableBoosters. StartScene loads the level's intro scene when one is set, otherwise the level
 * scene. When this window hides, all boosters are deactivated; when it disappears outside the menu
 * scene, the game returns to the menu. The title is rebuilt on a language change.
 */
using System.Collections.Generic;
using EvbeRo.Game;
using EvbeRo.State;
using EvbeRo.Events;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace EvbeRo.UI
{
	public class PlayWindow : MonoBehaviour
	{
		public TMP_Text title;
		public GameObject scoreObj, buildObj, noExpired, noTrash, noBanished;
		[Header("Boosters")]
		public GameObject boostersPlace;
		public GameObject boosterButtonPrefab;

		private WindowController _controller;
		/// <summary>
		/// Booster buttons are spawned in the order of this list.
		/// </summary>
		private List<BoosterName> usableBoosters = new List<BoosterName>() {
			BoosterName.SuperBellboy, BoosterName.SuperHostess, BoosterName.SuperCoon
		};

		private void Start()
		{
			_controller = this.GetComponent<WindowController>();
			var lid = ProgressController.Instance.LevelId;
			var lInfo = ConfsController.Instance.FindLevelInfo(lid);
			scoreObj.SetActive(ObjectivesController.ScoreObjective.IsActive);
			scoreObj.GetComponentInChildren<TMP_Text>(true).text = ObjectivesController.ScoreObjective.TargetScore.ToString();
			buildObj.SetActive(ObjectivesController.CustomObjective.IsActive);
			// The count, tooltip and icon are filled only when the build objective is active.
			if (buildObj.activeSelf)
			{
				buildObj.GetComponentInChildren<TMP_Text>().text = ObjectivesController.CustomObjective.maxCount.ToString();
				// The tooltip key is the prefix followed by the objective type's name.
				buildObj.GetComponent<TooltipSummoner>().localeText = "Tooltip.Goal." + ObjectivesController.CustomObjective.Type;
				buildObj.GetComponent<ObjectiveIcon>().type = ObjectivesController.CustomObjective.Type;
			}
			// The three rule icons come from the level config rather than from
			// ObjectivesController.
			noBanished.SetActive(lInfo.NoBanished);
			noExpired.SetActive(lInfo.NoExpire);
			noTrash.SetActive(lInfo.NoTrash);
			SetupTexts();
			SetupBoosters();
			EventManager.Subscribe<Settings_LanguageChange>(this, OnLangChange);
			EventManager.Subscribe<Window_Hide>(this, OnHide);
			EventManager.Subscribe<Window_Disappear>(this, OnDisappear);
		}

		private void OnDisable()
		{
			EventManager.Unsubscribe<Settings_LanguageChange>(OnLangChange);
			EventManager.Unsubscribe<Window_Hide>(OnHide);
			EventManager.Unsubscribe<Window_Disappear>(OnDisappear);
		}

		public void StartScene()
		{
			var lid = ProgressController.Instance.LevelId;
			var lInfo = ConfsController.Instance.FindLevelInfo(lid);
			// A null or empty IntroScene falls back to SceneName.
			ScenesController.Instance.GoToScene((string.IsNullOrEmpty(lInfo.IntroScene) ? lInfo.SceneName : lInfo.IntroScene), true);
		}

		private void OnHide(Window_Hide e)
		{
			// Events carry the window that raised them, so hides of other windows are ignored.
			if (e.Window == _controller)
				BoostersController.Instance.DeactivateAllBoosters(true);
		}

		private void OnDisappear(Window_Disappear e)
		{
			// Closing this window while in a level scene returns the player to the menu.
			if (SceneManager.GetActiveScene().name != ScenesController.MenuScene && e.Window == _controller)
				ScenesController.Instance.ToMenu();
		}

		private void OnLangChange(Settings_LanguageChange e)
		{
			SetupTexts();
		}

		private void SetupBoosters()
		{
			for (int i = 0; i < usableBoosters.Count; i++)
			{
				GameObject spawned = Instantiate(boosterButtonPrefab, boostersPlace.transform);
				BoosterButton bb = spawned.GetComponent<BoosterButton>();
				bb.booster = usableBoosters[i];
				bb.SetupButton();
				spawned.SetActive(true);
			}
		}

		private void SetupTexts()
		{
			int level = ProgressController.Instance.LevelId.TotalLevel;
			// The shown number is TotalLevel + 1, so TotalLevel 0 displays 1.
			title.text = LocaleController.Instance.TransFormat("PlayWindow.Title", level + 1);
		}
	}
}
