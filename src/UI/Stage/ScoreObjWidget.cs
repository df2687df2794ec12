using DG.Tweening;
using EvbeRo.Events;
using EvbeRo.Game;
using EvbeRo.State;
using TMPro;
using UnityEngine;

namespace EvbeRo.UI.Stage
{
    /// <summary>
    /// The score goal's widget: likes fly into it and are added to the score, which it shows.
    /// </summary>
    public class ScoreObjWidget : ObjWidget
    {
        public TMP_Text label;
        public ObjectPool likesPool;
        public float flyTime = 0.8f;

        void Awake()
        {
            EventManager.Subscribe<Objective_ScoreChange>(this, e => label.text = e.Score.ToString());
        }

        public void AnimateLikes(Transform origin, LikesBonus likes)
        {
            var like = likesPool.Get();
            like.SetActive(true);
            like.transform.position = origin.position;
            DOTween.Sequence()
                .Append(like.transform.DOPath(new[] { origin.position, transform.position }, flyTime, PathType.CatmullRom))
                .AppendCallback(() =>
                {
                    like.GetComponent<ObjectPool.PooledObject>().ReturnToPool();
                    ObjectivesController.ScoreObjective.Score += likes.Calculate();
                });
        }

        /// <summary>
        /// Fades the widget out, for the win window's flight of the goals.
        /// </summary>
        public Tween GetFade()
        {
            return GetComponent<CanvasGroup>().DOFade(0f, flyTime);
        }
    }
}
