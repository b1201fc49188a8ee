/*
 * Holds references to a tip text, a retry button and a progress slider.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GaldeTro.Scene
{
    public class SystemLoad : MonoBehaviour
    {
        public TextMeshProUGUI loadTipText;
        public Button m_Retry;
        public Slider m_Progress;
    }
}
