using System;
using System.Collections.Generic;
using System.IO.Hashing;
using System.Text;

namespace EvbeRo.Utils
{
    public static class LangUtils
    {
        public static string StringToBase64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        /// <summary>
        /// Throws FormatException when the text is not Base64.
        /// </summary>
        public static string StringFromBase64(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));

        public static uint CRC32String(string text) => Crc32.HashToUInt32(Encoding.UTF8.GetBytes(text));

        public static TValue GetFromDict<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key, TValue def)
        {
            TValue value;
            return dict.TryGetValue(key, out value) ? value : def;
        }

        /// <summary>
        /// For string keys, so that a caller names only the value type.
        /// </summary>
        public static TValue GetFromDict<TValue>(Dictionary<string, TValue> dict, string key, TValue def) =>
            GetFromDict<string, TValue>(dict, key, def);

        /// <summary>
        /// A missing key gets the factory's value, which is inserted and returned.
        /// </summary>
        public static TValue GetOrCreateFromDict<TKey, TValue>(Dictionary<TKey, TValue> dict, TKey key, Func<TValue> factory)
        {
            TValue value;
            if (!dict.TryGetValue(key, out value))
                dict[key] = value = factory();
            return value;
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
