using UnityEngine;

/// <summary>
/// Plays background music and sound effects, and caches the clips Core.PlaySE loads. There is no
/// sound device here: a clip only counts as played.
/// </summary>
public class AudioPlayer : MonoBehaviour
{
    public static AudioPlayer Instance;
    public Dict<string, AudioClip> cache = new Dict<string, AudioClip>();
    public float bgmVolume = 0.7f;
    public float seVolume = 1f;
    public string bgm;
    public int bgmIndex;
    public AudioClip se;

    private void Awake()
    {
        Instance = this;
    }

    public void PlayBGM(string path, int index)
    {
        bgm = path;
        bgmIndex = index;
    }

    public void PlaySE(string path)
    {
        StartCoroutine(GaldeTro.Core.PlaySE(path, false));
    }

    public void PlaySE(AudioClip clip)
    {
        se = clip;
        Debug.Log("[sound] " + clip.name);
    }

    public void SetBgmVoice(float v)
    {
        bgmVolume = v;
    }

    public void SetSeVoice(float v)
    {
        seVolume = v;
    }
}
