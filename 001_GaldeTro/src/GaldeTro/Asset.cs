/*
 * Looks up assets through Bundle and Lua source text from the static lua table, where each entry
 * is keyed by module path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace GaldeTro
{
    public class Asset
    {
        public static Dictionary<string, string> lua= new Dictionary<string, string>();
        public static int MaxHeroPack = 1;
        public static int MaxSkillPack = 1;

        public static T GetAsset<T>(string path) where T:Object
        {
            return Bundle.GetAsset<T>(path);
        }

        public static string GetLua(string path)
        {
            // A path that is missing from lua throws KeyNotFoundException.
            return lua[path];
        }
    }
}
