using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GaldeTro.Tests
{
    /// <summary>
    /// A fresh engine and a copy of the packed data folder (the game's and the tests' Lua, fonts,
    /// placeholder art) as persistentDataPath.
    /// </summary>
    public static class Host
    {
        static Host()
        {
            // The test runner keeps the pool's threads busy, and the sockets complete on them.
            System.Threading.ThreadPool.SetMinThreads(16, 16);
        }

        public static string NewData()
        {
            Engine.Reset();
            string data = Path.Combine(Path.GetTempPath(), "galdetro-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(AppContext.BaseDirectory, "data"), data);
            Application.SetDataPaths(data, data);
            return data;
        }

        public static bool StepUntil(Func<bool> done, int frames = 300)
        {
            for (int i = 0; i < frames && !done(); i++)
            {
                Engine.Step();
                System.Threading.Thread.Sleep(1);
            }
            return done();
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }
}
