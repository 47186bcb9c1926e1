// Stand-in for UnityEngine.Resources (Unity is not available here): returns the assets the host added with Resources.Add.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Resources
    {
        private static readonly List<KeyValuePair<string, Object>> s_Assets = new List<KeyValuePair<string, Object>>();

        private Resources()
        {
        }

        /// <summary>
        /// Unity's Resources has no such method. Entries are only appended, so a second Add on the
        /// same path keeps the first one, and Load returns the earliest entry whose asset fits the
        /// requested type.
        /// </summary>
        public static void Add(string path, Object asset)
        {
            s_Assets.Add(new KeyValuePair<string, Object>(Normalize(path), asset));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            foreach (KeyValuePair<string, Object> entry in s_Assets)
            {
                if (string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase))
                {
                    Object match = Match(entry.Value, systemTypeInstance);
                    if (match != null)
                    {
                        return match;
                    }
                }
            }
            return null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object[] LoadAll(string path)
        {
            return LoadAll(path, typeof(Object));
        }

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            string key = Normalize(path);
            List<Object> result = new List<Object>();
            foreach (KeyValuePair<string, Object> entry in s_Assets)
            {
                bool under = key.Length == 0
                    || string.Equals(entry.Key, key, StringComparison.OrdinalIgnoreCase)
                    || entry.Key.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase);
                if (under)
                {
                    Object match = Match(entry.Value, systemTypeInstance);
                    if (match != null)
                    {
                        result.Add(match);
                    }
                }
            }
            return result.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            Object[] all = LoadAll(path, typeof(T));
            T[] result = new T[all.Length];
            for (int i = 0; i < all.Length; i++)
            {
                result[i] = (T)all[i];
            }
            return result;
        }

        internal static void Clear()
        {
            s_Assets.Clear();
        }

        private static Object Match(Object asset, Type type)
        {
            if (Object.IsNull(asset))
            {
                return null;
            }
            if (type.IsInstanceOfType(asset))
            {
                return asset;
            }
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(type))
            {
                return go.GetComponent(type);
            }
            return null;
        }

        private static string Normalize(string path)
        {
            return (path ?? "").Replace('\\', '/').Trim('/');
        }
    }
}
