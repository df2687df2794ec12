/*
 * Lose window that lists each optional level goal with its result and decides what happens when it
 * closes. Awake finds the stage's likes bar and the build, no-expired, no-trash and no-banished
 * objectives. It hides the row for any that is missing or inactive and marks the rest as met or
 * missed. While enabled, the window pauses the game when it appears and unpauses when hidden or
 * disabled. On disappearing it returns to the menu unless RetryLevel ran first.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.UI.Stage;

namespace EvbeRo.UI
{
    public class LoseWindow : MonoBehaviour
    {
        public GameObject scoreObj;
        public GameObject buildObj;
        public GameObject noExpired;
        public GameObject noTrash;
        public GameObject noBanished;

        WindowController _controller;
        StageBar stageLikesObj;
        BuildObjective stageBuildObj;
        NoExpiredObjective stageNoExpiredObj;
        NoTrashObjective stageNoTrashObj;
        NoBanishedObjective stageNoBanishedObjective;

        /// <summary>
        /// Set by RetryLevel and read in OnDisappear, so choosing a retry does not also send the
        /// player to the menu.
        /// </summary>
        bool retry;

        public void RetryLevel()
        {
            retry = true;
            // With no lives left, the AdditionalWindow is opened with the "Live" key instead of
            // the play window.
            if (StateController<LivesController>.Instance.Lives > 0)
            {
                WindowManager.ShowWindow<PlayWindow>();
            }
            else
            {
                WindowManager.ShowWindow<AdditionalWindow>(w => w.Show("Live"));
            }

        }

        /// <summary>
        /// Shows additional goals status.
        /// </summary>
        void Awake()
        {
            // Compared with each event's window so that events for other windows are ignored.
            _controller = GetComponent<WindowController>();

            stageLikesObj = FindObjectOfType<StageBar>();
            stageBuildObj = FindObjectOfType<BuildObjective>();
            stageNoExpiredObj = FindObjectOfType<NoExpiredObjective>();
            stageNoTrashObj = FindObjectOfType<NoTrashObjective>();
            stageNoBanishedObjective = FindObjectOfType<NoBanishedObjective>();

            // Objectives switch their own objects off in Init when the level does not use them, so
            // activeSelf decides whether the row is shown.
            if (stageLikesObj == null || !stageLikesObj.gameObject.activeSelf)
            {
                scoreObj.SetActive(false);
            }
            else
            {
                scoreObj.SetActive(true);
                scoreObj.GetComponentInChildren<TMP_Text>().text = stageLikesObj.TargetScore.ToString();

                Toggle toggle = scoreObj.GetComponentInChildren<Toggle>();
                bool isComplete = stageLikesObj.IsComplete();
                // A met goal shows the graphic with the toggle off, and a missed goal hides it
                // with the toggle on; for example, IsComplete true gives enabled true and isOn
                // false.
                toggle.targetGraphic.enabled = isComplete;
                toggle.isOn = !isComplete;
            }


            if (stageBuildObj == null || !stageBuildObj.gameObject.activeSelf)
            {
                buildObj.SetActive(false);
            }
            else
            {

                buildObj.SetActive(true);
                // maxCount is the count from the level's custom settings, shown as the target.
                buildObj.GetComponentInChildren<TMP_Text>().text = stageBuildObj.maxCount.ToString();
                Toggle toggle = buildObj.GetComponentInChildren<Toggle>();
                bool isComplete = stageBuildObj.IsComplete();
                toggle.targetGraphic.enabled = isComplete;
                toggle.isOn = !isComplete;
            }

            if (stageNoExpiredObj == null || !stageNoExpiredObj.gameObject.activeSelf)
            {
                noExpired.SetActive(false);
            }
            else
            {
                noExpired.SetActive(true);

                Toggle toggle = noExpired.GetComponentInChildren<Toggle>();
                bool isComplete = stageNoExpiredObj.IsComplete();
                toggle.targetGraphic.enabled = isComplete;
                toggle.isOn = !isComplete;
            }

            if (stageNoTrashObj == null || !stageNoTrashObj.gameObject.activeSelf)
            {
                noTrash.SetActive(false);
            }
            else
            {
                noTrash.SetActive(true);

                Toggle toggle = noTrash.GetComponentInChildren<Toggle>();
                bool isComplete = stageNoTrashObj.IsComplete();
                toggle.targetGraphic.enabled = isComplete;
                toggle.isOn = !isComplete;
            }

            if (stageNoBanishedObjective == null || !stageNoBanishedObjective.gameObject.activeSelf)
            {
                noBanished.SetActive(false);
            }
            else
            {
                noBanished.SetActive(true);

                Toggle toggle = noBanished.GetComponentInChildren<Toggle>();
                bool isComplete = stageNoBanishedObjective.IsComplete();
                toggle.targetGraphic.enabled = isComplete;
                toggle.isOn = !isComplete;
            }
        }

        void OnEnable()
        {
            EventManager.Subscribe<Window_Appear>(this, OnAppear);
            EventManager.Subscribe<Window_Hide>(this, OnHide);
            EventManager.Subscribe<Window_Disappear>(this, OnDisappear);
        }

        void OnDisable()
        {
            // Unpausing here as well releases this window's pause when it is disabled without a
            // Window_Hide event.
            StateController<PauseController>.Instance.UnpauseBy(this);

            EventManager.Unsubscribe<Window_Appear>(OnAppear);
            EventManager.Unsubscribe<Window_Hide>(OnHide);
            EventManager.Unsubscribe<Window_Disappear>(OnDisappear);
        }

        void OnAppear(Window_Appear e)
        {
            if (e.Window == _controller)
            {
                StateController<PauseController>.Instance.PauseBy(this);
            }
        }

        void OnHide(Window_Hide e)
        {
            if (e.Window == _controller)
            {
                StateController<PauseController>.Instance.UnpauseBy(this);
            }
        }

        void OnDisappear(Window_Disappear e)
        {
            if (e.Window == _controller)
            {
                if (!retry)
                {
                    StateController<ScenesController>.Instance.ToMenu();
                }
            }
        }
    }
}
