using GaldeTro;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using XLua;

/// <summary>
/// Lives across scenes. Holds the client's shared state (status, the server's op token, the send
/// gate, translation tables) and the Lua modules that the game reads its glue from.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager Instance;
    public static string version = "1.0.0";

    /// <summary>
    /// 1 Login, 2 connected, 3/4/5 register/reset/find form, 6 logged in, 100 Menu, 150 Single,
    /// 500 Game.
    /// </summary>
    public static int status;
    public static int op;
    public static bool send = true;
    public static bool dataComplete;
    public static bool reconnect;
    public static bool InGame;
    /// <summary>
    /// Heroes a player must own before banning.
    /// </summary>
    public static int ban = 5;

    public static Dictionary<string, string> Trans = new Dictionary<string, string>();
    public static Dictionary<string, ANumTrans> NumTrans = new Dictionary<string, ANumTrans>();
    public static Dictionary<Tier, Sprite> TierSprites = new Dictionary<Tier, Sprite>();
    /// <summary>
    /// Hero image bundles opened by LoadHeroImage, by directory under persistentDataPath.
    /// </summary>
    public static Dictionary<string, AssetBundle> cache = new Dictionary<string, AssetBundle>();

    public Dictionary<string, TMP_FontAsset> Fonts = new Dictionary<string, TMP_FontAsset>();
    public bool loading;
    public Coroutine LoadCor;

    private static LuaEnv env;
    private static Dictionary<string, LuaTable> modules = new Dictionary<string, LuaTable>();

    public virtual void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public virtual void Update()
    {
    }

    /// <summary>
    /// Value name of Lua module file ("msg/system"), converted to T. The module runs once, on
    /// first use, from its text in Asset.lua.
    /// </summary>
    public static T GetVar<T>(string file, string name)
    {
        if (!modules.TryGetValue(file, out LuaTable module))
        {
            module = RunLua(file);
        }
        return module.Get<T>(name);
    }

    /// <summary>
    /// Runs the module again, so its values are read anew.
    /// </summary>
    public static void ReloadLua(string module)
    {
        RunLua(module);
    }

    private static LuaTable RunLua(string file)
    {
        if (env == null)
        {
            env = new LuaEnv();
        }
        LuaTable module = env.NewTable();
        LuaTable meta = env.NewTable();
        meta.Set("__index", env.Global);
        module.SetMetaTable(meta);
        env.DoString(Asset.GetLua(file), file, module);
        modules[file] = module;
        return module;
    }

    /// <summary>
    /// Loads a portrait from the bundle named by path's directory and shows it on player if it
    /// still shows the same hero and skin. One load runs at a time.
    /// </summary>
    public IEnumerator LoadHeroImage(Player player, string path, string hero, int skin)
    {
        while (loading)
        {
            yield return null;
        }
        loading = true;
        string directory = Core.GetDirectoryName(path);
        if (!cache.TryGetValue(directory, out AssetBundle ab))
        {
            AssetBundleCreateRequest request = AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/" + directory);
            yield return request;
            ab = request.assetBundle;
            if (ab != null)
            {
                cache.Add(directory, ab);
            }
        }
        if (ab != null)
        {
            AssetBundleRequest asset = ab.LoadAssetAsync<Sprite>(Path.GetFileName(path));
            yield return asset;
            Sprite sprite = asset.asset as Sprite;
            if (sprite != null && player != null && player.Hero == hero && player.Skin == skin)
            {
                player.m_Image.sprite = sprite;
            }
        }
        loading = false;
    }
}
