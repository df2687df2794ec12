using System.Linq;
using UnityEngine.Events;
using EvbeRo.Events;
using EvbeRo.State;
using EvbeRo.UI;
using EvbeRo.UI.Stage;

namespace EvbeRo.Game
{
    /// <summary>
    /// Starter of a level scene: the hotel, mood settings, stage UI and the level's events.
    /// </summary>
    public class LevelController : CommonStarter<LevelController>
    {
        public class GuestEvent : UnityEvent<Guest> { }
        public class SuiteEvent : UnityEvent<Suite> { }
        public class OrderEvent : UnityEvent<Order> { }

        public HotelConfig hotel;
        public Mood.Settings moodSettings;
        public StageUI stageUI;

        public GuestEvent OnGuestSpawned = new GuestEvent();
        public SuiteEvent OnSuitesChanged = new SuiteEvent();
        public OrderEvent OnOrderExpired = new OrderEvent();

        /// <summary>
        /// Taps and servant tasks are ignored while this is off.
        /// </summary>
        public bool IsPlaying { get; set; }

        /// <summary>
        /// Starts the current level: its objectives, then the goal intro, after which play is on and
        /// the clock runs.
        /// A cutscene scene has a LevelController too, and no level starts there.
        /// </summary>
        protected override void Start()
        {
            if (CutsceneController.Instance)
                return;
            StateController<ProgressController>.Instance.StartLevel();
            EventManager.Subscribe<Objective_Update>(this, OnObjectiveUpdate);
            EventManager.Subscribe<Game_ForceEnd>(this, e => EndLevel(false));
            EventManager.Subscribe<State_AppFocus>(this, e => { if (!e.Focus && IsPlaying) WindowManager.ShowWindow<PauseWindow>(); });
            var intro = FindObjectOfType<ObjectivesAwesome>();
            if (intro)
                intro.StartObjectives().AppendCallback(StartPlaying);
            else
                StartPlaying();
        }

        /// <summary>
        /// Play is on and the level clock starts counting.
        /// </summary>
        void StartPlaying()
        {
            IsPlaying = true;
            ObjectivesController.TimeObjective.Start();
        }

        /// <summary>
        /// Won when every active objective is complete; lost when one forces the end (a failed
        /// constraint, the time limit, no guests left).
        /// </summary>
        void OnObjectiveUpdate(Objective_Update e)
        {
            var active = ObjectivesController.All.Where(o => o.IsActive).ToList();
            if (active.All(o => o.IsComplete))
                End(true);
            else if (active.Any(o => o.ForceLevelEnd))
                End(false);
        }

        void End(bool win)
        {
            EventManager.Fire(new Game_End(win));
            EndLevel(win);
            if (win)
                WindowManager.ShowWindow<WinWindow>(w => w.Show());
            else
                WindowManager.ShowWindow<LevelFailedWindow>();
        }

        void EndLevel(bool win)
        {
            IsPlaying = false;
            EventManager.UnsubscribeAll(this);
            StateController<ProgressController>.Instance.EndLevel(win);
        }
    }
}
