using System;
using System.IO;
using UnityEngine;

namespace GaldeTro
{
    public class Bundle
    {
        public static Dict<string, AssetBundle> data = new Dict<string, AssetBundle>();

        /// <summary>
        /// The directory names the bundle and the file name names the asset. A path with no '/'
        /// uses bundle "".
        /// </summary>
        public static T GetAsset<T>(string path) where T:UnityEngine.Object
        {
            string d = Core.GetDirectoryName(path);
            string f = Path.GetFileName(path);
            if (!data.ContainsKey(d))
            {
                AddBundle(d);
            }
            // A path ending in '/' still opens the bundle but returns null, and so does a bundle
            // that could not be opened (it is tried again on the next call).
            return f?.Length>0 && data.ContainsKey(d)? data[d].LoadAsset<T>(f):default;
        }

        public static void AddBundle(string path)
        {
            // At most six bundles stay open. Adding a seventh first unloads the entry at index 0.
            // Unload(false) keeps assets already loaded from it alive.
            if(data.Count > 5)
            {
                data.GetValue(0).Unload(false);
                data.RemoveAt(0);
            }
            AssetBundle a = LoadFromFile(path);
            if (a != null) data.Add(path, a);
        }

        public static void RemoveAllBundle()
        {
            while (data.Count > 0)
            {
                data.GetValue(0).Unload(false);
                data.RemoveAt(0);
            }
        }

        public static bool HasBundle(string path)
        {
            return data.ContainsKey(path);
        }

        public static AssetBundle LoadFromFile(string path)
        {
            return AssetBundle.LoadFromFile(Application.persistentDataPath + "/" + path);
        }
    }
}
