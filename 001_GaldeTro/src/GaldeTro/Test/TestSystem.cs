/*
 * A GameManager variant for startup that keeps a single instance, loads text bundles and fonts in
 * Awake, and connects to the local server one frame after Start. LoadLuaBundle decrypts every text
 * asset in each bundle under the bin folder into Asset.lua, keyed by bundle file and asset name.
 * LoadFonts takes three font assets from one bundle.
 */
using GaldeTro.Net;
using System.Collections;
using System.IO;
using TMPro;
using UnityEngine;

namespace GaldeTro.Test
{
    public class TestSystem : GameManager
    {
        public override void Awake()
        {
            // When Instance is already set, this object is destroyed and none of the loading runs
            // again.
            if (Instance != null)
            {
                Destroy(gameObject);
                return;
            }
            base.Awake();

            LoadLuaBundle();
            LoadFonts();
        }

        public static void LoadFonts()
        {
            AssetBundle asset = AssetBundle.LoadFromFile(Application.persistentDataPath + "/sys/font");
            // Each font is stored under a fixed key.
            Instance.Fonts.Add("kaiti", asset.LoadAsset<TMP_FontAsset>("kaiti"));
            Instance.Fonts.Add("hupo", asset.LoadAsset<TMP_FontAsset>("hupo"));
            Instance.Fonts.Add("lishu", asset.LoadAsset<TMP_FontAsset>("lishu"));
            // Unload(false) releases the bundle but keeps the font assets already loaded.
            asset.Unload(false);
        }
        public override void Update()
        {
            base.Update();

        }

        public IEnumerator Start()
        {
            yield return null;
            // Connect(true) targets the local machine.
            StartCoroutine(Client.Instance.Connect(true));
            
        }

        public static void LoadLuaBundle()
        {
            // Skips when Asset.lua already has entries, so repeated calls load only once.
            if (Asset.lua.Count > 0)
            {
                return;
            }
            DirectoryInfo folder = new DirectoryInfo(Application.persistentDataPath + "/bin");
            FileInfo[] files = folder.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                AssetBundle asset = AssetBundle.LoadFromFile(files[i].FullName);
                string[] assetNames = asset.GetAllAssetNames();
                for (int j = 0; j < assetNames.Length; j++)
                {
                    string name = Path.GetFileNameWithoutExtension(assetNames[j]);
                    string text = Core.Decrypt(asset.LoadAsset<TextAsset>(assetNames[j]).text);
                    // Example: file cards holding assets/x/skill.txt gives the key cards/skill,
                    // with the decrypted text as its value.
                    Asset.lua.Add(files[i].Name + "/" + name, text);
                }
                // The text has already been read out, so unloading with false loses nothing.
                asset.Unload(false);
            }
        }
    }
}
