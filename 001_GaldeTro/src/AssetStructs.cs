/*
 * Pairs each kind of loaded Unity asset (bundle, audio clip, sprite) with a path string.
 */
using UnityEngine;

public struct AssetBundleAsset
{
    public string path;
    public AssetBundle assetBundle;
}

public struct AudioAsset
{
    public string path;
    public AudioClip clip;
}

public struct SpriteAsset
{
    public string path;
    public Sprite sprite;
}
