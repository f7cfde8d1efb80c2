/*
 * Holds one TcpClient at a time. Connect opens it on a thread-pool thread, one background thread
 * per connection reads framed replies, and request writes framed requests on the caller's thread.
 * The client, stream, pending callbacks and request counter are shared by these threads under
 * _lock. Each asynchronous step first checks that client is still the TcpClient it began with, so
 * a replaced connection neither sets the stream nor raises events. Lost and disconnect both clear
 * the state: Lost raises onError, and disconnect raises onClose only if a stream had been set.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Casino.Scripts.Global;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.PomeloClient
{
    /// <summary>
    /// Socket client of the game server. Each message either way is a 4-byte big-endian length and
    /// that many bytes: a request is the UTF-8 text of Protocol.encode (its header bytes are
    /// characters of those codes), a reply the 4-byte request id followed by the JSON reply.
    /// Replies and connection events run on the main thread through the Dispatcher.
    /// </summary>
    public class PomeloClient
    {
        private static PomeloClient instance = null;
        /// <summary>
        /// Guards client, stream, callbacks and reqId across the caller, the connect thread and the
        /// receive thread.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Reply handlers by request id; each one is removed when its reply arrives, and all are
        /// dropped on connect, disconnect or loss.
        /// </summary>
        private readonly Dictionary<int, Action<JsonObject>> callbacks = new Dictionary<int, Action<JsonObject>>();
        private TcpClient client;
        private NetworkStream stream;
        private int reqId = 0;
        private Action onOpen;
        private Action onError;
        private Action onClose;

        public static PomeloClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PomeloClient();
                }
                return instance;
            }
        }

        public void SetAction(Action onOpen, Action onError, Action onClose)
        {
            this.onOpen = onOpen;
            this.onError = onError;
            this.onClose = onClose;
        }

        /// <summary>
        /// Connects to "ip:port" off the main thread; onOpen then onConnected run on the main thread
        /// once connected, onError when the connection fails.
        /// </summary>
        public void Connect(string url, Action onConnected)
        {
            // The url must contain a colon; "host:3010" gives host "host" and port 3010.
            int colon = url.LastIndexOf(':');
            string host = url.Substring(0, colon);
            int port = int.Parse(url.Substring(colon + 1));
            var tcp = new TcpClient();
            lock (_lock)
            {
                // A connection still open is dropped without a close event.
                if (client != null)
                {
                    client.Close();
                }
                client = tcp;
                // The stream stays null until the connect succeeds, so IsConnected is false and
                // request sends nothing in the meantime.
                stream = null;
                callbacks.Clear();
            }
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    tcp.Connect(host, port);
                    lock (_lock)
                    {
                        // A later Connect or disconnect has replaced client, so this socket is
                        // closed without any event.
                        if (client != tcp)
                        {
                            tcp.Close();
                            return;
                        }
                        stream = tcp.GetStream();
                    }
                    // A background thread, so it does not keep the process alive.
                    new Thread(() => Receive(tcp)) { IsBackground = true }.Start();
                    Dispatch(() =>
                    {
                        if (onOpen != null) onOpen();
                        if (onConnected != null) onConnected();
                    });
                }
                catch (Exception e)
                {
                    Debug.Log("Pomelo connect failed:" + e.Message);
                    // Lost raises onError only if this socket is still the current one.
                    Lost(tcp);
                }
            });
        }

        public bool IsConnected()
        {
            lock (_lock)
            {
                return client != null && stream != null && client.Connected;
            }
        }

        /// <summary>
        /// Closes the connection the client asked to close; pending callbacks are dropped.
        /// </summary>
        public void disconnect()
        {
            bool wasConnected;
            lock (_lock)
            {
                // onClose is raised only for a connection that had finished opening.
                wasConnected = stream != null;
                if (client != null)
                {
                    client.Close();
                }
                client = null;
                stream = null;
                callbacks.Clear();
            }
            if (wasConnected)
            {
                Dispatch(() => { if (onClose != null) onClose(); });
            }
        }

        public void request(string route, JsonObject msg, Action<JsonObject> cb)
        {
            byte[] body;
            NetworkStream s;
            lock (_lock)
            {
                // Ids run from 1 to int.MaxValue and start again.
                reqId = reqId % int.MaxValue + 1;
                // When there is no stream, nothing is sent and cb is never called; it stays stored
                // until the next clear.
                callbacks[reqId] = cb;
                body = Encoding.UTF8.GetBytes(Protocol.encode(reqId, route, msg));
                s = stream;
            }
            if (s == null)
            {
                return;
            }
            try
            {
                byte[] frame = new byte[4 + body.Length];
                WriteLength(frame, body.Length);
                Array.Copy(body, 0, frame, 4, body.Length);
                // Locking the stream keeps frames from two callers from interleaving.
                lock (s)
                {
                    s.Write(frame, 0, frame.Length);
                }
            }
            catch (Exception e)
            {
                Debug.Log("Pomelo send failed:" + e.Message);
                Lost(client);
            }
        }

        private void Receive(TcpClient tcp)
        {
            try
            {
                NetworkStream s = tcp.GetStream();
                byte[] header = new byte[4];
                while (ReadFully(s, header))
                {
                    // Big-endian: the bytes 00 00 01 02 give 258.
                    int length = (header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3];
                    byte[] body = new byte[length];
                    // A stream that closes mid-frame, or a body too short to hold the 4-byte id,
                    // ends the loop.
                    if (!ReadFully(s, body) || length < 4)
                    {
                        break;
                    }
                    int id = (body[0] << 24) | (body[1] << 16) | (body[2] << 8) | body[3];
                    object parsed;
                    // Text that does not parse leaves parsed null, so the handler is removed but
                    // not called.
                    SimpleJson.SimpleJson.TryDeserializeObject(Encoding.UTF8.GetString(body, 4, length - 4), out parsed);
                    Action<JsonObject> cb = null;
                    lock (_lock)
                    {
                        // The reader of a replaced connection returns here, skipping Lost, so it
                        // raises no error.
                        if (client != tcp)
                        {
                            return;
                        }
                        if (callbacks.TryGetValue(id, out cb))
                        {
                            callbacks.Remove(id);
                        }
                    }
                    var data = parsed as JsonObject;
                    if (cb != null && data != null)
                    {
                        Dispatch(() => cb(data));
                    }
                }
            }
            catch (Exception e)
            {
                Debug.Log("Pomelo receive failed:" + e.Message);
            }
            // Reached on server close, a bad frame or a read failure. After disconnect, client is
            // no longer this socket, so Lost raises nothing.
            Lost(tcp);
        }

        /// <summary>
        /// A connection that ends without the client closing it is reported as an error.
        /// </summary>
        private void Lost(TcpClient tcp)
        {
            lock (_lock)
            {
                // request can pass a null client once the connection has already been cleared.
                if (client != tcp || tcp == null)
                {
                    return;
                }
                tcp.Close();
                client = null;
                stream = null;
                callbacks.Clear();
            }
            Dispatch(() => { if (onError != null) onError(); });
        }

        private static bool ReadFully(NetworkStream s, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                // A short read loops until the buffer is full; 0 means the stream has ended.
                int n = s.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static void WriteLength(byte[] frame, int length)
        {
            // The same big-endian order the reader expects: 258 becomes 00 00 01 02.
            frame[0] = (byte)(length >> 24);
            frame[1] = (byte)(length >> 16);
            frame[2] = (byte)(length >> 8);
            frame[3] = (byte)length;
        }

        private static void Dispatch(Action action)
        {
            // Runs the action on the main thread, where the callbacks and events touch Unity
            // objects.
            Dispatcher.Instance.Invoke(action);
        }
    }
}
