using UnityEngine;
using System;

namespace LoadScene
{
    /// <summary>
    /// [Serializable] lets Unity serialize the public fields. The constructor stores the arrays as
    /// given without checking that their lengths agree.
    /// </summary>
    [System.Serializable]
    public class GameUpdateJson
    {
        public uint VersionNumber;
        public string Version;
        public string [] Bundles;
        public uint [] BundleVersion;
        public bool [] CoreBundle;
        public long [] BundleWriteTime;

        public GameUpdateJson(uint vb,string v,string [] b,uint [] bv,bool [] coreBundle,long [] bw)
        {
            VersionNumber = vb;
            Version = v;
            Bundles = b;
            BundleVersion = bv;
            CoreBundle = coreBundle;
            BundleWriteTime = bw;
        }
    }
}
