// Stand-in for Unity's Input (Unity is a host program and is not rebuilt): only the key the game reads,
// the device's back button (KeyCode.Escape). Engine.PressKey presses a key for the next frame, the one
// frame where GetKeyDown sees it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }

    public static class Input
    {
        // The frame in which each key went down.
        internal static readonly Dictionary<KeyCode, int> downAt = new Dictionary<KeyCode, int>();

        public static bool GetKeyDown(KeyCode key)
        {
            int frame;
            return downAt.TryGetValue(key, out frame) && frame == Time.frameCount;
        }
    }
}
