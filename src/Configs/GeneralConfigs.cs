using System;
using System.Collections.Generic;
using EvbeRo.State;

namespace EvbeRo.Configs
{
    /// <summary>
    /// Game-wide constants. Times are in seconds.
    /// </summary>
    public static class GeneralConfigs
    {
        public const int InitialCoins = 100;
        public const int MaxLives = 5;
        public const int LiveRestoreTime = 1800;
        /// <summary>
        /// Lives bought at once, each for LivePrice coins.
        /// </summary>
        public const int LiveRestoreAmount = 1;
        public const int LivePrice = 50;
        public const int AdditionalCoinsPerObj = 10;
        public const bool EnableLocales = true;

        /// <summary>
        /// A new player's stock; every BoosterName needs an entry.
        /// </summary>
        public static readonly Dictionary<BoosterName, int> BoosterInitialQuantity = new Dictionary<BoosterName, int>
        {
            { BoosterName.None, 0 },
            { BoosterName.SuperBellboy, 1 },
            { BoosterName.SuperHostess, 1 },
            { BoosterName.SuperCoon, 1 },
            { BoosterName.DjinnTonic, 1 },
            { BoosterName.Rocket, 1 },
        };

        /// <summary>
        /// The save server's upload address, from the environment variable SAVE_LINK (unset:
        /// null, and no upload reaches a server).
        /// </summary>
        public static string SaveLink => Environment.GetEnvironmentVariable("SAVE_LINK");
    }
}
