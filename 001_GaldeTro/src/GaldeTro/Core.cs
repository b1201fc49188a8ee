/*
 * Gathers static helpers used across the game: building and sending protocol messages, reading
 * files and ban and skin tables, turning keys and tip markup into display text, and loading
 * bundles for skins and sound effects. Every message builder fills one shared Message, so a
 * returned message is valid only until the next CreateMessage call. Skin and audio loads run as
 * coroutines that queue themselves on the isLoadSkin and isLoad flags. At most one skin bundle and
 * three audio bundles are kept open. LoadScene empties these caches and clears isLoad when the
 * scene changes.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using GaldeTro.Net;
using TMPro;
using GaldeTro.Protobuf;
using System.Xml.Serialization;
using LoadScene;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace GaldeTro
{
    public static class Core
    {
        /// <summary>
        /// The one Message that every CreateMessage overload resets and returns; callers must send
        /// or copy it before building another.
        /// </summary>
        private static Message message = new Message();
        /// <summary>
        /// Set while an audio bundle or clip is loading; LoadAudioBundle and PlaySE(path, load)
        /// wait on it, so only one of them runs its loading section at a time.
        /// </summary>
        private static bool isLoad =false;
        /// <summary>
        /// The same guard for _LoadSkin, so skin loads finish one after another.
        /// </summary>
        private static bool isLoadSkin =false;
        /// <summary>
        /// Open audio bundles, keyed by their path under aud/; reaching three unloads and drops
        /// them all, so no more than three are held.
        /// </summary>
        public static Dictionary<string, AssetBundle> cache = new Dictionary<string, AssetBundle>();
        /// <summary>
        /// Directory of the bundle now held in skinbundle; null makes the next skin load open a
        /// bundle.
        /// </summary>
        private static string skinpath = null;
        private static AssetBundle skinbundle = null;
        /// <summary>
        /// Counts the skin-to-skill sound fallbacks in one chain; it is capped at three and reset
        /// when PlaySE reaches its play step.
        /// </summary>
        private static int trynum = 0;

        public const Tier TierResize = Tier.S;
        /// <summary>
        /// A ban is stored as one byte per mode and tier, computed as mode*10 plus the tier's
        /// value; for example, mode 2 with a tier whose value is 3 is looked up as 23. A hero with
        /// no entry in Data.Ban is never banned.
        /// </summary>
        public static bool IsBan(string hero,int mode,Tier tier)
        {
            return (Data.Ban.TryGetValue(hero, out List<byte> bans)&&bans.Contains((byte)(mode*10+(byte)tier)));
        }

        /// <summary>
        /// Values outside the seven tiers give an empty string.
        /// </summary>
        public static string TransTier(Tier tier)
        {
            switch (tier)
            {
                case Tier.C: return "C";
                case Tier.B: return "B";
                case Tier.A: return "A";
                case Tier.S: return "S";
                case Tier.SS: return "SS";
                case Tier.SSR: return "SSR";
                case Tier.SSS: return "SSS";
            }
            return "";
        }

        /// <summary>
        /// Skin ids are stored as short, so skin is narrowed before the search; a hero missing from
        /// Data.Skin has no skins.
        /// </summary>
        public static bool HasSkin(string hero,int skin)
        {
            if (Data.Skin.TryGetValue(hero, out List<short> ls))
            {
                return ls.Contains((short)skin);
            }
            return false;
        }

        /// <summary>
        /// Fills the shared message with each of the three arrays that is not null, and returns it.
        /// </summary>
        public static Message CreateMessage(int type,int subtype,int [] intMsg,float [] floMsg,string [] strMsg)
        {
            InitMessage(type, subtype);
            if (intMsg != null) { message.IntMsg.Add(intMsg); }
            if (floMsg != null) { message.FloMsg.Add(floMsg); }
            if (strMsg != null) { message.StrMsg.Add(strMsg); }
            return message;
        }

        public static Message CreateMessage(int type,int subtype)
        {
            InitMessage(type, subtype);
            return message;
        }

        /// <summary>
        /// The params overloads are chosen by element type, so CreateMessage(1, 2, 5, 6) puts 5 and
        /// 6 in IntMsg.
        /// </summary>
        public static Message CreateMessage(int type, int subtype, params int [] intMsg)
        {
            InitMessage(type, subtype);
            message.IntMsg.Add(intMsg);
            return message;
        }

        public static Message CreateMessage(int type, int subtype, params float [] floMsg)
        {
            InitMessage(type, subtype);
            message.FloMsg.Add(floMsg);
            return message;
        }

        public static Message CreateMessage(int type, int subtype, params string [] strMsg)
        {
            InitMessage(type, subtype);
            message.StrMsg.Add(strMsg);
            return message;
        }

        /// <summary>
        /// Clearing all three lists is what lets the shared message be reused; without it, values
        /// from the previous message would be sent again.
        /// </summary>
        private static void InitMessage(int type, int subtype)
        {
            message.Type = type;
            message.SubType = subtype;
            message.IntMsg.Clear();
            message.FloMsg.Clear();
            message.StrMsg.Clear();
        }

        /// <summary>
        /// The message is dropped without notice when GameManager.send is false.
        /// </summary>
        public static void Send(Message m)
        {
            if (GameManager.send)
            {
                Client.Instance.Send(m);
            }
        }

        /// <summary>
        /// Compares with Equals and returns the first match; an empty array gives -1.
        /// </summary>
        public static int GetIndex<T>(this T [] array,T elem)
        {
            for(int i = 0; i < array.Length; i++)
            {
                if (array[i].Equals(elem))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Static rather than an extension, unlike GetIndex, and it also compares with Equals.
        /// </summary>
        public static bool Contains<T>(T [] array,T elem)
        {
            for(int i = 0; i < array.Length; i++)
            {
                if (array[i].Equals(elem))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The path is relative to persistentDataPath; FileMode.Open makes a missing file throw
        /// instead of returning empty text.
        /// </summary>
        public static string ReadTextFromFile(string path)
        {
            string str = "";
            string p = Application.persistentDataPath + "/" + path;
            using (FileStream fs = new FileStream(p, FileMode.Open, FileAccess.Read))
            {
                using(StreamReader sr = new StreamReader(fs))
                {
                    str = sr.ReadToEnd();
                }
            }
            return str;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the text replaces its whole content.
        /// </summary>
        public static void WriteTextToFile(string path,string text)
        {
            string p = Application.persistentDataPath + "/" + path;
            using (FileStream fs = new FileStream(p, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(text);
                }
            }
        }

        /// <summary>
        /// Returns everything before the last '/'; for example, "img/player/a1" gives "img/player".
        /// A path without '/' gives an empty string, and a trailing '/' gives the path without it.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            for(int i = path.Length - 1; i >= 0; i--)
            {
                if(path[i] == '/')
                {
                    return path.Substring(0, i);
                }
            }
            return "";
        }

        /// <summary>
        /// Fonts come from the sys/font bundle; a missing font, or any exception while loading,
        /// falls back to LoadManager's DefaultFont, which must already be set.
        /// </summary>
        public static void LoadFont(TextMeshProUGUI text,string font)
        {
            try
            {
                TMP_FontAsset fa = Asset.GetAsset<TMP_FontAsset>("sys/font/" + font);
                if (fa != null)
                {
                    text.font = fa;
                }
                else
                {
                    text.font = LoadManager.Instance.DefaultFont;
                }
            }
            catch
            {
                text.font = LoadManager.Instance.DefaultFont;
            }
        }

        /// <summary>
        /// Accepts only the ASCII digits 0 to 9; a sign, a decimal point or full-width digits make
        /// the result false.
        /// </summary>
        public static bool IsOnlyNumString(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            for(int i = 0; i < text.Length; i++)
            {
                if(text[i] > '9' || text[i] < '0')
                {
                    return false;
                }
            }
            return true;
        }

        public static void PlayBGM(string path,int index = 0)
        {
            AudioPlayer.Instance.PlayBGM(path, index);
        }

        public static bool ExsitFile(string path)
        {
            return File.Exists(Application.persistentDataPath + "/" + path);
        }

        public static void PlaySE(string path)
        {
            AudioPlayer.Instance.PlaySE(path);
        }

        /// <summary>
        /// Runs _LoadSkin on GameManager's instance, so the load goes on after the caller returns.
        /// </summary>
        public static void LoadSkin(Player p,string path,string hero,int skin)
        {
            GameManager.Instance.StartCoroutine(_LoadSkin(p,path,hero ,skin));
        }

        /// <summary>
        /// Waits for any earlier skin load, then either reuses the open bundle when the sprite
        /// lives in the same directory, or unloads it and opens the new one from img/ under
        /// persistentDataPath.
        /// </summary>
        private static IEnumerator _LoadSkin(Player p,string path, string hero, int skin)
        {
            while (isLoadSkin)
            {
                yield return null;
            }
            isLoadSkin = true;
            AssetBundle ab;
            if (skinpath == GetDirectoryName(path)) { ab = skinbundle; }
            else
            {
                if (skinbundle != null)
                {
                    skinbundle.UnloadAsync(false);
                    skinbundle = null;
                }
                AssetBundleCreateRequest request =
                    AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/img/" + GetDirectoryName(path));
                yield return request;
                ab = request.assetBundle;
                skinpath = GetDirectoryName(path);
                skinbundle = ab;
            }
            // A bundle that could not be opened ends this load, and the next one tries again.
            if (ab == null)
            {
                skinpath = null;
                isLoadSkin = false;
                yield break;
            }
            Sprite skinSprite = null;
            // The asset name is the last path segment; the bundle name is everything before it.
            AssetBundleRequest asset = ab.LoadAssetAsync<Sprite>(Path.GetFileName(path));
            yield return asset;
            skinSprite = asset.asset as Sprite;
            // The player may have changed hero or skin while the load yielded, so the sprite is
            // applied only if both still match the request.
            if (skinSprite != null && p.Hero == hero && p.Skin == skin)
            {
                p.m_Image.sprite = skinSprite;
            }
            isLoadSkin = false;
        }

        /// <summary>
        /// Opens the bundle at aud/path into cache unless it is already there, waiting its turn on
        /// isLoad.
        /// </summary>
        public static IEnumerator LoadAudioBundle(string path)
        {
            while (isLoad)
            {
                yield return null;
            }
            isLoad = true;
            if (!cache.ContainsKey(path))
            {
                // When three bundles are open, all of them are unloaded and the cache is emptied
                // before the new one is added; no single bundle is evicted.
                if(cache.Count >= 3)
                {
                    foreach(var pair in cache)
                    {
                        pair.Value.UnloadAsync(false);
                    }
                    cache.Clear();
                }
                AssetBundleCreateRequest request =
                    AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/aud/" + path);
                while (!request.isDone)
                {
                    yield return null;
                }
                cache.Add(path, request.assetBundle);
            }
            isLoad = false;
        }

        /// <summary>
        /// True for 21 to 100 and for 151 to 999, the ranges that ConvertSkinIndex remaps.
        /// </summary>
        public static bool IsConvertSkin(int index)
        {
            return index > 20 && index <= 100 || index > 150 && index < 1000;
        }

        /// <summary>
        /// Integer division maps each run of ten indices to one index: 35 gives 99+3=102, 100 gives
        /// 109, and 250 gives 25+94=119. Other values pass through unchanged.
        /// </summary>
        public static int ConvertSkinIndex(int index)
        {
            if (index <= 100 && index > 20)
            {
                return 99+index/10;
            }else if(index > 150 && index < 1000)
            {
                return index/10+94;
            }
            return index;
        }

        /// <summary>
        /// Loads the clip at path from the aud/ bundle named by its directory and plays it. With
        /// load true, the clip's audio data is loaded into AudioPlayer's cache and played from
        /// there after a 0.2 second pause. With load false, it plays straight from the asset and is
        /// not cached.
        /// </summary>
        public static IEnumerator PlaySE(string path,bool load)
        {
            while (isLoad)
            {
                yield return null;
            }
            if (!AudioPlayer.Instance.cache.ContainsKey(path))
            {
                isLoad = true;
                AssetBundle ab;
                if (cache.ContainsKey(GetDirectoryName(path)))
                {
                    ab = cache[GetDirectoryName(path)];
                }
                else
                {
                    // For a skin path whose bundle file is missing, the matching skill sound is
                    // tried instead.
                    if (!File.Exists(Application.persistentDataPath + "/aud/" + GetDirectoryName(path)))
                    {
                        // isLoad is released before the nested call, because that call itself
                        // waits on isLoad and would otherwise never start.
                        isLoad = false;
                        int index = path.IndexOf("skin");
                        if (index >= 0&&trynum<3)
                        {
                            // The pack is the text between "skin" and the first '/', and the name
                            // drops its last '_' part, so "skin3/slash_x" becomes "skill3/slash".
                            int indexEnd = path.IndexOf('/');
                            string pack = path.Substring(index + 4, indexEnd - index - 4);
                            var name = Path.GetFileName(path);
                            var last = name.LastIndexOf('_');
                            name = name.Substring(0,last);
                            Debug.Log("skill"+pack+"/"+name);
                            // trynum limits the chain of fallbacks to three; after that the call
                            // gives up without a sound.
                            trynum++;
                            yield return AudioPlayer.Instance.StartCoroutine(PlaySE("skill"+pack+"/"+name,true));
                        }
                        yield break;
                    }
                    if (cache.Count >= 3)
                    {
                        foreach (var pair in cache)
                        {
                            pair.Value.UnloadAsync(false);
                        }
                        cache.Clear();
                    }
                    AssetBundleCreateRequest request =
                        AssetBundle.LoadFromFileAsync(Application.persistentDataPath + "/aud/" + GetDirectoryName(path));
                    while (!request.isDone)
                    {
                        yield return null;
                    }
                    ab = request.assetBundle;
                    cache.Add(GetDirectoryName(path), ab);
                }
                // A bundle that lacks the asset ends the call without any sound.
                if (!ab.Contains(Path.GetFileName(path)))
                {
                    isLoad = false;
                    yield break;
                }
                var asset = ab.LoadAssetAsync<AudioClip>(Path.GetFileName(path));
                while (!asset.isDone)
                {
                    yield return null;
                }
                if (load)
                {
                    var clip = (AudioClip)asset.asset;
                    if (clip != null)
                    {
                        // LoadAudioData is polled each frame until it reports that the data is
                        // loaded.
                        while (!clip.LoadAudioData())
                        {
                            yield return null;
                        }
                    }
                    else
                    {
                        isLoad = false;
                            int index = path.IndexOf("skin");
                        if (index >= 0 && trynum<3)
                        {
                            int indexEnd = path.IndexOf('/');
                            string pack = path.Substring(index + 4, indexEnd - index - 4);
                            var name = Path.GetFileName(path);
                            var last = name.LastIndexOf('_');
                            name = name.Substring(0,last);
                            Debug.Log("skill"+pack+"/"+name);
                            trynum++;
                            yield return AudioPlayer.Instance.StartCoroutine(PlaySE("skill"+pack+"/"+name,true));
                        }
                        yield break;
                    }
                    AudioPlayer.Instance.cache.Add(path, clip);
                    yield return Config.wait_0_2s;
                }
                else
                {
                    AudioPlayer.Instance.PlaySE((AudioClip)asset.asset);
                }
            }
            // Reaching the play step ends any fallback chain, so the next call again starts with
            // three tries.
            trynum = 0;
            // A clip loaded with load, now or earlier, plays from the cache.
            if (AudioPlayer.Instance.cache.ContainsKey(path))
            {
                AudioPlayer.Instance.PlaySE(AudioPlayer.Instance.cache[path]);
            }
            // The clip cache is kept small by removing its first entry once it holds more than 30.
            if (AudioPlayer.Instance.cache.Count > 30)
            {
                AudioPlayer.Instance.cache.RemoveAt(0);
            }
            isLoad = false;
        }

        /// <summary>
        /// Fisher–Yates shuffle from start onward: each position i swaps with a random index from i
        /// to the end, because Random.Range with int bounds excludes the maximum. Elements before
        /// start keep their places.
        /// </summary>
        public static void RandomSort<T>(List<T> list,int start = 0)
        {
            for(int i = start; i < list.Count - 1; i++)
            {
                T temp = list[i];;
                var index = UnityEngine.Random.Range(i,list.Count);
                list[i] = list[index];
                list[index] = temp;
            }
        }

        /// <summary>
        /// Returns the first index whose element passes filter, or -1 if none does.
        /// </summary>
        public static int GetIndex<T>(this List<T> list,Filter<T> filter)
        {
            for(int i = 0; i < list.Count; i++)
            {
                if (filter(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The array form of the filter search; it is not an extension, so it is called as
        /// Core.GetIndex.
        /// </summary>
        public static int GetIndex<T>(T [] list,Filter<T> filter)
        {
            for(int i = 0; i < list.Length; i++)
            {
                if (filter(list[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// seat is an index into Room's PlayerList.
        /// </summary>
        public static Player GetPlayer(int seat)
        {
            return Room.Instance.PlayerList[seat];
        }

        /// <summary>
        /// A small lookup cache in front of SkillManager. Misses are stored as null too, so a name
        /// found missing keeps returning null until the cache is cleared.
        /// </summary>
        private static Dictionary<string, Skill> SkillCache = new Dictionary<string, Skill>();
        public static Skill GetSkill(string name)
        {
            try
            {
                if (SkillCache.TryGetValue(name, out Skill skill))
                {
                    return skill;
                }
                if (SkillManager.Instance.SkillList.TryGetValue(name, out Skill given))
                {
                    // Once the cache holds more than ten entries, it is emptied entirely instead
                    // of evicting one.
                    if (SkillCache.Count > 10) { SkillCache.Clear(); }
                    SkillCache.Add(name, given);
                    return given;
                }
                else
                {
                    if (SkillCache.Count > 10) { SkillCache.Clear(); }
                    SkillCache.Add(name, null);
                    return null;
                }
            }
            catch
            {
                // On any exception the cache is emptied and the lookup retried once from scratch;
                // a second exception goes to the caller.
                SkillCache.Clear();
                return SkillManager.Instance.SkillList.TryGetValue(name, out Skill retried) ? retried : null;
            }
        }

        public static GameCard GetGameCard(this string name)
        {
            return CardManager.Instance.GameCardList[name];
        }

        /// <summary>
        /// Returns the translation of v, or else of v with its last "_suffix" removed, or else v
        /// itself. For example, if "slash_2" has no entry, "slash" is tried. Keys of four
        /// characters or fewer, and keys ending in _info, _buff or _simple, get no such fallback.
        /// </summary>
        public static string GetTrans(this string v)
        {
            if (GameManager.Trans.ContainsKey(v))
            {
                return GameManager.Trans[v];
            }else if(v.Length > 4 && v.Contains('_')&&!v.EndsWith("_info")&&!v.EndsWith("_buff")&&!v.EndsWith("_simple"))
            {
                var start = v.LastIndexOf("_");
                var target = v.Substring(0,start);
                if (GameManager.Trans.ContainsKey(target))
                {
                    return GameManager.Trans[target];
                }
            }
            return v;
        }
        /// <summary>
        /// NumTrans entries are formatters that receive the numbers; plain Trans entries ignore
        /// nums.
        /// </summary>
        public static string GetTrans(string v,List<int> nums)
        {
            if (GameManager.NumTrans.ContainsKey(v))
            {
                return GameManager.NumTrans[v].Invoke(nums);
            }else if (GameManager.Trans.ContainsKey(v))
            {
                return GameManager.Trans[v];
            }
            return v;
        }

        /// <summary>
        /// Moves linearly from the current local position to target over total seconds, stopping
        /// early if the object becomes inactive, and always ends exactly on target.
        /// </summary>
        public static IEnumerator TransformAnim(Transform t, Vector2 target, float total = 0.3f)
        {
            float time = 0;
            Vector2 now = t.localPosition;
            while (time < total && t.gameObject.activeInHierarchy)
            {
                t.localPosition = new Vector2(now.x + (target.x - now.x) * time / total, now.y + (target.y - now.y) * time / total);
                time += Time.deltaTime;
                yield return null;
            }
            t.localPosition = target;
        }

        /// <summary>
        /// Replaces each -&lt;kX&gt;- token with display text, where k is the kind: p is a seat
        /// number, c or s is a name passed to GetTrans, and l is a line. For "-&lt;p2&gt;-" the
        /// inner text is "2", so seat 2 becomes a bold "你" if it is the local seat, or else the
        /// bold translated hero. An unknown kind deletes the token, and any parse error makes the
        /// whole result empty.
        /// </summary>
        public static string TransTip(this string txt)
        {
            string cur = txt;
            int index = cur.IndexOf("-<");
            int end;
            string target, res;
            try
            {
                while (index >= 0)
                {
                    // The end marker is the first ">-" in the remaining text, so tokens are
                    // handled left to right, and each Replace removes every copy of the same
                    // token.
                    end = cur.IndexOf(">-");
                    target = cur.Substring(index, end - index + 2);
                    res = string.Empty;
                    switch (target[2])
                    {
                        case 'p'://player
                            Player player = GetPlayer(Convert.ToInt32(target.Substring(3, target.Length - 5)));
                            if (player.SeatId == Room.Instance.SeatId)
                            {
                                res = "<b>你</b>";
                                break;
                            }
                            else
                            {
                                res = "<b>" + GetTrans(player.Hero) + "</b>";
                                break;
                            }
                        case 'c'://卡名
                            res = GetTrans(target.Substring(3, target.Length - 5));
                            break;
                        case 's'://技能名
                            res = GetTrans(target.Substring(3, target.Length - 5));
                            break;
                        case 'l':
                            res = "——————————";
                            break;
                    }
                    cur = cur.Replace(target, res);
                    index = cur.IndexOf("-<");
                }
                // After the tokens are replaced, every "black" becomes "white", including inside
                // longer words and color tags.
                while (cur.IndexOf("black") >= 0)
                {
                    cur = cur.Replace("black", "white");
                }
            }
            catch
            {
                Debug.Log("解析字符串错误");
                return "";
            }
            return cur;
        }
        /// <summary>
        /// Clubs and spades are black, hearts and diamonds are red, and anything else, or null, is
        /// none.
        /// </summary>
        private static string Color(Card card)
        {
            if(card == null)
            {
                return "none";
            }
            if(card.Suit == global::Suit.Club || card.Suit == global::Suit.Spade)
            {
                return "black";
            }
            else if(card.Suit == global::Suit.Heart || card.Suit == global::Suit.Diamond)
            {
                return "red";
            }
            else
            {
                return "none";
            }
        }
        /// <summary>
        /// A list has one color only if every card shares the first card's color; an empty or null
        /// list gives none.
        /// </summary>
        public static string Color(List<Card> cards)
        {
            if(cards == null||cards.Count == 0)
            {
                return "none";
            }
            string s = Color(cards[0]);
            foreach(Card c in cards)
            {
                if (Color(c) != s)
                {
                    return "none";
                }
            }
            return s;
        }
        /// <summary>
        /// Only a single card has a suit; any other count gives Suit.None.
        /// </summary>
        public static Suit Suit(List<Card> cards)
        {
            if(cards == null)
            {
                return global::Suit.None;
            }
            if(cards.Count == 1)
            {
                return cards[0].Suit;
            }
            return global::Suit.None;
        }

        /// <summary>
        /// Same rule as Suit: a number is returned only for exactly one card, otherwise 0.
        /// </summary>
        public static int Number(List<Card> cards)
        {
            if (cards == null)
            {
                return 0;
            }
            if (cards.Count == 1)
            {
                return cards[0].Number;
            }
            return 0;
        }

        public static IEnumerator DelayAction(float time,Action action)
        {
            yield return new WaitForSeconds(time);
            action();
        }

        /// <summary>
        /// Resets per-scene state around the switch: it reloads two Lua modules, loads the scene,
        /// unloads every audio bundle and GameManager's cached bundles, and stops the loading
        /// coroutine. isLoad is cleared because a load cut off by the switch would otherwise leave
        /// later audio loads waiting forever.
        /// </summary>
        public static void LoadScene(string scene, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Player.MapChoose = false;
            Player.IsLinkSelect = false;
            GameManager.ReloadLua("import/game");
            GameManager.ReloadLua("import/system");
            SceneManager.LoadScene(scene, mode);
            Client.Instance.handleMsg = false;
            foreach(var pair in cache)
            {
                pair.Value.Unload(false);
            }
            foreach(var pair in GameManager.cache)
            {
                pair.Value.Unload(false);
            }
            cache.Clear();
            GameManager.cache.Clear();
            GameManager.Instance.loading = false;
            if(GameManager.Instance.LoadCor != null)
                GameManager.Instance.StopCoroutine(GameManager.Instance.LoadCor);
            isLoad = false;
        }

        public static Hero GetHero(this string name)
        {
            return HeroManager.Instance.HeroList[name];
        }

        /// <summary>
        /// Unloads the bundles opened through Bundle, but not the audio or skin bundles, then
        /// forces a garbage collection.
        /// </summary>
        public static void ClearAllAsset()
        {
            Bundle.RemoveAllBundle();
            GC.Collect();
        }

        /// <summary>
        /// Returns rich-text markup for the suit's glyph in the mibetia font, black for clubs and
        /// spades and red for hearts and diamonds; other values give an empty string.
        /// </summary>
        public static string SuitTrans(int suit)
        {
            switch ((global::Suit)suit)
            {
                case global::Suit.Club:return "<color=\"black\"><font=\"mibetia\">]</font></color>";
                case global::Suit.Heart:return "<color=\"red\"><font=\"mibetia\">{</font></color>";
                case global::Suit.Spade:return "<color=\"black\"><font=\"mibetia\">}</font></color>";
                case global::Suit.Diamond:return "<color=\"red\"><font=\"mibetia\">[</font></color>";
            }
            return "";
        }

        public static string ColorTrans(int color)
        {
            switch (color)
            {
                case 1:return "红";
                case 2:return "黑";
            }
            return "无";
        }

        /// <summary>
        /// Numbers 1 to 8 map to faction names; anything else gives the "无" string.
        /// </summary>
        public static string GroupTrans(int group)
        {
            switch (group)
            {
                case 1:return "蜀";
                case 2:return "魏";
                case 3:return "吴";
                case 4:return "群";
                case 5:return "战";
                case 6:return "文";
                case 7:return "幻";
                case 8:return "神";
            }
            return "无";
        }

        /// <summary>
        /// Gives the same mapping as TransTier.
        /// </summary>
        public static string TierTrans(Tier tier)
        {
            switch (tier)
            {
                case Tier.C:return "C";
                case Tier.B:return "B";
                case Tier.A:return "A";
                case Tier.S:return "S";
                case Tier.SS:return "SS";
                case Tier.SSR:return "SSR";
                case Tier.SSS:return "SSS";
            }
            return "";
        }
        /// <summary>
        /// Face values 1, 11, 12 and 13 show as A, J, Q and K; other numbers print as digits.
        /// </summary>
        public static string NumberTrans(int number)
        {
            switch (number)
            {
                case 1: return "A";
                case 11: return "J";
                case 12: return "Q";
                case 13: return "K";
            }
            return number.ToString();
        }

        /// <summary>
        /// Throws an egg image from one player's position to just above another's. After the flying
        /// sound and a 0.6 second wait, it moves linearly while spinning 720 degrees a second. It
        /// is then replaced by the Egg2 splash, which slides down 50 units a second and grows from
        /// 120 by 100 to 150 by 150 over half a second. ThrowingNum is increased at the end whether
        /// or not the egg survived.
        /// </summary>
        public static IEnumerator ThrowEggAnim(Player fromPlayer, Player toPlayer, Sprite eggSprite = null, float duration = 0.6f)
        {
            Transform canvas = SystemGame.Instance.Reference.ThrowParent;
            GameObject egg = new GameObject("Egg_Throw");
            egg.transform.SetParent(canvas, false);
            RectTransform rect = egg.AddComponent<RectTransform>();
            rect.sizeDelta = new Vector2(150, 150);

            // 2. 设置贴图（圆形）
            Image img = egg.AddComponent<Image>();
            if (eggSprite != null)
            {
                img.sprite = eggSprite;
            }
            else
            {
                // 临时生成圆形Sprite
                img.sprite = CreateCircleSprite(60, 80, UnityEngine.Color.white);
            }
            img.raycastTarget = false;

            // 3. 计算起点和终点
            Vector2 startPos = fromPlayer.transform.localPosition;
            Vector2 targetPos = (Vector2)toPlayer.transform.localPosition + new Vector2(0, 50); // 目标偏上一点（像中弹）
            rect.localPosition = startPos;
            // Random.Range(1,3) with int bounds picks 1 or 2.
            SystemGame.Instance.StartCoroutine(PlaySE("effect/flying"+UnityEngine.Random.Range(1,3),true));
            yield return new WaitForSeconds(0.6f);
            // 4. 飞行动画
            float time = 0;
            // Unity's null check turns true once the egg is destroyed, so destroying it elsewhere
            // ends the flight.
            while (time < duration&&egg != null && egg.activeInHierarchy)
            {
                float t = time / duration;
                // 线性插值
                rect.localPosition = Vector2.Lerp(startPos, targetPos, t);

                // 旋转动画
                rect.Rotate(0, 0, 720 * Time.deltaTime);

                time += Time.deltaTime;
                yield return null;
            }
            if (egg != null)
            {
                // 5. 命中效果（缩放放大 + 销毁）
                rect.localPosition = targetPos;
                SystemGame.Instance.StartCoroutine(PlaySE("effect/egg"+UnityEngine.Random.Range(1,3),true));
                // The hit position is kept so the splash starts where the egg landed.
                startPos = egg.transform.localPosition;
                UnityEngine.Object.Destroy(egg);
                egg = new GameObject("Egg_Throw");
                egg.transform.SetParent(canvas, false);
                rect = egg.AddComponent<RectTransform>();
                rect.sizeDelta = new Vector2(120, 100);

                img = egg.AddComponent<Image>();
                img.sprite = SystemGame.Instance.Egg2;
                img.raycastTarget = false;
                egg.transform.localPosition = startPos;
                for(float t=0;t<0.5f;t+=Time.deltaTime)
                {
                    rect.transform.localPosition-=new Vector3(0,Time.deltaTime*50,0);
                    rect.sizeDelta = new Vector2(120+30*t/0.5f, 100+50*t/0.5f);
                    yield return null;
                }
                UnityEngine.Object.Destroy(egg);
            }
            SystemGame.Instance.ThrowingNum++;
        }

        // 生成圆形Sprite
        private static Sprite CreateCircleSprite(int width, int height, Color color)
        {
            // Fills an ellipse whose radii are half the width and half the height, and leaves the
            // rest transparent. For 60 by 80, a pixel is inside when ((x-30)/30) squared plus
            // ((y-40)/40) squared is at most 1.
            Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
            Color32 color32 = color;

            Color32[] colors = new Color32[width * height];
            float centerX = width / 2f;
            float centerY = height / 2f;
            float ra = width / 2f;
            float rb = height / 2f;

            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // 计算当前像素到中心点的距离
                    float dx = (x - centerX )/ra;
                    float dy = (y - centerY )/rb;
                    if (dx*dx+dy*dy <= 1)
                    {
                        colors[y * width + x] = color32;
                    }
                    else
                    {
                        colors[y * width + x] = new Color32(0, 0, 0, 0); // 完全透明
                    }
                }
            }

            tex.SetPixels32(colors);
            tex.Apply();
            return Sprite.Create(tex, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
        }

        public static string ItemTypeTrans(int type)
        {
            switch (type)
            {
                case 1: return "武器";
                case 2: return "头/盾";
                case 3: return "身体";
                case 4: return "腿部";
                case 5: return "饰品";
            }
            return "";
        }

        /// <summary>
        /// Decrypt uses these 16-byte arrays as the AES key and IV, which makes it AES-128.
        /// </summary>
        private static byte[] key = new byte[16];
        private static byte[] iv = new byte[16];
        /// <summary>
        /// Base64-decodes s, decrypts it with AES using key, iv and the Aes defaults (CBC with
        /// PKCS7 padding), and returns the result as UTF-8; invalid Base64 or invalid padding
        /// throws.
        /// </summary>
        public static string Decrypt(string s)
        {
            byte[] bytes = Convert.FromBase64String(s);
            string load = null;
            using (MemoryStream ms = new MemoryStream(bytes))
                using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    using (MemoryStream data = new MemoryStream())
                    {
                        byte[] buffer = new byte[1024];
                        int length;
                        // Reads in 1024-byte chunks until the stream ends, since one Read may
                        // return less than the whole plaintext.
                        while ((length = cs.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            data.Write(buffer, 0, length);
                        }
                        load = Encoding.UTF8.GetString(data.ToArray());
                    }
                }
            }
            return load;
        }
    }
}
