/*
 * Shows a chapter chest and the rewards inside it. On Show it creates one placeholder per booster,
 * one for immortality time and one for coins, all from ChapterChestController's reward info, and
 * shows the big chest only when the reward is the last one. The first tap on the window triggers
 * the open animation and plays each placeholder's animation, sequencing their FLY transforms to
 * local position zero and then fading in the get button. Pressing that button claims the reward
 * through ChapterChestController and hides the window.
 */
using System.Collections.Generic;
using DG.Tweening;
using EvbeRo.State;
using EvbeRo.State.Common;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace EvbeRo.UI
{
	public class ChestWindow : MonoBehaviour, IPointerClickHandler
	{
		[Header("Icons")]
		public Sprite liveSprite;
		public Sprite liveImmortal;
		public Sprite coinsSprite;

		/// <summary>
		/// Filled by SetPlaceHolder in reward order; AnimateRewards walks it in the same order.
		/// </summary>
		private List<ChestRewardPlaceHolder> placeHolders = new List<ChestRewardPlaceHolder>();
		private WindowController _controller;
		private Button getBtn;
		/// <summary>
		/// Makes OnPointerClick act once per instance; nothing resets it.
		/// </summary>
		private bool openedOnce;
		public Animator BoxOpener;
		public GameObject tapText, LittleChest, BigChest;

		private RewardInfo reward;
		private ChestRewardPlaceHolder rewardHolder;
		private SemiEllipseLayout Layout;

		public void OnPointerClick(PointerEventData eventData)
		{
			if (openedOnce)
				return;
			openedOnce = true;
			tapText.SetActive(false);
			BoxOpener.SetTrigger("OpenChest");
			AnimateRewards();
		}

		public void Show()
		{
			SetGetBtn();
			SetRewards();
			_controller = this.GetComponent<WindowController>();
			_controller.Show();
		}

		private void SetRewards()
		{
			Layout = GetComponentInChildren<SemiEllipseLayout>();
			reward = ChapterChestController.Instance.GetRewardInfo();
			LittleChest.SetActive(!reward.IsLast);
			BigChest.SetActive(reward.IsLast);

			// The true argument lets an inactive template be found; SetPlaceHolder activates each
			// clone.
			rewardHolder = GetComponentInChildren<ChestRewardPlaceHolder>(true);
			for (int i = 0; i < reward.Boosters.Count; i++) {
				// Booster names arrive as strings and are parsed back to the enum; a name missing
				// from BoosterName makes Enum.Parse throw.
				var sprite = BoostersController.GetSprite(
					(BoosterName)System.Enum.Parse(typeof(BoosterName), reward.Boosters[i].Name), "big");
				SetPlaceHolder(sprite, reward.Boosters[i].Value.ToString(), true);
			}
			if (reward.Immortality > 0)
			{
				// Immortality is given in seconds.
				TimeDelta t = TimeDelta.FromSec(reward.Immortality);
				string timeText;
				// Whole hours (days included) and the minutes left. For example, 5400 s shows 1 h
				// 30 min, 7200 s shows hours only and 86400 s shows 24 h.
				if (t.Span.TotalHours >= 1)
				{
					if (t.Span.Minutes > 0)
						timeText = LocaleController.Instance.TransFormat("Lives.TimeHoursMins", (int)t.Span.TotalHours, t.Span.Minutes);
					else
						timeText = LocaleController.Instance.TransFormat("Lives.TimeHours", (int)t.Span.TotalHours);
				}
				else
				{
					timeText = LocaleController.Instance.TransFormat("Lives.TimeMins", t.Span.Minutes);
				}
				// Immortality uses the simple icon because isBoost defaults to false.
				SetPlaceHolder(liveImmortal, timeText);
			}
			if (reward.Coins > 0)
			{
				SetPlaceHolder(coinsSprite, reward.Coins.ToString());
			}
		}

		private void AnimateRewards()
		{
			var seq = DG.Tweening.DOTween.Sequence();
			seq.SetDelay(1.5f);
			for (int i = 0; i < placeHolders.Count; i++)
			{
				placeHolders[i].GetComponent<Animation>().Play();
				// Each move is appended, so the rewards fly one after another for 0.3 s each;
				// three rewards take 0.9 s before the button starts to appear.
				seq.SetDelay(0.02f).Append(placeHolders[i].FLY.DOLocalMove(Vector3.zero, 0.3f));
			}
			seq.Append(ShowGetButton());
			seq.Play();
		}

		private void SetGetBtn()
		{
			getBtn = GetComponentInChildren<Button>(true);
			getBtn.onClick.AddListener(OnGetBtnClicked);
			// The button starts inactive, transparent and non-interactive so it cannot be pressed
			// before the rewards have flown.
			getBtn.interactable = false;
			getBtn.GetComponent<CanvasGroup>().alpha = 0f;
			getBtn.gameObject.SetActive(false);
			tapText.SetActive(true);
		}

		private DG.Tweening.Sequence ShowGetButton()
		{
			var seq = DG.Tweening.DOTween.Sequence();
			// Activation is prepended so the button is visible before the fade, and interactable
			// is set only once the fade ends.
			seq.PrependCallback(() => {
				getBtn.gameObject.SetActive(true);
			});
			seq.Append(getBtn.GetComponent<CanvasGroup>().DOFade(1f, 0.3f));
			seq.AppendCallback(() => {
				getBtn.interactable = true;
			});
			return seq;
		}

		private void OnGetBtnClicked()
		{
			ChapterChestController.Instance.GainReward();
			_controller.Hide();
		}

		private void SetPlaceHolder(Sprite sprite, string val, bool isBoost = false)
		{
			GameObject clone = Object.Instantiate(rewardHolder.gameObject, Layout.transform);
			clone.SetActive(true);
			ChestRewardPlaceHolder placeHolder = clone.GetComponent<ChestRewardPlaceHolder>();
			// Starting FLY at the template's local position gives every clone the same start point
			// for the fly tween.
			placeHolder.FLY.localPosition = rewardHolder.transform.localPosition;
			if (isBoost)
			{
				placeHolder.BoostIcon.sprite = sprite;
				// Booster icons show with their parent frame and simple icons without it; exactly
				// one of the two is active per clone.
				placeHolder.BoostIcon.transform.parent.gameObject.SetActive(true);
				placeHolder.SimpleIcon.gameObject.SetActive(false);
			}
			else
			{
				placeHolder.SimpleIcon.sprite = sprite;
				placeHolder.SimpleIcon.gameObject.SetActive(true);
				placeHolder.BoostIcon.transform.parent.gameObject.SetActive(false);
			}
			placeHolder.counter.text = val;
			placeHolders.Add(placeHolder);
		}
	}
}
