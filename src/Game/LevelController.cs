using UnityEngine.Events;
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
    }
}
