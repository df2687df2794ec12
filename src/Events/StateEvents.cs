/*
 * App, currency, booster, connection, save, notification and language payloads, each dispatched by
 * EventManager under its own struct type.
 */
using EvbeRo.State;
using UnityEngine;

namespace EvbeRo.Events
{
    /// <summary>
    /// LevelController handles a focus loss during play by showing the PauseWindow.
    /// </summary>
    public struct State_AppFocus
    {
        public bool Focus;

        public State_AppFocus(bool focus)
        {
            Focus = focus;
        }
    }

    public struct Coins_CountChange
    {
        public int Coins;

        public Coins_CountChange(int coins)
        {
            Coins = coins;
        }
    }

    public struct Booster_CountChange
    {
        /// <summary>
        /// Pairing a BoosterName with a count lets one event type serve every booster.
        /// </summary>
        public BoosterName Booster;
        public int Count;

        public Booster_CountChange(BoosterName booster, int count)
        {
            Booster = booster;
            Count = count;
        }
    }

    public struct Connection_Change
    {
        public bool IsConnected;

        public Connection_Change(bool isConnected)
        {
            IsConnected = isConnected;
        }
    }

    public struct Download_SaveUploaded
    {
    }

    public struct Notification_Switch
    {
        public bool Enabled;

        public Notification_Switch(bool enabled)
        {
            Enabled = enabled;
        }
    }

    public struct Settings_LanguageChange
    {
        /// <summary>
        /// Unity's SystemLanguage value, hence the UnityEngine using.
        /// </summary>
        public SystemLanguage Language;

        public Settings_LanguageChange(SystemLanguage language)
        {
            Language = language;
        }
    }
}
