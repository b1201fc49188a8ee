/*
 * Keeps hero metadata tables in one global HeroManager and plays skill voice lines for shared
 * skins. InitHeroInfo runs two loader actions fetched from GameManager once, then marks every hero
 * named in PackInfo as origin, so HeroList must already hold each such name. PlayShareSkill reads
 * the sharer's hero and skin from ShareSkin and picks a clip in one of three ways: the hero owns
 * the skill, a hero skill shares its last underscore part, or neither. The last two load an audio
 * bundle into Core.cache first and fall back to other clip names.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GaldeTro;
using System.Linq;

/// <summary>
/// Hero name and skin number stored for a shared-skin ID in ShareSkin.
/// </summary>
public class SkinInfo
{
    public string hero;
    public byte skin;
}

public class HeroManager : MonoBehaviour
{
    public static HeroManager Instance;
    public Sprite Glass0;
    public Sprite Glass1;
    public Sprite Glass2;
    public Sprite Glass3;

    public Dictionary<string, Hero> HeroList = new Dictionary<string, Hero>();

    //武将类型 包-阵营-[出身，性别，利器攻击范围，武将牌] => 基础
    public Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>> PackInfo = new Dictionary<string, Dictionary<string, Dictionary<string, List<string>>>>();
    public Dictionary<string, Dictionary<string, List<string>>> SpecialSkillPlay = new Dictionary<string, Dictionary<string, List<string>>>();
    public List<string> PackSort = new List<string>();
    public Dictionary<string, string> PackTrans = new Dictionary<string, string>();
    //武将改变 武将牌 => <SKIN_ID， 武将名>
    public Dictionary<string, Dictionary<byte, string>> PackCollect = new Dictionary<string, Dictionary<byte, string>>();
    public Dictionary<string, bool> CardBuffTip = new Dictionary<string, bool>();
    // 分享武将ID => 分享信息(武将, 皮肤)
    public Dictionary<short, SkinInfo> ShareSkin = new Dictionary<short, SkinInfo>();
    // 两面性和卧龙&风雏技能列表
    public Dictionary<string, string[]> MultiStatus = new Dictionary<string, string[]>();
    public List<string> HideExtra = new List<string>();
    //武将包=>武将列表
    public Dictionary<string, List<string>> NewHero = new Dictionary<string, List<string>>();

    private bool isInitHeroInfo;


    /// <summary>
    /// Keeps only keys found in PackSort, in PackSort's order, and drops any others; e.g. PackSort
    /// [a, b, c] with keys [c, a, x] gives [a, c].
    /// </summary>
    public List<string> Sort(List<string> keys)
    {
        List<string> sort = new List<string>();
        foreach (string pack in PackSort)
        {
            if (keys.Contains(pack)) sort.Add(pack);
        }
        return sort;
    }

    public List<string> GetEmptyList() => new List<string>();
    public Dictionary<byte, string> GetEmptyDict3() => new Dictionary<byte, string>();
    public Dictionary<string, List<string>> GetEmptyDict1() => new Dictionary<string, List<string>>();
    public Dictionary<string, Dictionary<string, List<string>>> GetEmptyDict2() => new Dictionary<string, Dictionary<string, List<string>>>();


    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        Glass0 = Asset.GetAsset<Sprite>("img/player/glass0");
        Glass1 = Asset.GetAsset<Sprite>("img/player/glass1");
        Glass2 = Asset.GetAsset<Sprite>("img/player/glass2");
        Glass3 = Asset.GetAsset<Sprite>("img/player/glass3");
    }

    /// <summary>
    /// The skin must be a key in ShareSkin, or the lookup throws.
    /// </summary>
    public IEnumerator PlayShareSkill(string skill, short skin, string file, string none, bool other = false)
    {
        SkinInfo info = ShareSkin[skin];
        Hero hero = Core.GetHero(info.hero);
        string replace = null;
        // Suffix after the last underscore; e.g. skill "a_b_c" gives "c", so a hero skill ending
        // in "_c" becomes the replacement.
        string replaceStr = skill.Split('_').Last();
        bool ownsSkill = false;
        // Stops at an exact match; otherwise the last suffix match seen across Skill and then
        // AddSkill stays in replace.
        foreach (string sk in hero.Skill)
        {
            if (sk == skill) { ownsSkill = true; break; }
            if (sk.Split("_").Last() == replaceStr) replace = sk;
        }
        if (hero.AddSkill != null)
        {
            foreach (string sk in hero.AddSkill)
            {
                if (sk == skill) { ownsSkill = true; break; }
                if (sk.Split("_").Last() == replaceStr) replace = sk;
            }
        }
        if (ownsSkill)
        {
            // The file must contain skill; the clip name starts at its first occurrence, e.g. file
            // "x_sk1" with skill "sk1" gives "sk1".
            string index = file[file.IndexOf(skill)..];
            Skill skillData = Core.GetSkill(skill);
            if (skillData != null && skillData.audioother != null && skillData.audioother.Contains(info.hero))
            {
                index = info.hero + "_" + index;
            }
            // A converted skin uses Core.ConvertSkinIndex as both folder and clip suffix;
            // otherwise the raw skin number is used. A data value of 0 gives the bare "skin"
            // folder.
            if (Core.IsConvertSkin(info.skin))
            {
                StartCoroutine(Core.PlaySE(string.Format("skin{0}/{1}/{2}_{3}", skillData.data == 0 ? "" : skillData.data, Core.ConvertSkinIndex(info.skin), index, Core.ConvertSkinIndex(info.skin)), true));
            }
            else
            {
                StartCoroutine(Core.PlaySE(string.Format("skin{0}/{1}/{2}_{3}", skillData.data == 0 ? "" : skillData.data, info.skin, index, info.skin), true));
            }
        }
        else
        {
            // No owned or matching skill, so the clip comes from the hero's own skin bundle.
            if (replace == null)
            {
                int index = info.skin;
                if (Core.IsConvertSkin(index)) index = Core.ConvertSkinIndex(index);
                // e.g. Data 2 and index 5 give "skin2/5"; Data 0 gives "skin/5".
                string path = string.Format("skin{0}/{1}", hero.Data == 0 ? "" : hero.Data, index);
                yield return StartCoroutine(Core.LoadAudioBundle(path));
                // Loads again until Core.cache holds the bundle for path, since its clips are
                // looked up next.
                while (!Core.cache.ContainsKey(path))
                {
                    yield return StartCoroutine(Core.LoadAudioBundle(path));
                }
                AssetBundle bundle = Core.cache[path];
                // Tries file_index first, then the part of file after its first underscore, and
                // plays none otherwise.
                string match = string.Format("{0}_{1}", file, index);
                if (bundle.Contains(match))
                {
                    StartCoroutine(Core.PlaySE(path + "/" + match, true));
                }
                else
                {
                    int underscore = file.IndexOf('_');
                    if (underscore < 0)
                    {
                        StartCoroutine(Core.PlaySE(none, true));
                    }
                    else
                    {
                        // e.g. file "a_b" with index 5 tries "a_b_5", then "b_5".
                        match = string.Format("{0}_{1}", file[(underscore + 1)..], index);
                        if (bundle.Contains(match))
                        {
                            StartCoroutine(Core.PlaySE(path + "/" + match, true));
                        }
                        else
                        {
                            StartCoroutine(Core.PlaySE(none, true));
                        }
                    }
                }
            }
            else
            {
                // Uses the bundle of the hero's matching skill; a null skill or data 0 gives the
                // bare "skin" folder.
                int index = info.skin;
                Skill replaceSkill = Core.GetSkill(replace);
                if (Core.IsConvertSkin(index)) index = Core.ConvertSkinIndex(index);
                string path;
                if (Core.IsConvertSkin(info.skin))
                {
                    path = string.Format("skin{0}/{1}", replaceSkill == null || replaceSkill.data == 0 ? "" : replaceSkill.data, Core.ConvertSkinIndex(info.skin));
                }
                else
                {
                    path = string.Format("skin{0}/{1}", replaceSkill == null || replaceSkill.data == 0 ? "" : replaceSkill.data, info.skin);
                }
                yield return StartCoroutine(Core.LoadAudioBundle(path));
                while (!Core.cache.ContainsKey(path))
                {
                    yield return StartCoroutine(Core.LoadAudioBundle(path));
                }
                AssetBundle bundle = Core.cache[path];
                // Swaps the requested skill name for the hero's matching skill name.
                string match = string.Format("{0}_{1}", file.Replace(skill, replace), index);
                if (bundle.Contains(match))
                    StartCoroutine(Core.PlaySE(path + "/" + match, true));
                else
                {
                    // When that clip is absent, plays the name from the replacement skill onward,
                    // prefixed with the hero name if the skill lists the hero in audioother.
                    string fallback = match[match.IndexOf(replace)..];
                    if (replaceSkill != null && replaceSkill.audioother != null && replaceSkill.audioother.Contains(info.hero))
                    {
                        fallback = info.hero + "_" + fallback;
                    }
                    StartCoroutine(Core.PlaySE(path + "/" + fallback, true));
                }
            }
        }

    }

    public void InitHeroInfo()
    {
        if (isInitHeroInfo) return;
        // LoadInfo runs before LoadHero, both fetched under "hero/load".
        GameManager.GetVar<System.Action>("hero/load", "LoadInfo")();
        GameManager.GetVar<System.Action>("hero/load", "LoadHero")();
        foreach (var pack in PackInfo)
        {
            //武将包-种族-列表，列表中的武将给为源武将：
            foreach (var column in pack.Value)
            {
                foreach (var group in column.Value)
                {
                    foreach (string heroName in group.Value)
                    {
                        // A PackInfo name missing from HeroList throws here and leaves
                        // isInitHeroInfo false, so the next call reruns the loaders.
                        HeroList[heroName].origin = true;
                    }
                }
            }
        }
        isInitHeroInfo = true;
    }
}
