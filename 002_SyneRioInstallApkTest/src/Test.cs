/*
 * Copies a bundled APK from streaming assets into persistent storage and passes that copy to the
 * installer, with one button for each step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;
namespace SyneRio.InstallApk.Test
{
    public class Test : MonoBehaviour
    {
        public Button btnMove;
        public Button btnInstall;
        void Start()
        {
            btnMove.onClick.AddListener(() =>
            {
                // Runs as a coroutine because the streaming-assets read is asynchronous; on
                // Android that path lies inside the APK, so UnityWebRequest is needed instead of
                // plain file IO.
                StartCoroutine(Move());
            });
            btnInstall.onClick.AddListener(() =>
            {
                // Expects Move to have finished copying first; the result is only logged.
                Debug.Log(InstallApk.Install(Application.persistentDataPath + "/AAA.apk"));
            });
        }
        IEnumerator Move()
        {
            // An existing copy is kept as is and is not refreshed.
            if (!System.IO.File.Exists(Application.persistentDataPath + "/AAA.apk"))
            {
                using (var request = UnityWebRequest.Get(Application.streamingAssetsPath + "/AAA.apk"))
                {
                    yield return request.SendWebRequest();
                    if (request.result == UnityWebRequest.Result.Success)
                        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/AAA.apk", request.downloadHandler.data);
                    else
                        print(request.error);
                }
            }
            else
            {
                // Logs that the file already exists.
                print("已经存在，");
            }
        }
    }
}
