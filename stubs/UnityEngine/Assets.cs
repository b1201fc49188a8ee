// Part of the stand-in of the Unity engine (asset bundles and assets), not the engine itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_Bytes = Array.Empty<byte>();

        public string text
        {
            get
            {
                byte[] b = m_Bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        public byte[] bytes => m_Bytes;
    }

    public class Texture : Object { }

    public enum TextureFormat
    {
        RGBA32 = 4,
    }

    public class Texture2D : Texture
    {
        internal readonly int m_Width, m_Height;
        internal Color32[] m_Pixels;

        internal Texture2D() { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color32[Math.Max(0, width * height)];
        }

        public void SetPixels32(Color32[] colors)
        {
            if (colors != null) m_Pixels = (Color32[])colors.Clone();
        }

        /// <summary>
        /// Does nothing here, while Unity's Apply uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        internal Texture2D m_Texture;

        internal Sprite() { }

        /// <summary>
        /// Rect and pivot are ignored here, while a Unity sprite keeps them as its area of the
        /// texture and its pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { m_Texture = texture, name = texture?.name ?? "" };
    }

    public sealed class AudioClip : Object
    {
        internal AudioClip() { }

        /// <summary>
        /// Returns true without loading anything, while Unity loads the clip's audio data first.
        /// </summary>
        public bool LoadAudioData() => true;
    }

    /// <summary>A bundle file is a zip archive; its entries are the assets.</summary>
    public class AssetBundle : Object
    {
        // A character sheet: 12 frames a row, 8 rows.
        const int SubAssetPlaceholders = 96;
        static readonly HashSet<string> s_Loaded = new HashSet<string>(StringComparer.Ordinal);

        internal string m_Path;
        internal readonly Dictionary<string, byte[]> m_Entries = new Dictionary<string, byte[]>(StringComparer.Ordinal);
        internal readonly Dictionary<(string, Type), Object> m_Cache = new Dictionary<(string, Type), Object>();

        internal static void ForgetAll() => s_Loaded.Clear();

        public static AssetBundle LoadFromFile(string path)
        {
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            string full = Path.GetFullPath(path);
            if (s_Loaded.Contains(full))
            {
                Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            var bundle = new AssetBundle { m_Path = full, name = Path.GetFileName(path) };
            try
            {
                using ZipArchive zip = ZipFile.OpenRead(full);
                foreach (ZipArchiveEntry e in zip.Entries)
                {
                    if (e.FullName.EndsWith("/")) continue;
                    using Stream s = e.Open();
                    var ms = new MemoryStream();
                    s.CopyTo(ms);
                    bundle.m_Entries[e.FullName.Replace('\\', '/').ToLowerInvariant()] = ms.ToArray();
                }
            }
            catch (InvalidDataException)
            {
                Debug.LogError("Failed to read data for the AssetBundle '" + path + "'.");
                return null;
            }
            s_Loaded.Add(full);
            return bundle;
        }

        /// <summary>
        /// Loads the bundle before returning, while Unity's request loads it over later frames; the
        /// other Async methods here do the same.
        /// </summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) =>
            new AssetBundleCreateRequest { m_Bundle = LoadFromFile(path) };

        public string[] GetAllAssetNames() => m_Entries.Keys.ToArray();

        public bool Contains(string name) => FindEntry(name) != null;

        string FindEntry(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string n = name.Replace('\\', '/').ToLowerInvariant();
            if (m_Entries.ContainsKey(n)) return n;
            foreach (string key in m_Entries.Keys)
            {
                string file = key.Substring(key.LastIndexOf('/') + 1);
                if (file == n) return key;
                int dot = file.LastIndexOf('.');
                if ((dot > 0 ? file.Substring(0, dot) : file) == n) return key;
            }
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object
        {
            if (m_Destroyed) return null;
            string key = FindEntry(name);
            return key == null ? null : (T)Make(key, typeof(T));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object =>
            new AssetBundleRequest { m_Asset = LoadAsset<T>(name) };

        /// <summary>
        /// Sub-assets of an entry: the entries name_0, name_1 ... if the bundle has them, else the
        /// entry itself followed by blank placeholders (a sprite sheet's slices are not recorded).
        /// </summary>
        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object
        {
            string key = FindEntry(name);
            var parts = new List<T>();
            for (int i = 0; ; i++)
            {
                string part = FindEntry(name + "_" + i);
                if (part == null) break;
                parts.Add((T)Make(part, typeof(T)));
            }
            if (parts.Count > 0 || key == null) return parts.ToArray();
            parts.Add((T)Make(key, typeof(T)));
            string baseName = parts[0].name;
            for (int i = 1; i < SubAssetPlaceholders; i++)
            {
                parts.Add((T)Create(typeof(T), baseName + "_" + i, null));
            }
            return parts.ToArray();
        }

        Object Make(string key, Type type)
        {
            if (m_Cache.TryGetValue((key, type), out Object cached)) return cached;
            string file = key.Substring(key.LastIndexOf('/') + 1);
            int dot = file.LastIndexOf('.');
            Object o = Create(type, dot > 0 ? file.Substring(0, dot) : file, m_Entries[key]);
            m_Cache[(key, type)] = o;
            return o;
        }

        /// <summary>
        /// Only a text asset gets the entry's bytes: a GameObject comes back empty, a texture has
        /// no size or pixels, and other types are blank objects, whatever the entry holds. Unity
        /// instead decodes the stored asset and gives null when it is not of the requested type.
        /// </summary>
        static Object Create(Type type, string name, byte[] data)
        {
            Object o;
            if (type == typeof(Object) || type == typeof(TextAsset)) o = new TextAsset { m_Bytes = data ?? Array.Empty<byte>() };
            else if (type == typeof(GameObject)) o = new GameObject(name, true);
            else if (type == typeof(Texture) || type == typeof(Texture2D)) o = new Texture2D();
            else o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Destroyed) return;
            if (unloadAllLoadedObjects)
                foreach (Object o in m_Cache.Values) o.m_Destroyed = true;
            m_Cache.Clear();
            m_Entries.Clear();
            if (m_Path != null) s_Loaded.Remove(m_Path);
            m_Destroyed = true;
        }

        public AsyncOperation UnloadAsync(bool unloadAllLoadedObjects)
        {
            Unload(unloadAllLoadedObjects);
            return new AsyncOperation();
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_Bundle;
        public AssetBundle assetBundle => m_Bundle;
    }

    public class AssetBundleRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }
}
