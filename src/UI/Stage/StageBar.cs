/*
 * Likes progress bar that also serves as the level's score objective; it is complete once Score
 * reaches TargetScore. AnimateLikes places a pooled likes object at a world origin and starts its
 * own animation. FlyLike moves a likes object to the bar's current fill edge and tweens a prebar
 * and then the main bar. EndFly updates the label, shows the golden bar and like once the target
 * is met, and returns the object. Score is set separately, and its setter raises
 * OnObjectiveUpdate.
 */
using System.Collections.Generic;
using DG.Tweening;
using EvbeRo.Game;
using EvbeRo.State;
using EvbeRo.State.Common;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace EvbeRo.UI.Stage
{
    public class StageBar : LevelObjective
    {
        public Image bar;
        public TMP_Text curLikes;
        public TMP_Text targetLikes;
        public int TargetScore = 200;
        public int GoldenScore = 400;
   

        public Image prebar;
        public Image goldenBar;

        public GameObject goldenLike;

        public ObjectPool likesPool;
        
        public TMP_Text wowLikesText;

        private int score;
        /// <summary>
        /// Filled from the level in Init; the golden bar reads this value, not the public
        /// GoldenScore field.
        /// </summary>
        private int goldenScore;
        /// <summary>
        /// Fill target that each FlyLike raises before its tweens run, so overlapping flights add
        /// up instead of overwriting each other.
        /// </summary>
        float barFillAmount;
        List<GameObject> stars = new List<GameObject>();

        public float maxFlyDuration = 1f;
        public float prebarLag = 0.2f;
        public float barLag = 0.1f;
  
        public int Score
        {
            get { return score; }
            set
            {
                score = value;
                OnObjectiveUpdate.Invoke();
            }
            
        }

        void Start()
        {
            bar.fillAmount = 0f;
            prebar.fillAmount = 0f;
            prebar.gameObject.SetActive(true);
            goldenLike.SetActive(false);
            goldenBar.gameObject.SetActive(false);
            goldenBar.fillAmount = 0;
            likesPool.InstantiateSample(8);
        }

        public override void Init(LevelInfo levelInfo)
        {
            TargetScore = levelInfo.Scores.Goal;
            goldenScore = levelInfo.Scores.Golden;
            curLikes.text = "0";
            targetLikes.text = TargetScore.ToString();

            wowLikesText.text = StateController<LocaleController>.Instance.TransFormat("Objectives.Likes", TargetScore.ToString());
        }

        public void AnimateLikes(UnityEngine.Transform origin, LikesBonus amount)
        {
            var ball = likesPool.Get();

            ball.SetActive(true);
            ball.transform.SetParent(bar.transform);
            ball.transform.localScale = new Vector3(1, 1, 1);
            ball.transform.position = origin.position;

            LikesScript likesScript = ball.GetComponent<LikesScript>();
            likesScript.Init(amount);
            likesScript.StartAppear();
        }

        public void FlyLike(GameObject likes, int amount)
        {
            Image barImage = bar.GetComponent<Image>();
            Vector3[] corners = new Vector3[4];
            bar.GetComponent<RectTransform>().GetWorldCorners(corners);
            
            // corners[0] is the bottom-left and corners[3] the bottom-right in world space, so
            // this is the x of the current fill edge; for example, corners at x 0 and 10 with fill
            // 0.4 give 4.
            float rightSide = corners[0].x + barImage.fillAmount * (corners[3].x - corners[0].x);
            Vector3 target = corners[0];
            target.x = rightSide;
            target.z = 0;

            var pos = likes.transform.position;
            pos.z = 0;
            Vector3 vecTarget = target - pos;
            var points = new[] {pos, target};

            Vector3 uiPointDown =
                Camera.main.ViewportToWorldPoint(new Vector3(0, 0, 0));
            Vector3 uiPointUp =
                Camera.main.ViewportToWorldPoint(new Vector3(1, 1, 0));
            float distance = (uiPointDown - uiPointUp).magnitude;


            // Flight time scales with the distance over the screen diagonal in world units, so a
            // flight across the whole diagonal takes maxFlyDuration.
            float duration = vecTarget.magnitude * maxFlyDuration / distance;
            
            // For example, amount 20 with TargetScore 200 adds 0.1 to the fill target.
            barFillAmount += (float)amount / TargetScore;

            var seq = DOTween.Sequence();
            seq.Append(likes.transform.DOPath(points, duration, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.InOutQuad))
                .AppendCallback(() => EndFly(likes, amount))
                .SetDelay(0.1f);
            // The main bar's delay adds barLag to the prebar's, so the prebar always leads the
            // main bar.
            seq.Join(prebar.DOFillAmount(barFillAmount, 0.3f).SetDelay(duration - prebarLag));
            seq.Join(bar.DOFillAmount(barFillAmount, 0.3f).SetDelay(duration - prebarLag + barLag));
            seq.PlayForward();
        }

        protected void EndFly(GameObject likes, int amount)
        {
            curLikes.text = Score.ToString();

            if (Score >= TargetScore)
            {
                
                // An inactive golden bar marks the first time the target is reached, so the sound
                // plays only then.
                if (!goldenBar.gameObject.activeSelf)
                {
                    Sound.Play(AudioEvent.ObjectiveComplete); 
                }
                goldenBar.gameObject.SetActive(true);
                // The fill is the share of the way from the target to the golden score; for
                // example, target 200, golden 400 and score 300 give 0.5.
                goldenBar.DOFillAmount(((float)Score - TargetScore) / (goldenScore - TargetScore), 0.3f); 
                if (!goldenLike.gameObject.activeSelf)
                {
                    goldenLike.SetActive(true);
                    goldenLike.GetComponent<Animation>().Play();
                }
            }
            
            var pooled = likes.GetComponent<ObjectPool.PooledObject>();
            // Likes objects without a PooledObject component are destroyed instead.
            if (pooled)
            {
                pooled.ReturnToPool();
            }
            else
            {
                Destroy(likes);
            }
        }

        public override bool IsComplete()
        {
            return Score >= TargetScore;
        }

        public override void Reset()
        {
            // Going through the setter raises OnObjectiveUpdate, and clearing barFillAmount makes
            // the next FlyLike start from an empty bar.
            Score = 0;
            barFillAmount = 0;
        }
    }
}
