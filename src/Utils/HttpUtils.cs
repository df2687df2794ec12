using System;
using CI.HttpClient;
using EvbeRo.Configs;
using UnityEngine;

namespace EvbeRo.Utils
{
    public static class HttpUtils
    {
        static readonly HttpClient _client = new HttpClient();

        public static void GetRequest(string url, Action<HttpResponseMessage> onDone)
        {
            _client.Get(new Uri(url), onDone);
        }

        public static void PostRequest(string url, string body, Action<HttpResponseMessage> onDone)
        {
            _client.Post(new Uri(url), body, onDone);
        }

        /// <summary>
        /// The save server serves each language's locale, e.g. http://host/locale/LocaleRussian.xml.
        /// </summary>
        public static string GetLocaleLink(SystemLanguage lang) => new Uri(new Uri(GeneralConfigs.SaveLink), "locale/" + GetLocaleFilename(lang)).ToString();

        /// <summary>
        /// Name of a downloaded locale in the save folder, e.g. LocaleEnglish.xml.
        /// </summary>
        public static string GetLocaleFilename(SystemLanguage lang) => string.Format("Locale{0}.xml", lang);
    }
}
