/*
 * Window payloads for EventManager; most carry the WindowController involved, so a handler
 * subscribed to one type can tell which window the event is about.
 */
using System;
using EvbeRo.UI;

namespace EvbeRo.Events
{
    public struct Window_ActionEnqueued
    {
    }

    public struct Window_WindowEnqueued
    {
        /// <summary>
        /// The System.Type of the enqueued window, not an instance, hence the System using.
        /// </summary>
        public Type Type;

        public Window_WindowEnqueued(Type type)
        {
            Type = type;
        }
    }

    public struct Window_Appear
    {
        public WindowController Window;

        public Window_Appear(WindowController window)
        {
            Window = window;
        }
    }

    /// <summary>
    /// Appear, Show, Disappear and Hide are separate structs, so each has its own handler list in
    /// EventManager.
    /// </summary>
    public struct Window_Show
    {
        public WindowController Window;

        public Window_Show(WindowController window)
        {
            Window = window;
        }
    }

    public struct Window_Disappear
    {
        public WindowController Window;

        public Window_Disappear(WindowController window)
        {
            Window = window;
        }
    }

    public struct Window_Hide
    {
        public WindowController Window;

        public Window_Hide(WindowController window)
        {
            Window = window;
        }
    }

    /// <summary>
    /// The target WindowState and the Force flag travel with the window, so a handler can tell a
    /// forced change from a normal one.
    /// </summary>
    public struct Window_StateChange
    {
        public WindowController Window;
        public WindowController.WindowState State;
        public bool Force;

        public Window_StateChange(WindowController window, WindowController.WindowState state, bool force)
        {
            Window = window;
            State = state;
            Force = force;
        }
    }

    public struct Window_TopWindowChange
    {
        public WindowController Window;

        public Window_TopWindowChange(WindowController window)
        {
            Window = window;
        }
    }

    public struct Window_TryHideByBackground
    {
        public WindowController Window;

        public Window_TryHideByBackground(WindowController window)
        {
            Window = window;
        }
    }
}
