/*
 * The loading scene is driven against an update source in a temporary folder, while the data
 * folder comes from Host.NewData. Publish writes the source manifest and LuaBundle builds the
 * bundles. The tests check whether the scene asks to download, what gets copied, how the local
 * manifest and version are rewritten, that Lua is read again, and how a failed download is
 * retried. One test starts from an empty folder with a real listener on the client port to show
 * that what read the empty folder is rebuilt after the download.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using GaldeTro.Scene;
using LoadScene;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The loading scene against an update source in a temporary folder.
    /// </summary>
    public sealed class LoadTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own source folder, and Dispose deletes it.
        /// </summary>
        private readonly string source = Path.Combine(Path.GetTempPath(), "galdetro-update-" + Guid.NewGuid().ToString("N"));
        private readonly string data = Host.NewData();

        public LoadTests()
        {
            Directory.CreateDirectory(source);
        }

        public void Dispose()
        {
            Engine.Reset();
            Directory.Delete(source, true);
        }

        private static Refer Refer => LoadManager.Instance.refer;

        /// <summary>
        /// Refer is null until the loading scene is up, so the null check lets this be polled from
        /// the start.
        /// </summary>
        private static bool Shown(Func<Refer, Button> button) => Refer != null && button(Refer).gameObject.activeSelf;

        private void Publish(string[] bundles, uint[] versions)
        {
            // The per-bundle flag and long arrays are sized to match the bundle list but left at
            // their defaults.
            var manifest = new GameUpdateJson(2, "1.0.1", bundles, versions, new bool[bundles.Length], new long[bundles.Length]);
            File.WriteAllText(Path.Combine(source, "update.json"), JsonUtility.ToJson(manifest));
        }

        private static void LuaBundle(string path, string lua)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            // ZipFile.Open in Create mode fails on an existing file, so any earlier bundle is
            // removed first.
            File.Delete(path);
            using Aes aes = Aes.Create();
            aes.Key = new byte[16];
            aes.IV = new byte[16];
            byte[] plain = Encoding.UTF8.GetBytes(lua);
            using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create);
            using StreamWriter writer = new StreamWriter(zip.CreateEntry("check.lua").Open());
            // check.lua holds the Lua AES-encrypted with the key and IV set above, then
            // Base64-encoded.
            writer.Write(Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length)));
        }

        private static GameUpdateJson Manifest(string folder) => JsonUtility.FromJson<GameUpdateJson>(File.ReadAllText(Path.Combine(folder, "update.json")));

        private static void Click(Button button)
        {
            ConsoleInput.Click(button.gameObject);
        }

        [Fact]
        public void UpdateIsAskedDownloadedAndItsLuaReadAgainBeforeLogin()
        {
            LuaBundle(Path.Combine(data, "bin", "update"), "Version = 1");
            LuaBundle(Path.Combine(source, "bin", "update"), "Version = 2");
            File.WriteAllText(Path.Combine(source, "news.txt"), "fresh news");
            // The source offers version 2 of bin/update and news.txt, which is different from the
            // data folder, so the download prompt appears.
            Publish(new[] { "bin/update", "news.txt", "sys/font" }, new uint[] { 2, 2, 1 });
            // As in local mode, where TestSystem.Awake reads the Lua before the update.
            Asset.lua.Clear();
            GaldeTro.Test.TestSystem.LoadLuaBundle();

            Program.Start(data, false, source);
            Assert.True(Host.StepUntil(() => Shown(r => r.DownloadYesButton)));
            // Before the download the Lua read from the data folder still gives Version 1.
            Assert.Equal(1, GameManager.GetVar<int>("update/check", "Version"));
            Click(Refer.DownloadYesButton);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Login"));

            Assert.Equal("fresh news", File.ReadAllText(Path.Combine(data, "news.txt")));
            // After the download the bundle is read again, so the same variable gives 2 before
            // Login.
            Assert.Equal(2, GameManager.GetVar<int>("update/check", "Version"));
            Assert.Contains("scene/login", Asset.lua.Keys);
            Assert.Equal("1.0.1", GameManager.version);
            GameUpdateJson local = JsonUtility.FromJson<GameUpdateJson>(File.ReadAllText(Path.Combine(data, "update.json")));
            Assert.Equal(new uint[] { 2, 2, 1 }, local.BundleVersion);
            // The local manifest takes the source's versions and records news.txt's write time in
            // ticks at its index 1.
            Assert.Equal(new FileInfo(Path.Combine(data, "news.txt")).LastWriteTime.Ticks, local.BundleWriteTime[1]);
        }

        [Fact]
        public void NothingToUpdateOpensLoginWithoutAsking()
        {
            // With the source manifest identical to the local one, there is nothing to fetch.
            File.Copy(Path.Combine(data, "update.json"), Path.Combine(source, "update.json"));
            bool asked = false;

            Program.Start(data, false, source);
            Assert.True(Host.StepUntil(() =>
            {
                // The flag is ORed on every polled frame, so a prompt that appears and then
                // vanishes is still caught.
                asked |= Shown(r => r.DownloadYesButton);
                return SceneManager.ActiveSceneName == "Login";
            }));
            Assert.False(asked);
            Assert.Contains("scene/login", Asset.lua.Keys);
            // The version stays the data folder's own, 1.0.0.
            Assert.Equal("1.0.0", GameManager.version);
        }

        [Fact]
        public void AFreshDataFolderIsFilledFromTheBuiltUpdateSource()
        {
            // 001_GaldeTro/update, which the game's build lays out; the tests run from tests/GaldeTro.Tests/bin/<config>/<tfm>.
            string fresh = Path.Combine(source, "fresh"), built = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../001_GaldeTro/update"));

            // In local mode, as the README's first run of a new process: the client connects before
            // there is any Lua, and nothing is read from a bundle yet.
            Asset.lua.Clear();
            // Clearing both caches makes the start see no Lua or bundle data at all.
            Bundle.data.Clear();
            // This is the port the client connects to, so the test can see the connection being
            // made again.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 12437);
            listener.Start();
            try
            {
                // The fresh folder does not exist yet, so everything must come from the built
                // update source.
                Program.Start(fresh, true, built);
                Assert.True(Host.StepUntil(() => Shown(r => r.DownloadYesButton)));
                Click(Refer.DownloadYesButton);
                Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Login"));
                foreach (string file in Directory.GetFiles(built, "*", SearchOption.AllDirectories))
                {
                    // Every file in the built source, by relative path, must now exist in the
                    // fresh folder.
                    Assert.True(File.Exists(Path.Combine(fresh, Path.GetRelativePath(built, file))), file);
                }
                Assert.Contains("msg/system", Asset.lua.Keys);
                Assert.Equal(Manifest(built).Bundles, Manifest(Path.Combine(AppContext.BaseDirectory, "data")).Bundles);

                // What read the empty folder is made again: HeroManager's img/player, and the client's
                // connection with its message handler, which then sends its heartbeat.
                Assert.NotNull(HeroManager.Instance.Glass0);
                Socket server = null;
                // Connections left pending by earlier tests are skipped until the remote end
                // matches this client's local end.
                while (server?.RemoteEndPoint.ToString() != GaldeTro.Net.Client.Instance.socket.LocalEndPoint.ToString())
                {
                    Assert.True(Host.StepUntil(() => listener.Pending()));
                    server = listener.AcceptSocket();
                }
                // Two waiting bytes are the length prefix of the client's first message, its
                // heartbeat.
                Assert.True(Host.StepUntil(() => server.Available >= 2));
            }
            finally
            {
                // The listener is stopped even on failure so the port is free for the next test.
                listener.Stop();
            }
        }

        [Fact]
        public void WithoutAnUpdateTheVersionShownIsTheDataFolders()
        {
            // Only the data folder's manifest version changes, and no source is passed to the
            // start.
            File.WriteAllText(Path.Combine(data, "update.json"), File.ReadAllText(Path.Combine(data, "update.json")).Replace("1.0.0", "1.0.2"));

            Program.Start(data, false);
            // The version text is filled after Login opens, so the wait includes it being
            // non-empty.
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Login" && !string.IsNullOrEmpty(SystemLogin.Instance.m_Version.text)));
            // The shown text is the manifest version with a "V" prefix, in both places it appears.
            Assert.Equal("V1.0.2", SystemLogin.Instance.m_Version.text);
            Assert.Equal("V1.0.2", SystemLogin.Instance.m_SettingVersion.text);
        }

        [Fact]
        public void AFailedDownloadShowsRetryAndRetryTakesIt()
        {
            // news.txt is published but not yet present in the source, so the first download
            // fails.
            Publish(new[] { "news.txt" }, new uint[] { 2 });

            Program.Start(data, false, source);
            Assert.True(Host.StepUntil(() => Shown(r => r.DownloadYesButton)));
            Click(Refer.DownloadYesButton);
            Assert.True(Host.StepUntil(() => Shown(r => r.RetryButton)));
            // The failed attempt leaves the progress at 0%.
            Assert.Equal("0%", Refer.DownloadPercent.text);

            // The file is added before Retry, so the retried download succeeds and reaches 100%
            // with a full bar.
            File.WriteAllText(Path.Combine(source, "news.txt"), "fresh news");
            Click(Refer.RetryButton);
            Assert.True(Host.StepUntil(() => Refer.DownloadPercent.text == "100%"));
            Assert.Equal(1f, Refer.ProgressBar.value);
            Assert.True(Host.StepUntil(() => SceneManager.ActiveSceneName == "Login"));
            Assert.Equal("fresh news", File.ReadAllText(Path.Combine(data, "news.txt")));
        }
    }
}
