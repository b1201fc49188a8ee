/*
 * Disables a Unity Button, plays a sound effect through Core.PlaySE and runs a callback,
 * re-enabling the button after a fixed wait or once a window goes inactive; the two IEnumerator
 * methods run only when started as coroutines.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GaldeTro.UI
{
    public class ButtonCore : MonoBehaviour
    {
        /// <summary>
        /// 指定時間待つ処理をする
        /// </summary>
        /// <param name="time">止める時間</param>
        /// <returns></returns>
        public IEnumerator WaitTimeButton(Button button,float time,string se, System.Action action)
        {
            // The button ignores clicks until the wait below finishes.
            button.enabled = false;
            Core.PlaySE(se);
            action();
            yield return StartCoroutine(Config.WaitForSeconds(time));
            button.enabled = true;
        }

        /// <summary>
        /// ウィンドウを開き、閉じられるまでボタンを無効化する
        /// </summary>
        /// <returns></returns>
       public IEnumerator OpenWindowButton(Button button, Transform window, string se, System.Action action, bool isClose = true)
        {
            button.enabled = false;
            Core.PlaySE(se);
            // With isClose true the window is deactivated, otherwise activated; action runs
            // afterwards, so it can still change that state before the loop polls it once per
            // frame.
            window.gameObject.SetActive(isClose ? false : true);
            action();

            //画面を閉じたら有効化 
            while (window.gameObject.activeInHierarchy) { yield return null; }

            button.enabled = true;
        }

        public void OpenWindowFromButton(Transform window)
        {
            window.gameObject.SetActive(true);
            // Zeroing localPosition centres the window on its parent.
            window.localPosition = Vector3.zero;
        }
    }
}
