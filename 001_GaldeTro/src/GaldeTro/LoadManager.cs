using GaldeTro;
using GaldeTro.Net;
using GaldeTro.Scene;
using GaldeTro.Test;
using LoadScene;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace GaldeTro
{
    public class LoadManager : MonoBehaviour
    {
        public static LoadManager Instance;
        public TMP_FontAsset DefaultFont;
        private void Awake()
        {
            // The last LoadManager to wake wins. Core.LoadFont reads DefaultFont through Instance.
            Instance = this;
        }
        /// <summary>
        /// The update manifest's file name, in the update source and in persistentDataPath.
        /// </summary>
        public const string ManifestName = "update.json";
        /// <summary>
        /// Folder or URL holding the update manifest and the bundles it names (the start's --update);
        /// empty: no update check.
        /// </summary>
        public string updateSource;
        /// <summary>
        /// The loading scene's references, set by its builder.
        /// </summary>
        public SystemLoad systemLoad;
        public Refer refer;
        private int answer;
        private bool retry;
        private readonly List<string> downloaded = new List<string>();

        private void Start()
        {
            StartCoroutine(LoadGame());
        }

        public void DownloadYes() { answer = 1; }
        public void DownloadCancel() { answer = 2; }
        public void Retry() { retry = true; }

        /// <summary>
        /// Takes the update if there is one, loads the Lua bundles and fonts, then opens Login.
        /// </summary>
        private IEnumerator LoadGame()
        {
            yield return null;
            // The version shown is the data folder's, unless an update below changes it.
            string localPath = Application.persistentDataPath + "/" + ManifestName;
            if (File.Exists(localPath))
            {
                SetVersion(JsonUtility.FromJson<GameUpdateJson>(File.ReadAllText(localPath)).Version);
            }
            if (refer != null)
            {
                if (!string.IsNullOrEmpty(updateSource))
                {
                    yield return CheckUpdate();
                }
                refer.InitText.SetActive(true);
                Tip("正在加载…");
            }
            // Modules read before a Lua bundle was downloaded (TestSystem.Awake) are read again.
            bool noLua = Asset.lua.Count == 0;
            if (downloaded.Exists(b => b.StartsWith("bin/")))
            {
                Asset.lua.Clear();
            }
            TestSystem.LoadLuaBundle();
            foreach (string bundle in downloaded.Where(b => b.StartsWith("bin/")))
            {
                foreach (string module in Asset.lua.Keys.Where(m => m.StartsWith(Path.GetFileName(bundle) + "/")).ToList())
                {
                    GameManager.ReloadLua(module);
                }
            }
            GameManager.Instance.Fonts.Clear();
            TestSystem.LoadFonts();
            DefaultFont = GameManager.Instance.Fonts["kaiti"];
            // What read the data folder before the download is made again: the bundles opened
            // (on an empty folder, HeroManager found no img/player), and the message handler of a
            // client that the local test mode connected before there was any Lua.
            foreach (string bundle in downloaded.Where(Bundle.HasBundle))
            {
                Bundle.data[bundle].Unload(false);
                Bundle.data.Remove(bundle);
            }
            if (downloaded.Contains("img/player"))
            {
                Destroy(HeroManager.Instance);
                gameObject.AddComponent<HeroManager>();
            }
            if (noLua && Client.Instance.isConnect)
            {
                Client.Instance.socket.Close();
                yield return Client.Instance.Connect(true);
            }
            yield return SceneLoginLoad();
        }

        /// <summary>
        /// Compares the update source's manifest with the local one; after a Yes, downloads each
        /// changed or missing bundle (Retry after a failure) and keeps the source's manifest as the
        /// local one. Cancel goes on with what is there.
        /// </summary>
        private IEnumerator CheckUpdate()
        {
            string localPath = Application.persistentDataPath + "/" + ManifestName;
            GameUpdateJson local = File.Exists(localPath) ? JsonUtility.FromJson<GameUpdateJson>(File.ReadAllText(localPath)) : null;
            GameUpdateJson remote = null;
            while (remote == null)
            {
                Tip("正在检查更新…");
                UnityWebRequest request = UnityWebRequest.Get(updateSource + "/" + ManifestName);
                request.timeout = 10;
                yield return request.SendWebRequest();
                if (request.result == UnityWebRequest.Result.Success)
                {
                    try
                    {
                        remote = JsonUtility.FromJson<GameUpdateJson>(Encoding.UTF8.GetString(request.downloadHandler.data));
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                    }
                }
                if (remote == null)
                {
                    yield return WaitRetry("无法读取更新信息，请重试");
                }
            }
            long[] writeTimes = new long[remote.Bundles.Length];
            List<int> changed = new List<int>();
            for (int i = 0; i < remote.Bundles.Length; i++)
            {
                int j = local == null ? -1 : Array.IndexOf(local.Bundles, remote.Bundles[i]);
                if (j < 0 || local.BundleVersion[j] != remote.BundleVersion[i] || !File.Exists(Application.persistentDataPath + "/" + remote.Bundles[i]))
                {
                    changed.Add(i);
                }
                else
                {
                    writeTimes[i] = local.BundleWriteTime[j];
                }
            }
            if (changed.Count == 0)
            {
                SetVersion(remote.Version);
                Tip("已是最新版本 " + remote.Version);
                yield break;
            }

            Tip($"发现新版本 {remote.Version}，需要下载 {changed.Count} 个资源包，是否下载？");
            answer = 0;
            refer.DownloadYesButton.gameObject.SetActive(true);
            refer.DownloadCancelButton.gameObject.SetActive(true);
            while (answer == 0)
            {
                yield return null;
            }
            refer.DownloadYesButton.gameObject.SetActive(false);
            refer.DownloadCancelButton.gameObject.SetActive(false);
            if (answer == 2)
            {
                SetVersion(local?.Version ?? GameManager.version);
                yield break;
            }

            ShowProgress(0);
            for (int k = 0; k < changed.Count;)
            {
                string bundle = remote.Bundles[changed[k]];
                Tip($"正在下载 {bundle} ({k + 1}/{changed.Count})");
                IEnumerator download = Client.Instance.Download(updateSource + "/" + bundle, Path.GetDirectoryName(bundle));
                while (download.MoveNext())
                {
                    ShowProgress((k + Client.Instance.downloadProgress) / changed.Count);
                    yield return download.Current;
                }
                if (!Client.Instance.isDownloadSuccess)
                {
                    yield return WaitRetry($"{bundle} 下载失败，请重试");
                    continue;
                }
                writeTimes[changed[k]] = Client.Instance.downloadFileWriteTime;
                downloaded.Add(bundle);
                k++;
                ShowProgress((float)k / changed.Count);
            }
            remote.BundleWriteTime = writeTimes;
            File.WriteAllText(localPath, JsonUtility.ToJson(remote, true));
            SetVersion(remote.Version);
        }

        private IEnumerator WaitRetry(string text)
        {
            Tip(text);
            retry = false;
            systemLoad.m_Retry.gameObject.SetActive(true);
            while (!retry)
            {
                yield return null;
            }
            systemLoad.m_Retry.gameObject.SetActive(false);
        }

        private void Tip(string text)
        {
            systemLoad.loadTipText.text = text;
            Debug.Log(text);
        }

        private void ShowProgress(float value)
        {
            string percent = (int)(value * 100) + "%";
            systemLoad.m_Progress.value = value;
            if (refer.DownloadPercent.text != percent)
            {
                refer.DownloadPercent.text = percent;
                Debug.Log(percent);
            }
        }

        private void SetVersion(string v)
        {
            GameManager.version = v;
            version = "V" + v;
        }

        public static IEnumerator SceneLoginLoad()
        {
            yield return null;
            SceneManager.LoadScene("Login");
        }
        
        public string version = "V1.0.0";
    }
}
