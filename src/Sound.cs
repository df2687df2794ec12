using System;
using EvbeRo.Utils;

namespace EvbeRo
{
    public static class Sound
    {
        public static void Play(AudioEvent sound)
        {
            throw new NotImplementedException();
        }

        public static void PlayAll(AudioEvent sound)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The loop is keyed by its owner; StopLoop with the same owner ends it.
        /// </summary>
        public static void StartLoop(AudioEvent sound, object owner)
        {
            throw new NotImplementedException();
        }

        public static void StopLoop(object owner)
        {
            throw new NotImplementedException();
        }
    }
}
