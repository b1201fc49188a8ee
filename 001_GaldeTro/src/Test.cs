/*
 * Unity component that starts a download coroutine through the assigned Client and sends that
 * client a message built from the inspector-set type, subtype and value arrays.
 */
using GaldeTro.Net;
using UnityEngine;

public class Test : MonoBehaviour
{
    public Client client;

    public int type;
    public int subtype;
    public int[] intMsg;
    public float[] floMsg;
    public string[] strMsg;

    public void ButtonTest()
    {
        // The coroutine runs on this component, so Unity stops it if this object is disabled or
        // destroyed.
        StartCoroutine(client.Download("file:///C:/_Project/Server/test.mp4", ""));
    }

    public void SendMessage()
    {
        Message message = GaldeTro.Core.CreateMessage(type, subtype, intMsg, floMsg, strMsg);
        client.Send(message);
    }
}
