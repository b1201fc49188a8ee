/*
 * A serializable update manifest read and written with JsonUtility; its arrays run in parallel, so
 * index i of Bundles matches index i of BundleVersion, CoreBundle and BundleWriteTime.
 */
using UnityEngine;
using System;

namespace LoadScene
{
    [System.Serializable]
    public class GameUpdateJson
    {
        public uint VersionNumber;
        public string Version;
        public string [] Bundles;
        public uint [] BundleVersion;
        public bool [] CoreBundle;
        /// <summary>
        /// Kept per bundle from its download and carried over unchanged for bundles that did not
        /// change.
        /// </summary>
        public long [] BundleWriteTime;

        public GameUpdateJson(uint versionNumber,string version,string [] bundles,uint [] bundleVersion,bool [] coreBundle,long [] bundleWriteTime)
        {
            VersionNumber = versionNumber;
            Version = version;
            Bundles = bundles;
            BundleVersion = bundleVersion;
            CoreBundle = coreBundle;
            BundleWriteTime = bundleWriteTime;
        }
    }
}
