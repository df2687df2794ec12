/*
 * Shows progress through the current chapter as a fill bar with chest icons at the reward levels,
 * and animates the bar forward once loading completes. Init reads progress state and calls Setup,
 * which picks the level to display and passes it to SetupBar. SetupBar rebuilds the chest icons
 * and sets the fill it starts from. On Loading_Complete, ShowRewardWindow tweens the bar to its
 * target, plays the reached chest's animation and opens the ChestWindow when a reward is pending.
 * When that window hides, OnWindowHide rebuilds the bar and unblocks the interface, reading the
 * rewards, boxToFly and check fields that SetupBar left behind.
 */
using DG.Tweening;
using EvbeRo.Events;
using EvbeRo.State.Common;
using EvbeRo.State;
using EvbeRo.UI;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

namespace EvbeRo.UI
{
    public class ChapterChestWidget : MonoBehaviour
    {
        public Image bar;
        public Image barOverlight;
        public GameObject barSparking;

        public GameObject chest;
        public GameObject bigChest;

        /// <summary>
        /// Level taken from progress state; OnWindowHide rebuilds the bar for this level after the
        /// ChestWindow closes.
        /// </summary>
        private LevelId currentLevelId;
        /// <summary>
        /// Chest instances created under the bar; SetupBar destroys and recreates them on every
        /// call, so repeated setups do not stack icons.
        /// </summary>
        List<GameObject> barChests = new List<GameObject>();
        /// <summary>
        /// Rewards of the displayed chapter, assigned as a side effect of HideWidget just before
        /// SetupBar iterates them.
        /// </summary>
        private List<RewardInfo> rewards;
        /// <summary>
        /// Check mark of the chest reached at reward time, kept hidden until the ChestWindow
        /// closes.
        /// </summary>
        private GameObject check;
        /// <summary>
        /// Chest instance whose Animation ShowRewardWindow plays before opening the ChestWindow.
        /// </summary>
        private GameObject boxToFly;
        private bool isRewardTime;
        /// <summary>
        /// Set when the fill animation starts; later SetupBar calls then draw the full fill without
        /// holding a level back.
        /// </summary>
        private bool barFilled = false;
        /// <summary>
        /// Level the bar represents, which can differ from currentLevelId while the previous
        /// chapter's reward is pending.
        /// </summary>
        private LevelId actualLevelId;
        private bool isLevelJustCompleted;

        private void Start()
        {
            EventManager.Subscribe<Loading_Complete>(this, ShowRewardWindow);
        }

        public void Init()
        {
            barFilled = false;
            // Read once per Init; decides whether SetupBar holds one level back for the animation.
            isLevelJustCompleted = StateController<ProgressController>.Instance.levelJustCompleted.ChestBar;
            chest.SetActive(false);
            bigChest.SetActive(false);
            Setup();
            EventManager.Subscribe<Level_Pushed>(this, OnLevelPushed);
            EventManager.Subscribe<Window_Hide>(this, OnWindowHide);
        }

        private void Setup()
        {
            // The interface stays blocked while a chest reward is pending. It is unblocked in
            // ShowRewardWindow, after the ChestWindow closes, or when the bar is hidden.
            isRewardTime = StateController<ChapterChestController>.Instance.IsRewardTime;
            FindObjectOfType<MainMenuController>().BlockInterface(isRewardTime);
            currentLevelId = StateController<ProgressController>.Instance.LevelId;
            actualLevelId = new LevelId(0, 0, 0, 0, 0);
            // Progress has moved to level 0 of a new chapter but the previous chapter's chest is
            // still unclaimed, so the bar shows the finished previous chapter. Example: chapter 3,
            // level 0 with a reward pending becomes chapter 2 with Level set to its level count,
            // which gives a full bar.
            if (currentLevelId.Level == 0 && currentLevelId.Chapter > 0 && isRewardTime)
            {
                actualLevelId = new LevelId(currentLevelId.Location, currentLevelId.Chapter - 1, 0, 0, 0);

                ChapterInfo chapter = StateController<ConfsController>.Instance.FindChapterInfo(actualLevelId);
                actualLevelId.Level = chapter.Levels.Count;
            }
            else
            {
                actualLevelId = currentLevelId;
            }
            SetupBar(actualLevelId);
        }

        private void OnLevelPushed(Level_Pushed e)
        {
            Setup();
        }

        public void SetupBar(LevelId levelId)
        {
            barChests.ForEach(c =>
            {
                Destroy(c);
            });
            barChests.Clear();
            ChapterInfo chapterInfo = StateController<ConfsController>.Instance.FindChapterInfo(levelId);

            // HideWidget also fills rewards, so it has to run before the loop below.
            if (HideWidget(chapterInfo))
            {
                // No bar will show the pending reward, so the interface block set in Setup is
                // lifted here.
                FindObjectOfType<MainMenuController>().BlockInterface(false);
                gameObject.SetActive(false);
                return;
            }

            // Holds one level back so ShowRewardWindow can animate it in, and holds none once the
            // bar has been filled. Example: level 4 of 10 just completed starts at 0.3 and is
            // later tweened to 0.4.
            int levelsToAnimate = (barFilled ? 0 : (isLevelJustCompleted ? 1 : (isRewardTime ? 1 : 0)));
            var percent = (float)(levelId.Level - levelsToAnimate) / (float)chapterInfo.Levels.Count;
            bar.fillAmount = percent;
            barOverlight.fillAmount = percent;
            barOverlight.color = new Color(1, 1, 1, 1);
            barOverlight.gameObject.SetActive(false);
            barSparking.SetActive(false);

            // Local x positions are offsets from the bar's right end, width * (fraction - 1), so
            // fraction 1 sits at 0 and fraction 0 at -width. With width 500 and fraction 0.3, the
            // spark sits at -350.
            float overallLength = bar.rectTransform.rect.width;
            Vector3 barSparkingLocalPosition = barSparking.transform.localPosition;
            barSparking.transform.localPosition = new Vector3(overallLength * (-1 + percent), barSparkingLocalPosition.y, 0);

            for (int i=0; i < rewards.Count; i++)
            {
                RewardInfo info = rewards[i];
                GameObject chestGO;
                // Only the last reward in the list uses the big chest prefab. Both prefabs were
                // deactivated in Init, and each instance is activated at the end of its iteration.
                if (i + 1 == rewards.Count) //last reward
                {
                    chestGO = Instantiate(bigChest, bar.transform);
                }
                else
                {
                    chestGO = Instantiate(chest, bar.transform);
                }
                Vector3 chestPos = chestGO.transform.localPosition;
                // Same offset formula as the spark: a reward at level 5 of 10 on a bar 500 wide
                // sits at -250.
                chestPos.x = overallLength * ((float)info.Level / (float)chapterInfo.Levels.Count - 1.0f);
                chestGO.transform.localPosition = chestPos;

                TooltipSummoner tooltip = chestGO.GetComponentInChildren<TooltipSummoner>(true);
                int levelsToNext = info.Level - levelId.Level;

                // Chests at or below the displayed level read as gained; the others show how many
                // levels remain, a positive levelsToNext.
                tooltip.SetText(levelId.Level >= info.Level
                    ? StateController<LocaleController>.Instance.Trans("Tooltip.Chest.Gained")
                    : StateController<LocaleController>.Instance.TransFormat("Tooltip.Chest.Next", levelsToNext)
                );

                // The second Image in a small chest's hierarchy is treated as its check mark; the
                // big chest gets no check.
                Image[] images = chestGO.GetComponentsInChildren<Image>(true);
                if (images.Length > 1 && i + 1 != rewards.Count)
                {
                    Image check = images[1]; 
                    if (check != null)
                    {
                        // The chest reached at reward time keeps its check hidden until
                        // OnWindowHide reveals it. Other chests show their check once reached.
                        if (levelId.Level == info.Level && isRewardTime)
                        {
                            this.check = check.gameObject;
                            this.check.SetActive(false);
                        } else { 
                            check.gameObject.SetActive(levelId.Level >= info.Level);
                        }
                    }
                }

                // The chest at exactly the displayed level during reward time is the one
                // ShowRewardWindow animates.
                if (levelId.Level == info.Level && isRewardTime)
                {
                    boxToFly = chestGO;
                }

                barChests.Add(chestGO);
                chestGO.SetActive(true);
            }
        }

        /// <summary>
        /// Returns true when nothing should be shown: levels have ended or chapter info is missing
        /// and no reward is pending, or the chapter has no rewards. A null chapter always hides,
        /// because rewards then becomes null.
        /// </summary>
        public bool HideWidget(ChapterInfo chapterInfo)
        {
            if (StateController<ProgressController>.Instance.IsLevelsEnded() || chapterInfo == null)
            {
                if (!StateController<ChapterChestController>.Instance.IsRewardTime)
                {
                    return true;
                }
            }

            rewards = chapterInfo?.Rewards;
            if (rewards == null || (rewards.Count == 0))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs on Loading_Complete. With no reward pending, the play-button animation is queued
        /// first, and the method stops there unless a level was just completed. Otherwise the bar
        /// is animated from the fill SetupBar left to the full displayed level.
        /// </summary>
        public void ShowRewardWindow(Loading_Complete e)
        {
            // Set first so that any later SetupBar call draws the completed fill.
            barFilled = true;
            Sequence seq = DOTween.Sequence();
            if (!isRewardTime)
            {
                seq.PrependCallback(() =>
                {
                    EventManager.Fire(new Animate_PlayButton());
                });

                if (!isLevelJustCompleted)
                {
                    return;
                }
            }
            ChapterInfo currentChapter = StateController<ConfsController>.Instance.FindChapterInfo(actualLevelId);
            float duration = 1.2f;
            // Target uses the full displayed level with nothing held back; for example, level 4 of
            // 10 gives 0.4, continuing from the 0.3 set in SetupBar.
            float percent = (float)actualLevelId.Level / (float)currentChapter.Levels.Count;
            float overallLength = bar.rectTransform.rect.width;
            Vector3 barSparkingLocalPosition = barSparking.transform.localPosition;
            barSparkingLocalPosition = new Vector3(overallLength * (-1 + percent), barSparkingLocalPosition.y, 0);

            // Shows the spark and overlight, moves the bar, overlight and spark together for 1.2
            // s, then fades the overlight out over 0.2 s.
            seq
                .AppendCallback(() =>
                {
                    barSparking.SetActive(true);
                    barOverlight.gameObject.SetActive(true);
            })
                .Append(
                    bar.DOFillAmount(percent, duration).SetEase(Ease.Linear)
                )
                .Join(
                    barOverlight.DOFillAmount(percent, duration).SetEase(Ease.Linear)
                )
                .Join(
                    barSparking.transform.DOLocalMove(barSparkingLocalPosition, duration).SetEase(Ease.Linear)
                )
                .Append(
                    barOverlight.DOFade(0f, 0.2f).SetEase(Ease.Linear)
                );
            if (boxToFly != null)
            {
                Animation boxAnim = boxToFly.GetComponent<Animation>();
                if (boxAnim != null)
                {
                    seq
                        .AppendCallback(() =>
                        {
                            boxAnim.Play();
                        })
                        .AppendInterval(boxAnim.clip.length);
                }
            }
            // With a reward pending, the ChestWindow opens last, and its closing triggers
            // OnWindowHide. Otherwise the interface is unblocked right away, before the tween
            // plays.
            if (isRewardTime)
            {
                seq.AppendCallback(() =>
                {
                    WindowManager.ShowWindow<ChestWindow>(w =>
                    {
                        w.Show();
                    });
                });
            }
            else
            {
                FindObjectOfType<MainMenuController>().BlockInterface(false);
            }
            seq.Play();
        }
        /// <summary>
        /// Drops the level and loading handlers, including when SetupBar hides the widget.
        /// </summary>
        private void OnDisable()
        {
            EventManager.Unsubscribe<Level_Pushed>(OnLevelPushed);
            EventManager.Unsubscribe<Loading_Complete>(ShowRewardWindow);
        }

        /// <summary>
        /// Reacts only to the ChestWindow closing. It rebuilds the bar for currentLevelId at full
        /// fill, since barFilled is set, then unblocks the interface, starts the play-button
        /// animation and reveals the saved check mark.
        /// </summary>
        private void OnWindowHide(Window_Hide e)
        {
            if (e.Window.Type != WindowType.ChestWindow)
            {
                return;
            }
            Sequence seq = DOTween.Sequence();
            seq.AppendCallback(() =>
            {
                SetupBar(currentLevelId);
                FindObjectOfType<MainMenuController>().BlockInterface(false);
                EventManager.Fire(new Animate_PlayButton());
                if(check != null)
                {
                    check.SetActive(true);
                }
            });
            seq.Play();
        }
    }
}
