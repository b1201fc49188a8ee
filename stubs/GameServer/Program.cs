// A stand-in of the game's server, not the server: it holds no game rules. Who plays the server types the replies.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Google.Protobuf;
using GaldeTro.Protobuf;

namespace GameServer
{
    public static class Program
    {
        // The client keeps a 16384-byte cache and rejects a length above cache.Length - 2.
        private const int MaxLength = 16382;
        private static readonly List<NetworkStream> clients = new List<NetworkStream>();

        public static int Main(string[] args)
        {
            int port = 12437;
            for (int i = 0; i < args.Length; i++)
                if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i], CultureInfo.InvariantCulture);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine($"listening on 127.0.0.1:{port}");
            new Thread(() => Accept(listener)) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "quit") { listener.Stop(); return 0; }
                if (line.Length == 0) continue;
                // "wait SECONDS" holds the following lines back (for piped sessions).
                if (line.StartsWith("wait ")) { Thread.Sleep((int)(float.Parse(line.Substring(5), CultureInfo.InvariantCulture) * 1000)); continue; }
                Message m;
                try { m = Parse(line); }
                catch (Exception ex) { Console.WriteLine($"error: {ex.Message} in line: {line}"); continue; }
                if (m.CalculateSize() > MaxLength) { Console.WriteLine($"error: message too long ({m.CalculateSize()} bytes)"); continue; }
                NetworkStream[] all;
                lock (clients) all = clients.ToArray();
                Console.WriteLine($"sent {all.Count(s => Send(s, m))}");
            }
            Thread.Sleep(Timeout.Infinite); // end of input (run in the background): keep serving; only `quit` stops
            return 0;
        }

        private static void Accept(TcpListener listener)
        {
            try { while (true) { var c = listener.AcceptTcpClient(); new Thread(() => Serve(c)) { IsBackground = true }.Start(); } }
            catch (SocketException) { } // the listener was stopped by `quit`
        }

        private static void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            string who = client.Client.RemoteEndPoint?.ToString();
            lock (clients) clients.Add(stream);
            Console.WriteLine($"connected {who}");
            var buf = new byte[65536];
            int have = 0;
            try
            {
                while (true)
                {
                    if (have == buf.Length) throw new IOException("buffer full");
                    int n = stream.Read(buf, have, buf.Length - have);
                    if (n <= 0) break;
                    have += n;
                    int pos = 0;
                    while (have - pos >= 2)
                    {
                        int len = BitConverter.ToInt16(buf, pos); // little-endian signed, as the client writes and reads it
                        if (len < 0 || len > MaxLength) throw new IOException($"bad length {len}");
                        if (have - pos - 2 < len) break; // the rest of this frame comes in a later read
                        var m = Message.Parser.ParseFrom(buf, pos + 2, len);
                        pos += 2 + len;
                        Console.WriteLine("recv " + Format(m));
                        if (m.Type == 2) Send(stream, new Message { Type = 2, SubType = 0 });
                    }
                    Buffer.BlockCopy(buf, pos, buf, 0, have - pos);
                    have -= pos;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is InvalidProtocolBufferException || ex is ObjectDisposedException)
            {
                Console.WriteLine($"error: {who}: {ex.Message}");
            }
            lock (clients) clients.Remove(stream);
            client.Close();
            Console.WriteLine($"closed {who}");
        }

        private static bool Send(NetworkStream stream, Message m)
        {
            byte[] body = m.ToByteArray();
            byte[] frame = new byte[body.Length + 2];
            BitConverter.TryWriteBytes(frame.AsSpan(0, 2), (short)body.Length);
            if (!BitConverter.IsLittleEndian) Array.Reverse(frame, 0, 2);
            body.CopyTo(frame, 2);
            try { lock (stream) stream.Write(frame, 0, frame.Length); return true; }
            catch (Exception) { return false; }
        }

        // `TYPE SUBTYPE ints | floats | strings`, each list comma-separated, each part optional.
        private static Message Parse(string line)
        {
            string[] parts = line.Split('|');
            if (parts.Length > 3) throw new FormatException("more than three parts");
            string[] head = parts[0].Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (head.Length < 2) throw new FormatException("TYPE and SUBTYPE are needed");
            var m = new Message { Type = int.Parse(head[0], CultureInfo.InvariantCulture), SubType = int.Parse(head[1], CultureInfo.InvariantCulture) };
            if (head.Length > 2) m.IntMsg.AddRange(List(head[2]).Select(s => int.Parse(s, CultureInfo.InvariantCulture)));
            if (parts.Length > 1) m.FloMsg.AddRange(List(parts[1]).Select(s => float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture)));
            if (parts.Length > 2) m.StrMsg.AddRange(List(parts[2]));
            return m;
        }

        private static IEnumerable<string> List(string part) =>
            part.Trim().Length == 0 ? Array.Empty<string>() : part.Split(',').Select(s => s.Trim());

        private static string Format(Message m)
        {
            string s = $"{m.Type} {m.SubType}";
            if (m.IntMsg.Count > 0) s += " " + string.Join(",", m.IntMsg.Select(i => i.ToString(CultureInfo.InvariantCulture)));
            s += " |";
            if (m.FloMsg.Count > 0) s += " " + string.Join(",", m.FloMsg.Select(f => f.ToString("R", CultureInfo.InvariantCulture)));
            s += " |";
            if (m.StrMsg.Count > 0) s += " " + string.Join(",", m.StrMsg);
            return s;
        }
    }
}
