/*
 * Sets up the login scene. Awake registers the shared instance and fetches its Tip callback by
 * name from GameManager. Start sets status to 1, fills the version texts and news, then sizes the
 * news panel after one frame. SaveAccount stores the typed account in PlayerPrefs and hands the
 * password to Client for reconnect logins.
 */
using GaldeTro.UI;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace GaldeTro.Scene
{
    public class SystemLogin : MonoBehaviour
    {
        //{ fields

        public static SystemLogin Instance;
        public GameObject m_Tip;
        public TextMeshProUGUI m_TipText;
        public ButtonLogin m_ButtonLogin;
        public GameObject m_LoginSuccess;
        public TextMeshProUGUI m_NameText;
        public GameObject m_LoadingMask;
        public RectTransform m_Circle;
        public bool isLoading;

        public ButtonSettingLogin m_ButtonSetting;
        public TextMeshProUGUI m_SettingVersion;
        public RectTransform m_NewsContent;
        public TextMeshProUGUI m_Version;
        public ScrollRect m_News;

        public Action<string> Tip;
        //} end

        //{ lifecycles
        private void Awake()
        {
            Instance = this;
            Tip = GameManager.GetVar<Action<string>>("scene/login", "Tip");
        }

        public IEnumerator Start()
        {
            // Status 1 is below every threshold in Client.Reconnect, which then only clears data
            // and closes the socket.
            GameManager.status = 1;
            m_SettingVersion.text = LoadManager.Instance.version;
            SetNews();
            m_Version.text = "V" + GameManager.version;
            // One frame's wait lets the news text lay out so renderedHeight is current; the
            // content height is at least 300.
            yield return null;
            m_NewsContent.sizeDelta = new Vector2(0f, Mathf.Max(300f, m_ButtonLogin.m_NewsText.renderedHeight));
            // A normalized position of (0, 1) scrolls the news to the top.
            m_News.normalizedPosition = new Vector2(0f, 1f);
        }

        private void SetNews()
        {
            m_ButtonLogin.m_NewsText.text = Core.ReadTextFromFile("news.txt");
        }
        //} end

        public void SaveAccount()
        {
            PlayerPrefs.SetString("account", m_ButtonLogin.m_Account.text);
            // The password stays in memory for this run (the reconnect's login), not on the device.
            Net.Client.Instance.password = m_ButtonLogin.m_Password.text;
            // Removes any password still held in PlayerPrefs.
            PlayerPrefs.DeleteKey("password");
        }
    }
}
