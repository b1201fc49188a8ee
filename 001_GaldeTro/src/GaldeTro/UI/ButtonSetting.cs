/*
 * Binds the music and sound-effect sliders to the audio player and to PlayerPrefs, restoring saved
 * values on Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GaldeTro.UI
{
    public class ButtonSetting : ButtonCore
    {
        //{ fields

        public Slider m_BGM;
        public Slider m_SE;

        //} end

        //{ lifecycles
        public virtual void Start()
        {
            if (m_BGM != null)
            {
                // The listener is added before the value is set, so restoring a saved value also
                // applies it to AudioPlayer and writes it back.
                m_BGM.onValueChanged.AddListener(SetBGMSlider);
                if (PlayerPrefs.HasKey("bgm"))
                {
                    m_BGM.value = PlayerPrefs.GetFloat("bgm");
                }
                else
                {
                    // With no saved value, music defaults to 0.7; the sound-effect slider has no
                    // default and keeps its own value.
                    m_BGM.value = 0.7f;
                }
            }
            if (m_SE != null)
            {
                m_SE.onValueChanged.AddListener(SetSESlider);
                if (PlayerPrefs.HasKey("se"))
                {
                    m_SE.value = PlayerPrefs.GetFloat("se");
                }
            }
        }
        //} end

        //{ Methods
        private void SetBGMSlider(float v)
        {
            AudioPlayer.Instance.SetBgmVoice(v);
            // Each slider change is applied and stored at once.
            PlayerPrefs.SetFloat("bgm", v);
        }
        private void SetSESlider(float v)
        {
            AudioPlayer.Instance.SetSeVoice(v);
            PlayerPrefs.SetFloat("se", v);
        }
        //} end
    }
}
