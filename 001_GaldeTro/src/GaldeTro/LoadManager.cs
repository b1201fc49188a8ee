using GaldeTro;
using GaldeTro.Net;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

namespace GaldeTro
{
    public class LoadManager : MonoBehaviour
    {
        public static LoadManager Instance;
        public TMP_FontAsset DefaultFont;
        private void Awake()
        {
            // The last LoadManager to wake wins. Core.LoadFont reads DefaultFont through Instance.
            Instance = this;
        }
        private void Start()
        {
            StartCoroutine(SceneLoginLoad());
        }

        public static IEnumerator SceneLoginLoad()
        {
            yield return null;
            SceneManager.LoadScene("Login");
        }
        
        public string version = "V1.0.0";
    }
}
