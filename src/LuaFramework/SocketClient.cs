using System;
using System.Buffers.Binary;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

namespace LuaFramework {
    /// <summary>
    /// Ids of the socket's own events, as NetworkManager.AddEvent gets them.
    /// </summary>
    public class Protocal {
        public const int Connect = 101;     //连接服务器
        public const int Exception = 102;   //异常掉线 (body: the error text)
        public const int Disconnect = 103;  //服务器断开
    }

    /// <summary>
    /// TCP client to AppConst.SocketAddress:SocketPort. A frame is an int32 length (little-endian)
    /// then the message; a message starts with its int32 id. A worker thread reads the frames
    /// and hands each to NetworkManager.AddEvent(id, buffer) with the read position after the id.
    /// </summary>
    public class SocketClient {
        private TcpClient client;
        private NetworkStream stream;
        private MemoryStream memStream;     // received bytes not yet cut into frames
        private readonly object m_lock = new object();
        private int m_nSession;             // raised by Close: readers of older sessions stop quietly

        public void OnRegister() {
            memStream = new MemoryStream();
        }

        public void OnRemove() {
            lock (m_lock) {
                CloseLocked();
                memStream = null;
            }
        }

        /// <summary>
        /// Connects (waiting at most 5 s); a failure becomes a Protocal.Exception event.
        /// </summary>
        public void SendConnect() {
            Close();
            TcpClient tcp = new TcpClient();
            try {
                if (!tcp.ConnectAsync(AppConst.SocketAddress, AppConst.SocketPort).Wait(5000))
                    throw new TimeoutException("connect timed out");
            } catch (Exception e) {
                tcp.Close();
                AddEvent(Protocal.Exception, e.GetBaseException().Message);
                return;
            }
            int session;
            NetworkStream ns = tcp.GetStream();
            lock (m_lock) {
                client = tcp;
                stream = ns;
                session = m_nSession;
            }
            AddEvent(Protocal.Connect, null);
            Thread thread = new Thread(() => Receive(ns, session));
            thread.IsBackground = true;
            thread.Start();
        }

        public void Close() {
            lock (m_lock) {
                CloseLocked();
            }
        }

        public bool IsTcpClientConnected() {
            lock (m_lock) {
                return client != null && client.Connected;
            }
        }

        /// <summary>
        /// Sends the buffer's bytes as one frame.
        /// </summary>
        public void SendMessage(ByteBuffer buffer) {
            byte[] msg = buffer.ToBytes();
            byte[] frame = new byte[msg.Length + 4];
            BinaryPrimitives.WriteInt32LittleEndian(frame, msg.Length);
            Buffer.BlockCopy(msg, 0, frame, 4, msg.Length);

            NetworkStream ns;
            int session;
            lock (m_lock) {
                ns = stream;
                session = m_nSession;
            }
            if (ns == null) {
                Debug.LogError("SocketClient: not connected, message dropped");
                return;
            }
            try {
                ns.Write(frame, 0, frame.Length);
            } catch (Exception e) {
                OnLost(session, Protocal.Exception, e.Message);
            }
        }

        void Receive(NetworkStream ns, int session) {
            byte[] chunk = new byte[8192];
            try {
                while (true) {
                    int n = ns.Read(chunk, 0, chunk.Length);
                    if (n <= 0) break;
                    lock (m_lock) {
                        if (session != m_nSession || memStream == null) return;
                        memStream.Write(chunk, 0, n);
                        CutFrames();
                    }
                }
                OnLost(session, Protocal.Disconnect, "closed by server");
            } catch (Exception e) {
                OnLost(session, Protocal.Exception, e.Message);
            }
        }

        // Hands on every whole frame in memStream and keeps the rest.
        void CutFrames() {
            byte[] all = memStream.ToArray();
            int pos = 0;
            while (all.Length - pos >= 4) {
                int len = BinaryPrimitives.ReadInt32LittleEndian(new ReadOnlySpan<byte>(all, pos, 4));
                if (len < 4) throw new InvalidDataException("bad frame length " + len);
                if (all.Length - pos - 4 < len) break;
                byte[] msg = new byte[len];
                Buffer.BlockCopy(all, pos + 4, msg, 0, len);
                pos += 4 + len;
                ByteBuffer buffer = new ByteBuffer(msg);
                NetworkManager.AddEvent(buffer.ReadInt(), buffer);
            }
            memStream.SetLength(0);
            memStream.Write(all, pos, all.Length - pos);
        }

        // Connection lost (not by Close): closes and reports it once.
        void OnLost(int session, int id, string error) {
            lock (m_lock) {
                if (session != m_nSession) return;
                CloseLocked();
            }
            AddEvent(id, error);
        }

        void CloseLocked() {
            m_nSession++;
            if (client != null) client.Close();
            client = null;
            stream = null;
            if (memStream != null) memStream.SetLength(0);
        }

        static void AddEvent(int id, string text) {
            ByteBuffer buffer = new ByteBuffer();
            if (text != null) buffer.WriteBytes(Encoding.UTF8.GetBytes(text));
            NetworkManager.AddEvent(id, buffer);
        }
    }
}
