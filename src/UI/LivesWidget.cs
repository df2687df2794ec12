/*
 * Shows the lives count with its regeneration countdown, or an immortality icon and countdown
 * while immortality is active, and keeps the tooltip text in step. Init subscribes to three lives
 * events and draws the initial count and timer from LivesController. OnDestroy unsubscribes.
 * Clicking with no lives left opens the AdditionalWindow with "Live".
 */
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.State.Common;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace EvbeRo.UI
{
    public class LivesWidget : MonoBehaviour, IPointerClickHandler
    {
        public TMP_Text livesCounter;
        public TMP_Text livesTimer;
        public GameObject immortalIco;
        public TMP_Text immortalTimer;

        private TooltipSummoner tooltip;

        public void Init()
        {
            EventManager.Subscribe<Lives_CountChange>(this, OnLivesHadChanged);
            EventManager.Subscribe<Lives_TimerChange>(this, OnLiveTimerHadChanged);
            EventManager.Subscribe<Lives_ImmortalTimerChange>(this, OnImmortalTimerHadChanged);
            tooltip = GetComponent<TooltipSummoner>();

            LivesController livesController = StateController<LivesController>.Instance;
            livesCounter.text = livesController.Lives.ToString();
            UpdateLiveTimer(livesController.IsTimerAvailable, livesController.LiveTimer);
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (StateController<LivesController>.Instance.Lives <= 0)
            {
                WindowManager.ShowWindow<AdditionalWindow>(w => w.Show("Live"));
            }
        }

        private void OnDestroy()
        {
            EventManager.Unsubscribe<Lives_CountChange>(OnLivesHadChanged);
            EventManager.Unsubscribe<Lives_TimerChange>(OnLiveTimerHadChanged);
            EventManager.Unsubscribe<Lives_ImmortalTimerChange>(OnImmortalTimerHadChanged);
        }

        private void OnLivesHadChanged(Lives_CountChange e)
        {
            livesCounter.text = e.Lives.ToString();
            // The tooltip is disabled only when lives are exactly zero.
            tooltip.enabled = StateController<LivesController>.Instance.Lives != 0;
        }

        private void OnLiveTimerHadChanged(Lives_TimerChange e)
        {
            tooltip.enabled = StateController<LivesController>.Instance.Lives != 0;
            UpdateLiveTimer(e.IsAvailable, e.Timer);
        }

        /// <summary>
        /// Seconds part of the last drawn timer; -1 never matches, so the first timer always draws.
        /// </summary>
        private int _lastLivesTimeSeconds = -1;
        private void UpdateLiveTimer(bool isAvailable, TimeDelta time)
        {
            if (isAvailable && !time.IsZero)
            {

                string text;
                // Text is rebuilt only when the seconds part changes, so repeated events within
                // the same second skip the formatting.
                if (_lastLivesTimeSeconds != time.Span.Seconds)
                {
                    _lastLivesTimeSeconds = time.Span.Seconds;

                    // Picks a format by size: PrettyWithDays for a day or more, Pretty for an hour
                    // or more, otherwise mm:ss, so 4 min 7 s shows "04:07".
                    if (time.Span.Days > 0)
                    {
                        text = time.PrettyWithDays;
                        tooltip.SetText(StateController<LocaleController>.Instance.TransFormat("Tooltip.Lives.Timer", text));
                        livesTimer.text = text;

                    } else if (time.Span.Hours > 0)
                    {
                        text = time.Pretty;
                        tooltip.SetText(StateController<LocaleController>.Instance.TransFormat("Tooltip.Lives.Timer", text));
                        livesTimer.text = text;
                    } else
                    {
                        text = string.Format("{0:D2}:{1:D2}", time.Span.Minutes, time.Span.Seconds);
                        tooltip.SetText(StateController<LocaleController>.Instance.TransFormat("Tooltip.Lives.Timer", text));
                        livesTimer.text = text;
                    }

                    livesTimer.alignment = TextAlignmentOptions.Left;
                }
            }
            else
            {
                // With no timer running or zero time left, the full-lives texts show centered.
                tooltip.SetText(StateController<LocaleController>.Instance.Trans("Tooltip.Lives.All"));
                livesTimer.text = StateController<LocaleController>.Instance.Trans("Lives.All");
                livesTimer.alignment = TextAlignmentOptions.Center;
            }
        }

        private void OnImmortalTimerHadChanged(Lives_ImmortalTimerChange e)
        {
            ShowImmortality(e.IsAvailable);
            TimeDelta time = e.Timer;
            string text;
            // Hours include days. For example, 1 h 5 min 9 s shows "01:05:09", a day shows
            // "24:00:00", and under an hour shows "05:09".
            if (time.Span.TotalHours >= 1)
            {
                text = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)time.Span.TotalHours, time.Span.Minutes, time.Span.Seconds);
            }
            else
            {
                text = string.Format("{0:D2}:{1:D2}", time.Span.Minutes, time.Span.Seconds);
            }
            immortalTimer.text = text;
        }

        private void ShowImmortality(bool active)
        {
            // Swaps the counter and timer for the immortality icon and timer; the tooltip text is
            // set only when immortality turns on.
            livesCounter.gameObject.SetActive(!active);
            livesTimer.gameObject.SetActive(!active);
            immortalIco.gameObject.SetActive(active);
            immortalTimer.gameObject.SetActive(active);

            if (active)
            {
                tooltip.SetText(StateController<LocaleController>.Instance.Trans("Tooltip.Lives.Immortal"));
            }
        }
    }
}
