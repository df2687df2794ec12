/*
 * Runs the win window. At Awake it decides whether any bonus applies, and Show subscribes to
 * window events and opens the window. When this window's show event arrives, it moves the
 * objectives display into objsPlace. It then builds a sequence that flies each eligible icon to
 * the coin label and adds its coins, and triggers the Bonus or NoBonus animation. A background tap
 * before that sequence ends completes it at once. When the window disappears, the coins are
 * credited and the game goes to the outro scene or the menu.
 */
using System;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.UI.Stage;
using EvbeRo.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using DG.Tweening;
using EvbeRo.Configs;
using UnityEngine.UI;

namespace EvbeRo.UI
{
    public class WinWindow : MonoBehaviour
    {
        private WindowController _controller;

        /// <summary>
        /// True when the halved score excess is at least 1 or any other objective is active. OnShow
        /// uses it to pick the Animator trigger.
        /// </summary>
        private bool isBonused;
        private ObjectivesAwesome objs;
        private int additionalCoins;
        private TMP_Text coinsText;
        public Transform objsPlace;
        public Transform coin;
        public ParticleSystem explode;
        public Transform borderMin;
        public Transform borderMax;

        private Sequence flyObjectivesSeq;
        private bool _showed;
        /// <summary>
        /// Setting this also sets the controller's BackgroundHide. It becomes true only at the end
        /// of the fly sequence, and from then on OnSkip ignores taps.
        /// </summary>
        private bool Showed
        {
            get { return _showed; }
            set
            {
                _showed = value;
                _controller.BackgroundHide = _showed;
            }
        }


        private void Awake()
        {
            _controller = GetComponent<WindowController>();
            EventManager.Subscribe<Window_TryHideByBackground>(this, OnSkip);
            objs = FindObjectOfType<ObjectivesAwesome>();

            // Integer division halves the excess: score 105 against target 100 gives 2, but 101
            // gives 0, so an excess of 1 alone earns no bonus.
            if ((ObjectivesController.ScoreObjective.Score - ObjectivesController.ScoreObjective.TargetScore) / 2 > 0
                || ObjectivesController.CustomObjective.IsActive
                || ObjectivesController.NoExpired.IsActive
                || ObjectivesController.NoTrash.IsActive
                || ObjectivesController.NoBanished.IsActive)
            {
                isBonused = true;
            }
        }

        public void Show()
        {
            EventManager.Subscribe<Window_Disappear>(this, OnDisapear);
            EventManager.Subscribe<Window_Show>(this, OnShow);
            // coinsText is fetched here, and the fly sequence's callbacks write to it later.
            coinsText = coin.GetComponent<TMP_Text>();
            coinsText.text = additionalCoins.ToString();
            _controller = GetComponent<WindowController>();
            _controller.Show();
        }

        private void OnDisable()
        {
            EventManager.Unsubscribe<Window_Disappear>(OnDisapear);
            EventManager.Unsubscribe<Window_Show>(OnShow);
            EventManager.Unsubscribe<Window_TryHideByBackground>(OnSkip);
        }

        private void OnDisapear(Window_Disappear e)
        {
            if (e.Window == _controller)
            {
                // Coins are credited only here, when this window disappears. A non-empty
                // OutroScene takes precedence over the menu.
                StateController<BalanceController>.Instance.AddCoins(additionalCoins);
                if (!string.IsNullOrEmpty(StateController<ProgressController>.Instance.OutroScene))
                {
                    StateController<ScenesController>.Instance.GoToScene(StateController<ProgressController>.Instance.OutroScene, true);
                }
                else
                {
                    StateController<ScenesController>.Instance.ToMenu();
                }
            }
        }

        private void OnShow(Window_Show e)
        {
            if (e.Window != _controller)
                return;
            objs.transform.SetParent(objsPlace);
            GenerateFlyObjectivesSeq();
            // The trigger name must match a transition in the window's Animator.
            GetComponent<Animator>().SetTrigger(isBonused ? "Bonus" : "NoBonus");
        }

        public void OnSkip(Window_TryHideByBackground e)
        {
            // Taps are ignored after Showed is set and for any other window.
            if (Showed || e.Window != _controller)
                return;
            if (flyObjectivesSeq != null)
            {
                // Complete(true) jumps to the end and still fires the remaining callbacks, so
                // every coin is added and Showed becomes true.
                flyObjectivesSeq.Complete(true);
            }
            // Jumps the Animator's current state on the first layer to normalized time 1, its end.
            GetComponent<Animator>().Play(0, -1, 1f);
        }

        private void GenerateFlyObjectivesSeq()
        {
            flyObjectivesSeq = DOTween.Sequence();
            var objsIcons = objs.GetObjsIcons();
            for (var i = 0; i < objsIcons.Count; i++)
            {
                var icon = objsIcons[i];
                // The score icon is skipped when the halved excess is below 1, the same test as in
                // Awake.
                if(icon.type == ObjectiveType.Score)
                    if ((ObjectivesController.ScoreObjective.Score - ObjectivesController.ScoreObjective.TargetScore) / 2 < 1)
                        continue;
                // Only active icons fly. Each path runs from the icon through a random point
                // inside the borderMin–borderMax box to the coin label, as a 0.8-second
                // Catmull-Rom curve.
                if (icon.gameObject.activeSelf)
                {
                    var randPos = new Vector3(UnityEngine.Random.Range(borderMin.position.x, borderMax.position.x),
                        UnityEngine.Random.Range(borderMin.position.y, borderMax.position.y), 0f);
                    var flyPath = new[] { icon.transform.position, randPos, coin.position };
                    flyObjectivesSeq.AppendCallback(() => { icon.ShowTrail();})
                        .Append(icon.transform.DOPath(flyPath, 0.8f, PathType.CatmullRom).SetEase(Ease.InOutQuad));
                    if (icon.type == ObjectiveType.Score)
                    {
                        var scoreObj = FindObjectOfType<ScoreObjWidget>();
                        if (scoreObj != null)
                        {
                            // Joined to the path, so the score widget fades while the score icon
                            // flies.
                            flyObjectivesSeq.Join(scoreObj.GetFade());
                        }
                    }
                    // The explosion plays as the icon lands. After 0.1 second the icon hides and
                    // its coins are added.
                    flyObjectivesSeq.AppendCallback(() =>
                        {
                            explode.gameObject.SetActive(true);
                            explode.Play(true);
                        })
                        .AppendInterval(0.1f)
                        .AppendCallback(() =>
                        {
                            icon.gameObject.SetActive(false);
                            if (icon.type == ObjectiveType.Score)
                            {
                                // Score 110 against 100 adds 5 coins. Every other objective adds
                                // GeneralConfigs.AdditionalCoinsPerObj.
                                var award = (ObjectivesController.ScoreObjective.Score -
                                             ObjectivesController.ScoreObjective.TargetScore) / 2;
                                if (award > 0)
                                    additionalCoins += award;
                            }
                            else
                            {
                                additionalCoins += GeneralConfigs.AdditionalCoinsPerObj;
                            }

                            coinsText.text = additionalCoins.ToString();
                        });
                }
            }
            // Appended after every icon, so Showed is set only once all coins are added.
            flyObjectivesSeq.AppendCallback(() => Showed = true);
        }

        public void FlyObjectives()
        {
            // OnShow must have built the sequence before this plays it.
            flyObjectivesSeq.Play();
        }
    }
}
