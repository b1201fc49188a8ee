/*
 * The APK helper scene is started on a fresh data copy, and console output is captured after the
 * scene is built. The tests can then assert on what the move and install buttons print. The move
 * button copies the bundled AAA.apk from StreamingAssets into persistentDataPath only once. The
 * install button reports a missing file, or prints the Java calls it makes to start the installer,
 * and ends with False or True.
 */
using System;
using System.IO;
using SyneRio.InstallApk.Test;
using UnityEngine;
using Xunit;

namespace GaldeTro.Tests
{
    /// <summary>
    /// The APK test scene as its start builds it, with the shipped placeholder AAA.apk.
    /// </summary>
    public sealed class InstallApkTests : IDisposable
    {
        /// <summary>
        /// This is where the move button is expected to put the APK.
        /// </summary>
        private readonly string copy;
        private readonly StringWriter output = new StringWriter();
        /// <summary>
        /// The console writer is kept so Dispose can restore it for the next test.
        /// </summary>
        private readonly TextWriter console = System.Console.Out;

        public InstallApkTests()
        {
            string persistent = Host.NewData();
            copy = Path.Combine(persistent, "AAA.apk");
            SyneRio.InstallApk.Test.Program.Start(persistent, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
            Assert.True(Host.StepUntil(() => Engine.Find("btnMove") != null));
            // Redirection starts only after the scene is up, so startup output stays out of what
            // the tests read.
            System.Console.SetOut(output);
        }

        public void Dispose()
        {
            System.Console.SetOut(console);
        }

        [Fact]
        public void MoveCopiesTheBundledApkOnce()
        {
            ConsoleInput.Click(Engine.Find("btnMove"));
            Assert.True(Host.StepUntil(() => File.Exists(copy)));
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", "AAA.apk")), File.ReadAllBytes(copy));

            // The copy is overwritten with marker text so the second move can be shown to leave it
            // alone.
            File.WriteAllText(copy, "kept");
            ConsoleInput.Click(Engine.Find("btnMove"));
            // No condition can hold here; this just steps 5 frames so any unwanted copy would have
            // time to happen.
            Host.StepUntil(() => false, 5);
            Assert.Equal("kept", File.ReadAllText(copy));
            Assert.Contains("已经存在", output.ToString());
        }

        [Fact]
        public void InstallReportsAMissingFileAndStartsTheInstallerForTheCopy()
        {
            ConsoleInput.Click(Engine.Find("btnInstall"));
            Assert.Contains("file not found: " + copy, output.ToString());
            Assert.DoesNotContain("startActivity", output.ToString());
            // A missing file prints no startActivity call, and the last line is the result False.
            Assert.EndsWith("False" + Environment.NewLine, output.ToString());

            ConsoleInput.Click(Engine.Find("btnMove"));
            Assert.True(Host.StepUntil(() => File.Exists(copy)));
            ConsoleInput.Click(Engine.Find("btnInstall"));
            Assert.Contains("[java] new java.io.File(\"" + copy + "\")", output.ToString());
            Assert.Contains("setDataAndType(androidx.core.content.FileProvider.getUriForFile, \"application/vnd.android.package-archive\")", output.ToString());
            Assert.Contains("startActivity(android.content.Intent)", output.ToString());
            // Once the copy exists, the install path ends with True.
            Assert.EndsWith("True" + Environment.NewLine, output.ToString());
        }
    }
}
