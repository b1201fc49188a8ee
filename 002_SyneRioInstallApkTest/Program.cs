// The start: the part of the host (Unity) that builds the test scene and runs it on console input
// until quit.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SyneRio.InstallApk.Test
{
    public static class Program
    {
        /// <summary>
        /// --data DIR: persistentDataPath, by default "persistent" beside the build output;
        /// --streaming DIR: streamingAssetsPath, by default the shipped "StreamingAssets" there.
        /// </summary>
        public static void Main(string[] args)
        {
            int data = Array.IndexOf(args, "--data");
            int streaming = Array.IndexOf(args, "--streaming");
            Start(data >= 0 ? args[data + 1] : Path.Combine(AppContext.BaseDirectory, "persistent"),
                streaming >= 0 ? args[streaming + 1] : Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
            ConsoleInput.Run(Console.In);
        }

        public static void Start(string persistent, string streaming)
        {
            Directory.CreateDirectory(persistent);
            Application.SetDataPaths(persistent, streaming);
            SceneManager.Register("Test", () => new GameObject("Test", typeof(Test)));
            SceneManager.LoadScene("Test");
        }
    }
}
