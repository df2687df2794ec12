/*
 * Provides translated strings from two tables: a default one loaded from the embedded Russian
 * locale, and a current one for the chosen language. The current table comes from a downloaded
 * file when the CRC32 stored in state matches that file, and from the embedded asset otherwise.
 * Downloads are fetched over HTTP, compared by CRC32, written to persistent storage and recorded
 * in the saved state. The tables themselves change only when a reload runs, and lookups use the
 * current table when it has entries, falling back to the default one.
 */
using EvbeRo.Events;
using EvbeRo.State.Locale;
using EvbeRo.Utils;
using EvbeRo.Utils.XmlUtils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;
using EvbeRo.Configs;
using CI.HttpClient;

namespace EvbeRo.State
{
    public class LocaleController : StateController<LocaleController>
    {
        Locale.State _state = new Locale.State();

        /// <summary>
        /// Always the embedded Russian table. It is used whenever the current table is empty, for
        /// example when locales are disabled and that table is never filled.
        /// </summary>
        Dictionary<string, string> _defaultLocale = new Dictionary<string, string>();
        Dictionary<string, string> _currentLocale = new Dictionary<string, string>();

        public LocaleController(GameState owner) : base(owner) { }


        public override void Load(XmlNode node)
        {
            _state.Load(node);
        }


        /// <summary>
        /// The current table is loaded only when locales are enabled; the default table is loaded
        /// regardless.
        /// </summary>
        public override void PostLoad()
        {
            if (GeneralConfigs.EnableLocales)
                ReloadCurrentLocale();
            ReloadDefaultLocale();
        }


        public override void Save(XmlElement elem)
        {
            _state.Save(elem);
        }


        /// <summary>
        /// Runs asynchronously. OnLocaleRequestDone may store a newer file but does not reload
        /// either table.
        /// </summary>
        public void TryCheckNewLocale()
        {
            if (GeneralConfigs.EnableLocales)
                HttpUtils.GetRequest(HttpUtils.GetLocaleLink(CurrentLocale), OnLocaleRequestDone);
        }


        public void TryRefreshLocale()
        {
            if (GeneralConfigs.EnableLocales)
                ReloadCurrentLocale();
        }


        public SystemLanguage CurrentLocale
        {
            get => _state.CurrentLocale;
            // Stores the language after FixLanguage, reloads the current table, announces the
            // change and saves the game.
            set
            {
                _state.CurrentLocale = value.FixLanguage();
                ReloadCurrentLocale();

                EventManager.Fire(new Settings_LanguageChange(_state.CurrentLocale));

                Owner.Save();
            }
        }


        /// <summary>
        /// True only for ids with a non-empty translation in the table Trans would use.
        /// </summary>
        public bool CanTrans(string string_id) => !string.IsNullOrEmpty(LangUtils.GetFromDict(_currentLocale.Count > 0 ? _currentLocale : _defaultLocale, string_id, string.Empty));

        public string Trans(string string_id)
        {
            var txt = LangUtils.GetFromDict(_currentLocale.Count > 0 ? _currentLocale : _defaultLocale, string_id, string.Empty);

            // With no translation, the id itself is returned with %username% still replaced. For
            // example, an id "Hi %username%" becomes "Hi " followed by the current user's display
            // name.
            if (string.IsNullOrEmpty(txt))
            {
                if (string_id.Contains("%username%"))
                    return string_id.Replace("%username%", StateController<SocialController>.Instance.CurrentUser.DisplayName);
                else
                    return string_id;
            }
                
            if (txt.Contains("%username%"))           
                return txt.Replace("%username%", StateController<SocialController>.Instance.CurrentUser.DisplayName);          
            

            return txt;
        }

        public string TransWithFallback(string stringId, string fallbackStringId) => CanTrans(stringId) ? Trans(stringId) : Trans(fallbackStringId);

        /// <summary>
        /// If formatting throws, for example on a placeholder with no matching argument, the raw id
        /// is returned rather than the translated text.
        /// </summary>
        public string TransFormat(string string_id, params object[] args)
        {
            try
            {
                return string.Format(Trans(string_id), args);
            }
            catch
            {
                return string_id;
            }
        }

        #region Stuff

        private void ReloadDefaultLocale()
        {
            var lang = SystemLanguage.Russian;
            if (!LoadEmbeddedLocale(lang, _defaultLocale))
                Debug.LogFormat("LocaleController.ReloadDefaultLocale(). Loading embedded locale fail! {0}", lang.ToString());
        }

        /// <summary>Метод загрузки локализации интерфейса</summary>
        private bool ReloadCurrentLocale()
        {
            var lang = CurrentLocale;

            // Falls back to the embedded asset Configs/Locale plus the language name, such as
            // Configs/LocaleEnglish, when no valid download exists or it fails to load.
            if (CheckDownloadedLocaleExistsAndCorrect(lang) && LoadDownloadedLocale(lang, _currentLocale))
                return true;

            return LoadEmbeddedLocale(lang, _currentLocale);
        }

        private static bool LoadEmbeddedLocale(SystemLanguage lang, Dictionary<string, string> dict) => ReloadTransFromXmlDoc(XmlUtils.LoadXmlDocumentFromAssets(string.Format("Configs/Locale{0}", lang)), dict);

        private static bool LoadDownloadedLocale(SystemLanguage lang, Dictionary<string, string> dict) => ReloadTransFromXmlDoc(XmlUtils.LoadXmlDocumentFromSave(HttpUtils.GetLocaleFilename(lang), false), dict);

        /// <summary>Read xml file and load data to the given dictionary (it is cleared first).</summary>
        /// <param name="xmldoc">XmlDocument с файлом локализации</param>
        /// <returns>Успех загружки</returns>
        private static bool ReloadTransFromXmlDoc(XmlDocument xmldoc, Dictionary<string, string> dict)
        {
            // Cleared first, so a missing document leaves the table empty and Trans falls back to
            // the default table. Returns true for any non-null document, even one without a root
            // element.
            dict.Clear();

            if (xmldoc != null)
            {
                var xmltables = XmlUtils.SelectSingleNode(xmldoc, "root");
                if (xmltables != null)
                    foreach (XmlNode xmldesk in xmltables)
                        LoadTransText(xmldesk, string.Empty, dict);

                return true;
            }

            return false;
        }

        /// <summary>Рекурсивный метод для загрузки Xml таблицы локализации</summary>
        /// <param name="node">Xml таблица или описание текста</param>
        /// <param name="prefix">Локальный id</param>
        private static void LoadTransText(XmlNode node, string prefix, Dictionary<string, string> dict)
        {
            var text = XmlUtils.GetAttrValue(node, "text", string.Empty);
            // Ids join the element names below root with dots, so a Title element inside
            // Notification becomes Notification.Title. Elements without a text attribute only
            // extend the prefix.
            var id = string.IsNullOrEmpty(prefix) ? node.Name : string.Format("{0}.{1}", prefix, node.Name); // .. TABLE.ROW
            if (!string.IsNullOrEmpty(text))
            {
                if (!dict.ContainsKey(id))
                    dict.Add(id, text);
                else
                {
                    dict[id] = text;
                    Debug.LogFormat("Duplicate entries in loc file for '{0}'", id);
                }
            }

            foreach (XmlNode xmlnode in node)
                LoadTransText(xmlnode, id, dict);
        }

        private bool IsLocaleDownloading => false;

        private void OnLocaleRequestDone(HttpResponseMessage resp)
        {
            var text = resp != null && resp.IsSuccessStatusCode ? resp.ReadAsString() : string.Empty;

            if (!string.IsNullOrEmpty(text))
            {
                var crc = LangUtils.CRC32String(text);
                // Stores the text only when no valid copy exists or its CRC32 differs from the
                // file on disk.
                if (!CheckDownloadedLocaleExistsAndCorrect(CurrentLocale) || crc != GetDownloadedLocaleCrc32(CurrentLocale))
                    SaveNewDownloadedLocale(text, crc, CurrentLocale);
            }
            else
                Debug.LogFormat("Can't load locale which must");
        }

        private void SaveNewDownloadedLocale(string text, uint text_crc, SystemLanguage lang)
        {
            var path = GetDownloadedLocalePath(lang);

            try
            {
                File.WriteAllText(path, text);

                // Reading the file back and comparing CRC32 catches a bad write, and the throw
                // sends control to the cleanup below.
                if (GetDownloadedLocaleCrc32(lang) != text_crc)
                    throw new IOException(string.Format("Saving downloaded locale fail: {0}", path));

                var localeState = LangUtils.GetOrCreateFromDict(_state.LocaleStates, lang.ToString(), () => new LocaleState());
                localeState.Crc32 = text_crc;
                // Client must be 0 for CheckDownloadedLocaleExistsAndCorrect to accept the file.
                localeState.Client = 0;
            }
            catch (Exception)
            {
                // On any failure the file and its record are removed, so this language uses the
                // embedded locale. The game save below runs either way.
                File.Delete(path);
                _state.LocaleStates.Remove(lang.ToString());
            }

            Owner.Save();
        }

        private bool CheckDownloadedLocaleExistsAndCorrect(SystemLanguage lang)
        {
            var localeState = LangUtils.GetFromDict<LocaleState>(_state.LocaleStates, lang.ToString(), null);

            // A zero CRC32 is rejected, which also covers an unreadable file, since
            // GetDownloadedLocaleCrc32 returns 0 in that case.
            return localeState != null
                && localeState.Crc32 != 0
                && localeState.Crc32 == GetDownloadedLocaleCrc32(lang)
                && localeState.Client == 0;
        }

        private static uint GetDownloadedLocaleCrc32(SystemLanguage lang)
        {
            try
            {
                return LangUtils.CRC32String(File.ReadAllText(GetDownloadedLocalePath(lang)));
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private static string GetDownloadedLocalePath(SystemLanguage lang) => Path.Combine(Application.persistentDataPath, HttpUtils.GetLocaleFilename(lang));

        #endregion

    }
}
