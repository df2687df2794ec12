/*
 * Shows a purchase window for either a booster pack or a lives refill, fills its texts and price
 * from configs and locale lookups, and charges coins when the buy button is pressed. Each Show
 * overload calls the matching Init, wires OnBuyButtonClick to the button, then shows the window
 * through the WindowController on the same object. OnDisable removes every button listener, so
 * each Show adds exactly one back. The booster field doubles as the mode flag: BoosterName.None
 * selects the lives mode.
 */
using EvbeRo.State;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

namespace EvbeRo.UI
{
	public class AdditionalWindow : MonoBehaviour
	{
		[Header("Common")]
		public TMP_Text title;
		public TMP_Text description;
		[Header("Button")]
		public Button buyBtn;
		public TMP_Text buyText;
		public TMP_Text amountText;
		[Header("Boosters")]
		public Image boostersPlace;
		[Header("Live")]
		public GameObject livePlace;

		private BoosterName booster;
		private BoosterInfo boosterInfo;
		private WindowController _controller;

		public void Init(BoosterName boosterName)
		{
			booster = boosterName;
			boosterInfo = ConfsController.Instance.GetBoosterInfo(booster);
			title.text = LocaleController.Instance.Trans(string.Format("Boosters.{0}", booster.ToString()));
			description.text = LocaleController.Instance.Trans(string.Format("AdditionalWindow.Description.{0}", booster.ToString()));
			boostersPlace.gameObject.SetActive(true);
			livePlace.SetActive(false);
			boostersPlace.sprite = BoostersController.GetSprite(booster, "big");
			boostersPlace.SetNativeSize();
			boostersPlace.GetComponentInChildren<TMP_Text>().text = string.Format("x{0}", boosterInfo.PackAmount);
			_controller = this.GetComponent<WindowController>();
			buyText.text = LocaleController.Instance.Trans("AdditionalWindow.Buy");
			// The shown cost is the per-item price times the pack size, so price 10 and pack 3
			// shows 30; OnBuyButtonClick charges the same product.
			amountText.text = (boosterInfo.Price * boosterInfo.PackAmount).ToString();

			// Pause is requested in every scene except the menu scene.
			_controller.EnablePause(SceneManager.GetActiveScene().name != ScenesController.MenuScene);
		}

		public void Show(BoosterName boosterName)
		{
			Init(boosterName);
			buyBtn.onClick.AddListener(OnBuyButtonClick);
			_controller.Show();
		}

		/// <summary>
		/// The string argument is not read; only the choice of overload matters.
		/// </summary>
		public void Init(string life)
		{
			booster = BoosterName.None;
			boostersPlace.gameObject.SetActive(false);
			livePlace.SetActive(true);
			_controller = this.GetComponent<WindowController>();
			title.text = LocaleController.Instance.Trans("AdditionalWindow.LivesTitle");
			description.text = LocaleController.Instance.Trans("AdditionalWindow.Description.Lives");
			buyText.text = LocaleController.Instance.Trans("AdditionalWindow.Buy");
			// Refill cost is the restore amount times the per-life price, recomputed the same way
			// when buying.
			amountText.text = (Configs.GeneralConfigs.LiveRestoreAmount * Configs.GeneralConfigs.LivePrice).ToString();

			_controller.EnablePause(SceneManager.GetActiveScene().name != ScenesController.MenuScene);
		}

		public void Show(string live)
		{
			Init(live);
			buyBtn.onClick.AddListener(OnBuyButtonClick);
			_controller.Show();
		}

		private void OnBuyButtonClick()
		{
			if (booster == BoosterName.None)
			{
				// With lives already full the window just closes and no coins are taken.
				if (!LivesController.Instance.IsMaxLives)
				{
					if (BalanceController.Instance.Coins >= Configs.GeneralConfigs.LiveRestoreAmount * Configs.GeneralConfigs.LivePrice)
					{
						BalanceController.Instance.RemoveCoins(Configs.GeneralConfigs.LiveRestoreAmount * Configs.GeneralConfigs.LivePrice);
						LivesController.Instance.AddLive();
						_controller.Hide();
						// After a successful lives purchase the play window is opened.
						WindowManager.ShowWindow<PlayWindow>();
					}
					else
					{
						// Too few coins opens the shop and leaves this window open.
						WindowManager.ShowWindow<ShopWindow>();
					}
				}
				else
				{
					_controller.Hide();
				}
			}
			else
			{
				if (BalanceController.Instance.Coins >= (boosterInfo.Price * boosterInfo.PackAmount))
				{
					BalanceController.Instance.RemoveCoins(boosterInfo.Price * boosterInfo.PackAmount);
					BoostersController.Instance.AddBooster(booster, boosterInfo.PackAmount);
					_controller.Hide();
				}
				else
				{
					WindowManager.ShowWindow<ShopWindow>();
				}
			}
		}

		private void OnDisable()
		{
			// Pairs with the AddListener in each Show so repeated showings do not stack handlers.
			buyBtn.onClick.RemoveAllListeners();
		}
	}
}
