/*
 * Lives payloads for EventManager, whose handlers are keyed by the struct's type, so each of these
 * structs is its own channel.
 */
using EvbeRo.State.Common;

namespace EvbeRo.Events
{
    public struct Lives_CountChange
    {
        public int Lives;

        public Lives_CountChange(int lives)
        {
            Lives = lives;
        }
    }

    public struct Lives_TimerChange
    {
        public bool IsAvailable;
        public TimeDelta Timer;

        public Lives_TimerChange(bool isAvailable, TimeDelta timer)
        {
            IsAvailable = isAvailable;
            Timer = timer;
        }
    }

    /// <summary>
    /// Its fields match Lives_TimerChange, but as a separate struct it reaches separate handlers.
    /// </summary>
    public struct Lives_ImmortalTimerChange
    {
        public bool IsAvailable;
        public TimeDelta Timer;

        public Lives_ImmortalTimerChange(bool isAvailable, TimeDelta timer)
        {
            IsAvailable = isAvailable;
            Timer = timer;
        }
    }
}
