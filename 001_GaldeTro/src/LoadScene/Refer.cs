/*
 * Holds the loading screen's UI references; LoadManager shows InitText, toggles the download
 * buttons and writes DownloadPercent.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
namespace LoadScene
{
    public class Refer : MonoBehaviour
    {
        public Slider ProgressBar;
        public GameObject InitText;
        public TextMeshProUGUI LoadText;

        public Button RetryButton;
        public TextMeshProUGUI DownloadPercent;
        public Button DownloadYesButton;
        public Button DownloadCancelButton;
        public Canvas Canvas;
    }
}
