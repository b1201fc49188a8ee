using System.IO;
using UnityEngine;

namespace SyneRio.InstallApk
{
    /// <summary>
    /// Hands an APK to Android's package installer through the Java bridge: a content URI from the
    /// app's FileProvider, put in an ACTION_VIEW intent that the current activity starts.
    /// </summary>
    public static class InstallApk
    {
        private const int FLAG_GRANT_READ_URI_PERMISSION = 0x00000001;
        private const int FLAG_ACTIVITY_NEW_TASK = 0x10000000;

        /// <summary>
        /// True once the installer was started; false, with the reason logged, for a missing file.
        /// </summary>
        public static bool Install(string apkPath)
        {
            if (!File.Exists(apkPath))
            {
                Debug.LogError("InstallApk: file not found: " + apkPath);
                return false;
            }
            AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            AndroidJavaObject file = new AndroidJavaObject("java.io.File", apkPath);
            string authority = activity.Call<string>("getPackageName") + ".fileprovider";
            AndroidJavaClass fileProvider = new AndroidJavaClass("androidx.core.content.FileProvider");
            AndroidJavaObject uri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", activity, authority, file);
            AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.VIEW");
            intent.Call<AndroidJavaObject>("setDataAndType", uri, "application/vnd.android.package-archive");
            intent.Call<AndroidJavaObject>("addFlags", FLAG_ACTIVITY_NEW_TASK | FLAG_GRANT_READ_URI_PERMISSION);
            activity.Call("startActivity", intent);
            return true;
        }
    }
}
