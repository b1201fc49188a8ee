/*
 * Adds exit and logout actions to the login scene's settings panel on top of the volume sliders.
 */
using GaldeTro.Net;
using GaldeTro.Scene;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GaldeTro.UI
{
    public class ButtonSettingLogin : ButtonSetting
    {
        //{ fields
        public Button m_Exit;
        public Button m_Logout;
        //} end

        //{ lifecycles
        public override void Start()
        {
            base.Start();
        }
        //} end

        public void Exit()
        {
            Application.Quit();
        }

        /// <summary>
        /// Does nothing below status 6. Otherwise it clears data, sets status back to 1, hides the
        /// settings window and the logged-in view, tears down the connection through Client.Init,
        /// re-enables the login controls and forces a garbage collection. Client.Reconnect calls it
        /// at status 6 to 99.
        /// </summary>
        public void Logout()
        {
            if (GameManager.status < 6)
            {
                return;
            }
            Data.Init();
            GameManager.status = 1;
            SystemLogin.Instance.m_ButtonLogin.m_SettingWindow.gameObject.SetActive(false);
            SystemLogin.Instance.m_LoginSuccess.SetActive(false);
            Client.Instance.Init();
            SystemLogin.Instance.m_ButtonLogin.SetEnableButton(true);
            GC.Collect();
            SystemLogin.Instance.m_ButtonLogin.m_loginButton.gameObject.SetActive(true);
        }
    }
}
