using System;
using CI.HttpClient;
using UnityEngine;

namespace EvbeRo.Utils
{
    public static class HttpUtils
    {
        public static void GetRequest(string url, Action<HttpResponseMessage> onDone)
        {
            throw new NotImplementedException();
        }

        public static void PostRequest(string url, string body, Action<HttpResponseMessage> onDone)
        {
            throw new NotImplementedException();
        }

        public static string GetLocaleLink(SystemLanguage lang)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Name of a downloaded locale in the save folder, e.g. LocaleEnglish.xml.
        /// </summary>
        public static string GetLocaleFilename(SystemLanguage lang) => string.Format("Locale{0}.xml", lang);
    }
}
