/*
 * Limits the chosen language to a supported list, falling back to Russian for anything else. State
 * persists the current language together with a dictionary of LocaleState records keyed by name.
 * Each record holds a crc32 and a client number. After loading, the current language is normalised
 * again, so it always ends up in the supported list.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using EvbeRo.Utils.XmlUtils;

namespace EvbeRo.State.Locale
{
    static class Utils
    {
        public const SystemLanguage DefaultLanguage = SystemLanguage.Russian;

        /// <summary>
        /// The list holds only DefaultLanguage, so FixLanguage currently maps every other language
        /// to Russian.
        /// </summary>
        static List<SystemLanguage> _supportedLanguages = new List<SystemLanguage>()
          {DefaultLanguage};

        public static List<SystemLanguage> SupportedLanguages => _supportedLanguages;

        /// <summary>
        /// Extension method that returns lang unchanged when it is in the list, and DefaultLanguage
        /// otherwise.
        /// </summary>
        public static SystemLanguage FixLanguage(this SystemLanguage lang)
        {
            if (!_supportedLanguages.Contains(lang))
                return DefaultLanguage;

            return lang;
        }

        /// <summary>
        /// The device language run through FixLanguage; it is re-read on each access.
        /// </summary>
        public static SystemLanguage FixedSystemLanguage => FixLanguage(Application.systemLanguage);
    }

    internal class LocaleState : XmlNodeSerializable<LocaleState>
    {
        public uint Crc32;
        public int Client;

        public LocaleState Load(XmlNode node)
        {
            Crc32 = node.GetAttrValue("crc32", Crc32);
            Client = node.GetAttrValue("client", Client);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("crc32", Crc32);
            elem.AddAttrValue("client", Client);
        }
    }

    internal class State : XmlNodeSerializable<State>
    {
        /// <summary>
        /// Starts as the fixed device language, so a fresh state is valid before any load.
        /// </summary>
        public SystemLanguage CurrentLocale = Utils.FixedSystemLanguage;

        public Dictionary<string, LocaleState> LocaleStates = new Dictionary<string, LocaleState>();

        public State Load(XmlNode node)
        {
            CurrentLocale = node.GetAttrValue("current_locale", CurrentLocale);

            // Replaces the whole dictionary with the loaded one. The factory ignores the key and
            // creates an empty record for LoadNodeDict to fill.
            LocaleStates = node.LoadNodeDict<LocaleState>("locale", (name) => new LocaleState());

            // Applied after reading, so a saved language that is no longer supported falls back to
            // the default.
            CurrentLocale = Utils.FixLanguage(CurrentLocale);

            return this;
        }

        public void Save(XmlElement elem)
        {
            elem.AddAttrValue("current_locale", CurrentLocale);

            elem.SaveNodeDict<LocaleState>("locale", LocaleStates);
        }
    }
}
