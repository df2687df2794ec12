using System.Collections.Generic;
using EvbeRo.State;
using EvbeRo.Utils;
using UnityEngine;

namespace EvbeRo
{
    /// <summary>
    /// Sound cues go to the device's audio output, which is plain: a cue that plays is logged.
    /// Nothing plays while the sounds setting is off.
    /// </summary>
    public static class Sound
    {
        static readonly Dictionary<object, AudioEvent> _loops = new Dictionary<object, AudioEvent>();

        static bool IsOn => StateController<SettingsController>.Instance.SoundsOn;

        public static void Play(AudioEvent sound)
        {
            if (IsOn)
                Debug.LogFormat("Sound: {0}", sound);
        }

        public static void PlayAll(AudioEvent sound)
        {
            Play(sound);
        }

        /// <summary>
        /// The loop is keyed by its owner; StopLoop with the same owner ends it.
        /// </summary>
        public static void StartLoop(AudioEvent sound, object owner)
        {
            _loops[owner] = sound;
            if (IsOn)
                Debug.LogFormat("Sound loop: {0}", sound);
        }

        public static void StopLoop(object owner)
        {
            AudioEvent sound;
            if (_loops.Remove(owner, out sound) && IsOn)
                Debug.LogFormat("Sound loop stopped: {0}", sound);
        }
    }
}
