/*
 * Keeps the game's TCP link to the server: connects, frames outgoing protobuf Message objects with
 * a 2-byte length prefix, and reassembles incoming frames from socket reads into a queue. Connect
 * starts three loops that all run while isConnect holds: BeginReceive polls reads and feeds
 * HandleMsg, HandleQuest drains the queue through MsgHandler, and _DetectConnect sends a heartbeat
 * and calls Reconnect when no reply comes. Reconnect chooses by GameManager.status between a plain
 * reconnect, a logout, or a reconnect with automatic login using the saved account and the
 * in-memory password. The class also downloads files over HTTP into persistent storage, spreading
 * the writes across frames.
 */
using GaldeTro.Scene;
using Google.Protobuf;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

namespace GaldeTro.Net
{
    public class Client : MonoBehaviour
    {
        //{ field
        private string serverIP = "203.0.113.10";
        private int port = 12437;

        /// <summary>
        /// Set only by Connect(true) and never reset in this class.
        /// </summary>
        public bool isLocal = false;

        /// <summary>
        /// Chunk size for Download's file writes: at most this many bytes are written per frame.
        /// </summary>
        private const int IObyteNum = 65536;
        public Socket socket;

        /// <summary>
        /// Target of every socket read, 8192 bytes, reused for each read.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Holds a frame that has not fully arrived, its 2-byte length prefix included; cacheSize
        /// counts the bytes in it, and 0 means the next read starts on a frame boundary.
        /// </summary>
        private byte[] cache;
        private int cacheSize;

        /// <summary>
        /// Created on the first successful Connect and kept across reconnects, so its queue
        /// outlives a single socket.
        /// </summary>
        private MsgHandler handler;
        public static Client Instance;

        public bool isConnect;//是否连接到了服务器
        public string password;//the last login's password, for the reconnect's login; kept in memory only

        /// <summary>
        /// When false, HandleQuest leaves queued messages in place until it is set again.
        /// </summary>
        public bool handleMsg = true;
        public bool isDownloadSuccess;
        public float downloadProgress;
        public bool isDownloading = false;
        /// <summary>
        /// Ticks of the last downloaded file's last-write time, set only after a successful write.
        /// </summary>
        public long downloadFileWriteTime = 0;

        private Coroutine DetectCoroutine;
        public int failNum = 0;
        public bool receive = false;//在receive时将receive置为true
        private bool isReconn;
        private Coroutine ReceiveDataCoroutine;

        /// <summary>
        /// Type 2 is the type MsgHandler treats as a heartbeat reply.
        /// </summary>
        private Message HeartDetectMessage;
        /// <summary>
        /// Setting isConnect false ends the receive, handling and heartbeat loops, each of which
        /// tests it before its next pass; clearing Quests drops messages not yet handled.
        /// </summary>
        public void Init()
        {
            try
            {
                isConnect = false;
                handler?.Quests.Clear();
                // Throws when socket is null; the catch only logs and returns, which is why
                // OnDestroy checks socket before calling.
                socket.Dispose();
                socket = null;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return;
            }
        }
        private void Awake()
        {
            // Registers the instance that MsgHandler and other scripts reach through
            // Client.Instance.
            Instance = this;
            HeartDetectMessage = new Message() { Type = 2, SubType = 0 };
            buffer = new byte[8192];
        }
        private void OnDestroy()
        {
            if (socket != null)
            {
                Init();
            }
        }

        /// <summary>
        /// Does nothing while a connected socket exists. The connect attempt is polled each frame
        /// instead of blocking; on success it resets framing state and starts the read, dispatch
        /// and heartbeat loops, otherwise it invokes OnFailed if one is given.
        /// </summary>
        public IEnumerator Connect(bool local, Action OnFailed = null)
        {
            if (socket == null || !socket.Connected)
            {
                if (local)
                {
                    // serverIP is a field, so after one local connect every later Connect(false),
                    // reconnects included, also targets the local machine.
                    serverIP = "127.0.0.1";
                    isLocal = true;
                }
                IPEndPoint ip = new IPEndPoint(IPAddress.Parse(serverIP), port);
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                IAsyncResult result = socket.BeginConnect(ip, new AsyncCallback(OnConnectedCallback), socket);

                while (!result.IsCompleted)
                {
                    yield return null;
                }
                // Connected and the callback's isConnect are only certain once the connect is ended.
                try { socket.EndConnect(result); } catch (SocketException) { }
                if (socket.Connected)
                {
                    isConnect = true;
                    // handler, buffer and cache are created once and reused on reconnect, while
                    // cacheSize is reset so a partial frame from the old link is discarded.
                    if (handler == null)
                    {
                        handler = new MsgHandler();
                    }
                    if (buffer == null)
                    {
                        buffer = new byte[8192];
                    }
                    if (cache == null)
                    {
                        cache = new byte[16384];
                    }
                    cacheSize = 0;
                    StartCoroutine(BeginReceive());
                    StartCoroutine(HandleQuest());
                    DetectConnect();
                }
                else if(OnFailed != null)
                {
                    OnFailed();
                }
            }

        }

        /// <summary>
        /// Stops a running heartbeat loop first, so repeated connects leave only one.
        /// </summary>
        private void DetectConnect()
        {
            if(DetectCoroutine != null)
            {
                StopCoroutine(DetectCoroutine);
            }
            DetectCoroutine = StartCoroutine(_DetectConnect());
        }
        
        private IEnumerator _DetectConnect()
        {
            while (isConnect)
            {
                // Cleared before each ping; MsgHandler sets it when it dequeues a Type 2 message.
                receive = false;
                Send(HeartDetectMessage);
                // Waits on both Config.wait_3s and Config.wait_1s before checking for a reply.
                yield return Config.wait_3s;
                yield return Config.wait_1s;
                // GameManager.send is false while _ReceiveData is logging in again, which keeps
                // this check from starting a second reconnect during that time.
                if (!receive && GameManager.send)
                {
                    Reconnect();
                }
            }
        }

        /// <summary>
        /// Closes the socket, then acts by GameManager.status: below 2 nothing more; 2 to 5 a plain
        /// reconnect; 6 to 99 a logout through the login settings; 100 and above a reconnect with
        /// automatic login. Example: status 120 hides RoomWindow and logs in again, while status
        /// 150 or 600 logs in without touching it.
        /// </summary>
        private void Reconnect()
        {
            // Data.Init runs on every path, including status below 2.
            Data.Init();
            if (socket != null)
            {
                socket.Close();
            }
            if (GameManager.status < 2)
            {
                return;
            }
            if (GameManager.status < 6)
            {
                StartCoroutine(Connect(false));
            }
            else if (GameManager.status < 100)
            {
                SystemLogin.Instance.m_ButtonSetting.Logout();
            }
            else
            {
                // Re-login needs both a saved account in PlayerPrefs and the in-memory password;
                // without either the socket stays closed.
                if (!PlayerPrefs.HasKey("account") || password == null)
                {
                    return;
                }
                if(GameManager.status < 500 && GameManager.status != 150)
                {
                    SystemMenu.Instance.Reference.RoomWindow.SetActive(false);
                }
                ReceiveData();
            }
        }

        /// <summary>
        /// Stops an earlier re-login coroutine so only one runs.
        /// </summary>
        private void ReceiveData()
        {
            if(ReceiveDataCoroutine != null)
            {
                StopCoroutine(ReceiveDataCoroutine);
            }
            ReceiveDataCoroutine = StartCoroutine(_ReceiveData());
        }

        private IEnumerator _ReceiveData()
        {
            // StartCoroutine runs Connect up to its first yield, so socket already holds the new
            // socket when it is polled below.
            StartCoroutine(Connect(false));
            while (!socket.Connected)
            {
                yield return null;
            }
            yield return Config.wait_1s;
            // Logs in again with the saved account and the password SaveAccount kept in memory.
            Core.Send(Core.CreateMessage(Protos.PartCode.LAR, Protos.ActionCode.LOGIN_RESQUEST, PlayerPrefs.GetString("account"), password));
            float time = 0f;
            GameManager.dataComplete = false;
            GameManager.send = false;
            // Waits up to 10 seconds of accumulated frame time for GameManager.dataComplete, with
            // send kept false meanwhile.
            while (time < 10f && !GameManager.dataComplete)
            {
                time += Time.deltaTime;
                yield return null;
            }
            Debug.Log(1);
            if(GameManager.status < 500 && GameManager.status != 150)
            {
                SystemMenu.Instance.SetMoney(Data.money, Data.baohe);
            }
            // Without complete data the new socket is closed; send is still restored below on both
            // paths, so a later heartbeat check with no reply can call Reconnect again.
            if (!GameManager.dataComplete)
            {
                if(socket != null)
                {
                    socket.Close();
                }
            }
            else
            {
                // Status 500 and above reloads the Game scene and flags GameManager.reconnect.
                if (GameManager.status >= 500)
                {
                    Core.LoadScene("Game", LoadSceneMode.Single);
                    GameManager.reconnect = true;
                }
            }
            GameManager.send = true;
            isReconn = false;
        }

        /// <summary>
        /// Runs when the connect attempt completes, success or not; Connect still checks
        /// socket.Connected before treating it as a success.
        /// </summary>
        private void OnConnectedCallback(IAsyncResult ar)
        {
            isConnect = true;
        }

        /// <summary>
        /// 处理收到的消息
        /// </summary>
        /// <returns></returns>
        private IEnumerator HandleQuest()
        {
            while (isConnect)
            {
                try
                {
                    // Dispatches at most three queued messages per frame, spreading handler work
                    // over frames; the outer loop ends when isConnect turns false.
                    for (int i = 0; handler.Quests.Count > 0 && i < 3 && handleMsg; i++)
                    {
                        handler.HandleMsg();
                    }
                }
                catch (Exception ex)
                {
                    // The message that failed is written down and dropped; the next ones are handled.
                    Core.WriteTextToFile("error.txt", ex.Message);
                }
                yield return null;
            }
        }

        /// <summary>
        /// 开始监听
        /// </summary>
        /// <returns></returns>
        private IEnumerator BeginReceive()
        {
            while (isConnect)
            {
                
                IAsyncResult ar;
                try 
                {
                    // Each read is started without a callback and polled every frame; if starting
                    // it throws, for example on a closed socket, this loop ends for good.
                    ar = socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, null, null);
                }
                catch
                {
                    yield break;
                }
                while (!ar.IsCompleted)
                {
                    yield return null;
                }
                int readCount = 0;
                try 
                {
                    // If ending the read throws, readCount stays 0 and nothing is parsed this
                    // pass.
                    readCount = socket.EndReceive(ar);
                }
                catch
                {

                }
                int startIndex = 0;
                // One read may hold several frames or parts of them, so HandleMsg consumes one
                // frame or fragment per call and returns the bytes it used. Example: a 10-byte
                // read holding a prefix of 6 and a 6-byte body returns 8, leaving 2 bytes at
                // startIndex 8 for the next call.
                while (readCount > 0)
                {
                    int count = HandleMsg(readCount, startIndex);
                    readCount -= count;
                    startIndex += count;
                }
                yield return null;
            }
        }

        /// <summary>
        /// Consumes bytes from buffer at startIndex and returns how many it used. The branch
        /// depends on cacheSize: 0 starts a new frame, 1 means only the first prefix byte is held,
        /// and more than 1 means the prefix and part of the body are held. Every complete body is
        /// parsed and queued for HandleQuest. Lengths are read with BitConverter.ToInt16 in the
        /// machine's byte order, matching Serialize.
        /// </summary>
        private int HandleMsg(int readCount, int startIndex = 0)
        {
            byte[] msgBuffer;
            int msgLen = 0;
            // A lone byte at a frame boundary is half of the prefix, so it is kept in cache until
            // the next read.
            if (readCount == 1 && cacheSize == 0)
            {
                cache[0] = buffer[startIndex];
                cacheSize = 1;
                return 1;
            }
            if (cacheSize == 1)
            {
                // The first byte of this read completes the prefix, so the body starts at
                // startIndex + 1.
                cache[1] = buffer[startIndex];
                msgLen = BitConverter.ToInt16(cache, 0);
                if (!IsValidMsgLength(msgLen))
                {
                    cacheSize = 0;
                    Reconnect();
                    return readCount;
                }
                if (readCount - 1 < msgLen)
                {
                    try
                    {
                        Buffer.BlockCopy(buffer, startIndex + 1, cache, 2, readCount - 1);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogException(ex);
                        cacheSize = 0;
                        Reconnect();
                        return readCount;
                    }
                    // cacheSize becomes 1 + readCount: the two prefix bytes plus readCount - 1
                    // body bytes.
                    cacheSize += readCount;
                    return readCount;
                }
                else
                {
                    msgBuffer = new byte[msgLen];
                    Buffer.BlockCopy(buffer, startIndex + 1, msgBuffer, 0, msgLen);
                    Message msg = Deserialize(msgBuffer);
                    if (msg != null)
                    {
                        handler.Quests.Enqueue(msg);
                    }
                    else
                    {
                        Reconnect();
                    }
                    cacheSize = 0;
                    // Counts the second prefix byte plus the body.
                    return msgLen + 1;
                }
            }
            if (cacheSize > 1)
            {
                msgLen = BitConverter.ToInt16(cache, 0);
                if (!IsValidMsgLength(msgLen))
                {
                    cacheSize = 0;
                    Reconnect();
                    return readCount;
                }
                // Example: msgLen 100 with cacheSize 42 means 40 body bytes are held; a read of 50
                // gives 90 < 100 and is appended, while a read of 80 completes the frame with 60
                // of its bytes and returns 60, leaving 20.
                if (readCount + cacheSize - 2 < msgLen)
                {
                    try
                    {
                        Buffer.BlockCopy(buffer, startIndex, cache, cacheSize, readCount);
                    }
                    catch(Exception ex)
                    {
                        Debug.LogException(ex);
                        cacheSize = 0;
                        Reconnect();
                        return readCount;
                    }
                    cacheSize += readCount;
                    return readCount;
                }
                else
                {
                    msgBuffer = new byte[msgLen];
                    Buffer.BlockCopy(cache, 2, msgBuffer, 0, cacheSize - 2);
                    Buffer.BlockCopy(buffer, startIndex, msgBuffer, cacheSize - 2, msgLen - cacheSize + 2);
                    // Only the bytes taken from this read are reported back, not those already
                    // cached.
                    int skipCount = msgLen - cacheSize + 2;
                    Message msg = Deserialize(msgBuffer);
                    if (msg != null)
                    {
                        handler.Quests.Enqueue(msg);
                    }
                    else
                    {
                        Reconnect();
                    }
                    cacheSize = 0;
                    return skipCount;
                }
            }
            if (cacheSize == 0)
            {
                // readCount is at least 2 here, because a single leftover byte took the first
                // branch, so both prefix bytes are in buffer.
                msgLen = BitConverter.ToInt16(buffer, startIndex);
                if (!IsValidMsgLength(msgLen))
                {
                    cacheSize = 0;
                    Reconnect();
                    return readCount;
                }
                if (readCount - 2 < msgLen)
                {
                    // The whole remainder, prefix included, goes into cache, which matches the
                    // layout the cacheSize > 1 branch expects.
                    Buffer.BlockCopy(buffer, startIndex, cache, 0, readCount);
                    cacheSize += readCount;
                    Debug.Log("截断数据包");
                    return readCount;
                }
                else
                {
                    msgBuffer = new byte[msgLen];
                    Message msg;
                    try
                    {
                        Buffer.BlockCopy(buffer, 2 + startIndex, msgBuffer, 0, msgLen);
                        msg = Deserialize(msgBuffer);
                    }
                    catch(Exception ex)
                    {
                        Debug.Log($"消息解析异常，长度：{msgLen}，readCount：{readCount}，cacheSize：{cacheSize}");
                        Debug.LogException(ex);
                        msg = null;
                        cacheSize = 0;
                        Reconnect();
                        return readCount;
                    }
                    if (msg != null)
                    {
                        handler.Quests.Enqueue(msg);
                    }
                    else
                    {
                        // A failed parse discards the rest of this read as well as restarting the
                        // link.
                        Reconnect();
                        return readCount;
                    }
                    return msgLen + 2;
                }
            }
            return 0;
        }

        /// <summary>
        /// Rejects negative lengths and any length whose body plus 2-byte prefix would not fit in
        /// cache (at most 16382), which keeps every partial-frame copy in bounds. A length of 0
        /// passes and yields an empty body.
        /// </summary>
        private bool IsValidMsgLength(int msgLen)
        {
            return msgLen >= 0 && msgLen <= cache.Length - 2;
        }

        /// <summary>
        /// A frame is a 2-byte prefix from BitConverter.GetBytes of the body size cast to short,
        /// followed by the protobuf body. Example: a 300-byte body gives prefix bytes 0x2C 0x01 on
        /// a little-endian machine and a 302-byte frame.
        /// </summary>
        private byte[] Serialize(Message m)
        {
            byte[] data = BitConverter.GetBytes((short)m.CalculateSize());
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Write(data);
                m.WriteTo(stream);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the bytes do not parse; HandleMsg treats null as a
        /// broken stream and calls Reconnect.
        /// </summary>
        private Message Deserialize(byte[] data)
        {
            using (MemoryStream stream = new MemoryStream(data))
            {
                try
                {
                    return Message.Parser.ParseFrom(stream);
                }
                catch(Exception ex)
                {
                    Debug.Log($"解析Message错误，长度：{data.Length}，异常：{ex.Message}");
                    return null;
                }
            }
        }

        /// <summary>
        /// Blocking send of one framed message; any failure, a null or closed socket included, is
        /// only logged and the message is lost.
        /// </summary>
        public void Send(Message m)
        {
            try
            {

                socket.Send(Serialize(m));
            }
            catch
            {
                Debug.Log("发送消息失败");
            }
        }

        /// <summary>
        /// Saves the file named at the end of url under persistentDataPath/directory, creating the
        /// folder if needed, and updates downloadProgress each frame. isDownloadSuccess starts
        /// false and turns true only after the file is fully written.
        /// </summary>
        public IEnumerator Download(string url, string directory = "")
        {
            isDownloadSuccess = false;
            isDownloading = true;
            string savePath = Application.persistentDataPath + "/" +directory;
            if (!Directory.Exists(savePath))
            {
                Directory.CreateDirectory(savePath);
            }
            savePath += "/";
            UnityWebRequest request = UnityWebRequest.Get(url);
            // UnityWebRequest.timeout is in seconds.
            request.timeout = 500;
            request.SendWebRequest();

            while (!request.isDone)
            {
                downloadProgress = request.downloadProgress;
                yield return null;
            }
            if (request.result == UnityWebRequest.Result.Success)
            {
                byte[] result = request.downloadHandler.data;
                int readCount = 0;
                string path = savePath + Path.GetFileName(url);
                using (FileStream fs = new FileStream(savePath + Path.GetFileName(url), FileMode.Create, FileAccess.Write))
                {
                    // Example: 150000 bytes go out as 65536, 65536 and 18928 over three frames.
                    while (readCount < result.Length)
                    {
                        int length = result.Length - readCount > IObyteNum? IObyteNum : result.Length - readCount;
                        fs.Write(result, readCount, length);
                        fs.Flush();
                        readCount += length;
                        yield return null;
                    }
                }
                downloadFileWriteTime = new FileInfo(path).LastWriteTime.Ticks;
                isDownloadSuccess = true;
            }
            else
            {
                Debug.Log("下载失败");
            }
            // isDownloading is cleared on both the success and the failure path.
            request.Dispose();
            isDownloading = false;
        }

        /// <summary>
        /// Yields until the given request, started here, completes.
        /// </summary>
        private IEnumerator _Download(UnityWebRequest request)
        {
            yield return request.SendWebRequest();
        }
    }
}
