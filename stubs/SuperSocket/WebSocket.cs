// Stand-in for SuperSocket 1.6 WebSocket (SuperWebSocket, not served here): only the members this suite calls.
// A small working server: HTTP upgrade handshake, text/binary frames in (masked) and out, ping/pong and close.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using SuperSocket.SocketBase;
using SuperSocket.SocketBase.Config;
using SuperSocket.SocketBase.Logging;

namespace SuperSocket.WebSocket
{
    public class WebSocketServer
    {
        private readonly List<WebSocketSession> sessions = new List<WebSocketSession>();
        private ServerConfig config;
        private IPAddress address;
        private TcpListener listener;

        public ServerState State { get; private set; } = ServerState.NotInitialized;

        public event SessionHandler<WebSocketSession> NewSessionConnected;
        public event SessionHandler<WebSocketSession, string> NewMessageReceived;
        public event SessionHandler<WebSocketSession, byte[]> NewDataReceived;
        public event SessionHandler<WebSocketSession, CloseReason> SessionClosed;

        // Takes the address and limits from config; an empty Ip or "Any" listens on all addresses.
        public bool Setup(RootConfig rootConfig, ServerConfig config, object socketServerFactory, object receiveFilterFactory, Log4NetLogFactory logFactory)
        {
            IPAddress ip = IPAddress.Any;
            if (config == null || config.Port <= 0 || (!string.IsNullOrEmpty(config.Ip) && config.Ip != "Any" && !IPAddress.TryParse(config.Ip, out ip)))
            {
                return false;
            }
            this.config = config;
            address = ip;
            State = ServerState.NotStarted;
            return true;
        }

        public bool Start()
        {
            if (State != ServerState.NotStarted)
            {
                return false;
            }
            try
            {
                listener = new TcpListener(address, config.Port);
                listener.Start();
            }
            catch (SocketException)
            {
                return false;
            }
            State = ServerState.Running;
            new Thread(AcceptLoop) { IsBackground = true }.Start(listener);
            return true;
        }

        public void Stop()
        {
            if (State != ServerState.Running)
            {
                return;
            }
            State = ServerState.NotStarted;
            listener.Stop();
            WebSocketSession[] open;
            lock (sessions)
            {
                open = sessions.ToArray();
            }
            foreach (var session in open)
            {
                session.Close(CloseReason.ServerShutdown);
            }
        }

        private void AcceptLoop(object tcpListener)
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = ((TcpListener)tcpListener).AcceptTcpClient();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                lock (sessions)
                {
                    if (config.MaxConnectionNumber > 0 && sessions.Count >= config.MaxConnectionNumber)
                    {
                        client.Close();
                        continue;
                    }
                }
                new Thread(new WebSocketSession(this, client, config.MaxRequestLength).Run) { IsBackground = true }.Start();
            }
        }

        internal void OnConnected(WebSocketSession session)
        {
            lock (sessions)
            {
                sessions.Add(session);
            }
            Raise(() => NewSessionConnected?.Invoke(session));
        }

        internal void OnClosed(WebSocketSession session, CloseReason reason)
        {
            lock (sessions)
            {
                sessions.Remove(session);
            }
            Raise(() => SessionClosed?.Invoke(session, reason));
        }

        internal void OnMessage(WebSocketSession session, string message) => Raise(() => NewMessageReceived?.Invoke(session, message));

        internal void OnData(WebSocketSession session, byte[] data) => Raise(() => NewDataReceived?.Invoke(session, data));

        private static void Raise(Action handler)
        {
            try
            {
                handler();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("WebSocket handler failed: " + ex);
            }
        }
    }

    public class WebSocketSession
    {
        private const string AcceptGuid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
        private readonly WebSocketServer server;
        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private readonly int maxRequestLength;
        private readonly object sendLock = new object();
        private int closed;

        internal WebSocketSession(WebSocketServer server, TcpClient client, int maxRequestLength)
        {
            this.server = server;
            this.client = client;
            this.maxRequestLength = maxRequestLength;
            stream = client.GetStream();
            RemoteEndPoint = (IPEndPoint)client.Client.RemoteEndPoint;
        }

        public string SessionID { get; } = Guid.NewGuid().ToString();

        public IPEndPoint RemoteEndPoint { get; }

        public void Send(string message)
        {
            if (closed == 0)
            {
                SendFrame(0x1, Encoding.UTF8.GetBytes(message));
            }
        }

        public void Close(CloseReason reason)
        {
            if (Interlocked.Exchange(ref closed, 1) == 1)
            {
                return;
            }
            try
            {
                if (reason != CloseReason.SocketError)
                {
                    SendFrame(0x8, new byte[] { 0x03, 0xE8 }); // status 1000
                }
            }
            catch (Exception)
            {
            }
            client.Close();
            server.OnClosed(this, reason);
        }

        internal void Run()
        {
            bool upgraded = false;
            try
            {
                upgraded = Handshake();
                if (upgraded)
                {
                    server.OnConnected(this);
                    Receive();
                }
            }
            catch (Exception)
            {
            }
            if (upgraded)
            {
                Close(CloseReason.SocketError); // nothing happens when already closed
            }
            else
            {
                closed = 1;
                client.Close();
            }
        }

        private void Receive()
        {
            var message = new MemoryStream();
            int messageOpcode = 0;
            while (closed == 0)
            {
                byte[] head = ReadExact(2);
                int opcode = head[0] & 0x0F;
                long length = head[1] & 0x7F;
                if (length >= 126)
                {
                    byte[] extended = ReadExact(length == 126 ? 2 : 8);
                    length = 0;
                    foreach (byte b in extended)
                    {
                        length = (length << 8) | b;
                    }
                }
                if ((head[1] & 0x80) == 0 || length < 0 || (maxRequestLength > 0 && message.Length + length > maxRequestLength))
                {
                    Close(CloseReason.ProtocolError); // client frames must be masked and within the limit
                    return;
                }
                byte[] mask = ReadExact(4);
                byte[] payload = ReadExact((int)length);
                for (int i = 0; i < payload.Length; i++)
                {
                    payload[i] ^= mask[i % 4];
                }
                if (opcode == 0x8)
                {
                    Close(CloseReason.ClientClosing);
                    return;
                }
                if (opcode == 0x9)
                {
                    SendFrame(0xA, payload);
                }
                if (opcode > 0x2)
                {
                    continue; // ping, pong
                }
                messageOpcode = opcode == 0 ? messageOpcode : opcode;
                message.Write(payload, 0, payload.Length);
                if ((head[0] & 0x80) == 0)
                {
                    continue; // more fragments follow
                }
                byte[] data = message.ToArray();
                message.SetLength(0);
                if (messageOpcode == 0x1)
                {
                    server.OnMessage(this, Encoding.UTF8.GetString(data));
                }
                else
                {
                    server.OnData(this, data);
                }
            }
        }

        private bool Handshake()
        {
            var request = new StringBuilder();
            while (!request.ToString().EndsWith("\r\n\r\n"))
            {
                int b = stream.ReadByte();
                if (b < 0 || request.Length > 8192)
                {
                    return false;
                }
                request.Append((char)b);
            }
            Match key = Regex.Match(request.ToString(), @"^Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            string response = "HTTP/1.1 400 Bad Request\r\nConnection: close\r\n\r\n";
            if (key.Success)
            {
                using (var sha1 = SHA1.Create())
                {
                    byte[] hash = sha1.ComputeHash(Encoding.ASCII.GetBytes(key.Groups[1].Value + AcceptGuid));
                    response = "HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: "
                        + Convert.ToBase64String(hash) + "\r\n\r\n";
                }
            }
            byte[] bytes = Encoding.ASCII.GetBytes(response);
            stream.Write(bytes, 0, bytes.Length);
            return key.Success;
        }

        private byte[] ReadExact(int count)
        {
            var buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("connection closed");
                }
            }
            return buffer;
        }

        private void SendFrame(int opcode, byte[] data)
        {
            int extended = data.Length < 126 ? 0 : data.Length <= 0xFFFF ? 2 : 8;
            var frame = new MemoryStream();
            frame.WriteByte((byte)(0x80 | opcode));
            frame.WriteByte((byte)(extended == 0 ? data.Length : extended == 2 ? 126 : 127));
            for (int shift = 8 * (extended - 1); shift >= 0; shift -= 8)
            {
                frame.WriteByte((byte)((long)data.Length >> shift));
            }
            frame.Write(data, 0, data.Length);
            lock (sendLock)
            {
                stream.Write(frame.GetBuffer(), 0, (int)frame.Length);
            }
        }
    }
}
