/*
 * Tests the pieces the game's start and connection rest on. These are the byte layout of
 * Protocol.encode, Code's reply checks, the conversions and date parsing of JsonHelper.GetValue,
 * and Storage's version wipe and transaction queue over PlayerPrefs. They also cover Dispatcher's
 * per-frame queue and a PomeloClient talking to a single-use TcpListener served on a worker
 * thread. Tests that touch engine state first call Engine.Reset, Device.New or PlayerPrefs.Reload
 * so earlier data is not seen.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using Xunit;

namespace Casino.Tests
{
    /// <summary>The rules the game's start rests on: the wire format, reply codes, JSON reads, saved data, the main-thread queue.</summary>
    public class StartPathTests
    {
        /// <summary>
        /// Parses a literal and fails the test unless the result is a JSON object.
        /// </summary>
        private static JsonObject Json(string text)
        {
            object parsed;
            Assert.True(SimpleJson.SimpleJson.TryDeserializeObject(text, out parsed));
            return (JsonObject)parsed;
        }

        [Fact]
        public void ProtocolEncodeLaysOutIdRouteLengthRouteAndJson()
        {
            // Id 258 is 1 × 256 + 2, written as four big-endian bytes 0,0,1,2, followed by the
            // route length 3, the route, and then the JSON text.
            string encoded = Protocol.encode(258, "a.b", Json("{\"x\":1}"));
            // These characters are all below 128, so each UTF-8 byte matches one character of the
            // encoded string.
            Assert.Equal(new byte[] { 0, 0, 1, 2, 3, (byte)'a', (byte)'.', (byte)'b' }, Encoding.UTF8.GetBytes(encoded.Substring(0, 8)));
            Assert.Equal("{\"x\":1}", encoded.Substring(8));
            // Compared as characters: id 128 becomes char 0x80 and route length 200 becomes 0xC8,
            // one character per byte value.
            Assert.Equal("\0\0\0\u0080\u00C8", Protocol.encode(128, new string('r', 200), new JsonObject()).Substring(0, 5));
            // A route of 256 characters does not fit the one-byte length, so encode throws.
            Assert.Throws<ArgumentException>(() => Protocol.encode(1, new string('r', 256), new JsonObject()));
        }

        [Fact]
        public void CodeTellsSuccessFromDeclaredLogicErrors()
        {
            // IsOK needs the number 200, so a code given as a string fails.
            Assert.True(Code.IsOK(Json("{\"code\":200}")));
            Assert.False(Code.IsOK(Json("{\"code\":\"x\"}")));
            // 1001 and 10003 are declared logic errors and 500 is not; a reply without a code does
            // not equal 200.
            Assert.True(Code.IsLogicalError(Json("{\"code\":1001}")));
            Assert.True(Code.IsLogicalError(Json("{\"code\":10003}")));
            Assert.False(Code.IsLogicalError(Json("{\"code\":500}")));
            Assert.False(Code.IsEqual(Json("{}"), 200));
        }

        [Fact]
        public void JsonHelperGetValueFollowsItsTypeRules()
        {
            JsonObject obj = Json("{\"a\":{\"n\":\"42\",\"flag\":\"true\",\"num\":5,\"big\":12345678901}}");
            int n;
            // A number given as a string converts to int and counts as found.
            Assert.True(JsonHelper.GetValue(obj, "a.n", out n, -1));
            Assert.Equal(42, n);
            bool flag;
            // A bool given as the string "true" is not found: the call returns false, and flag
            // holds true, the same as the default.
            Assert.False(JsonHelper.GetValue(obj, "a.flag", out flag, true));
            Assert.True(flag);
            string text;
            // A number read as a string comes back as its text, "5".
            Assert.True(JsonHelper.GetValue(obj, "a.num", out text, null));
            Assert.Equal("5", text);
            // 12345678901 is beyond int range, so reading it as int fails, while reading it as
            // long succeeds.
            Assert.False(JsonHelper.GetValue(obj, "a.big", out n, 7));
            long big;
            Assert.True(JsonHelper.GetValue(obj, "a.big", out big, 0L));
            Assert.Equal(12345678901L, big);
            JsonObject inner;
            // A path ending on an object returns the nested JsonObject.
            Assert.True(JsonHelper.GetValue(obj, "a", out inner, null));
            // A path through a missing key returns false and the given default.
            Assert.False(JsonHelper.GetValue(obj, "a.missing.deeper", out text, "none"));
            Assert.Equal("none", text);

            // Server dates are UTC on a device in another time zone too; one that does not parse is now.
            string zone = Environment.GetEnvironmentVariable("TZ");
            try
            {
                // ClearCachedData makes TimeZoneInfo.Local read TZ again, and the offset check
                // confirms the +9 zone took effect.
                Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
                TimeZoneInfo.ClearCachedData();
                Assert.Equal(TimeSpan.FromHours(9), TimeZoneInfo.Local.BaseUtcOffset);
                var noon = new DateTime(2026, 8, 1, 12, 0, 0, DateTimeKind.Utc);
                DateTime date;
                // A time ending in Z comes back as that UTC instant, not moved by the local nine
                // hours.
                Assert.True(JsonHelper.GetValue(Json("{\"t\":\"2026-08-01T12:00:00.000Z\"}"), "t", out date, DateTime.MinValue));
                Assert.Equal(noon, date);
                Assert.Equal(noon, JsonHelper.ConvertJsonStringToDateTime("2026-08-01T12:00:00.000Z"));
                DateTime before = DateTime.UtcNow;
                // Text that does not parse gives the current UTC time, so it falls between the
                // times read before and after the call.
                Assert.InRange(JsonHelper.ConvertJsonStringToDateTime("1 August 2026"), before, DateTime.UtcNow);
            }
            finally
            {
                // Runs even on failure, so later tests get the original time zone.
                Environment.SetEnvironmentVariable("TZ", zone);
                TimeZoneInfo.ClearCachedData();
            }
        }

        private static Storage NewStorage()
        {
            // Each call adds another Storage. Creating it is what applies the saved-version check
            // that the tests read back through Storage.Instance.
            return new GameObject("Storage").AddComponent<Storage>();
        }

        [Fact]
        public void StorageWipesSavedDataOfAnotherAppVersionOnly()
        {
            Engine.Reset();
            Device.New();
            PlayerPrefs.Reload();
            // With the saved version equal to the app's, the token survives.
            PlayerPrefs.SetString("AppVersion", AppClient.AppVersion);
            PlayerPrefs.SetString("User_Token", "kept");
            NewStorage();
            Assert.Equal("kept", Storage.Instance.Get("User_Token"));

            // A different saved version makes the token read as an empty string and removes the
            // AppVersion key.
            PlayerPrefs.SetString("AppVersion", "0.0.1");
            NewStorage();
            Assert.Equal(string.Empty, Storage.Instance.Get("User_Token"));
            Assert.False(PlayerPrefs.HasKey("AppVersion"));
        }

        [Fact]
        public void StorageKeepsTransactionsUntilCompleteAndAcrossRestarts()
        {
            Engine.Reset();
            Device.New();
            PlayerPrefs.Reload();
            Storage storage = NewStorage();
            storage.AddTransaction(Json("{\"receiptToken\":\"T1\"}"));
            storage.AddTransaction(Json("{\"receiptToken\":\"T2\"}"), "pbw");
            // GetTransaction leaves the head in place, since two calls both see T1; without a good
            // type the default "shop" is set.
            Assert.Equal("T1", storage.GetTransaction().receiptToken);
            Assert.Equal("shop", storage.GetTransaction().goodType);

            // After the putback, T2 is first and T1 follows it, although the token is given in
            // lower case.
            storage.PutbackTransaction("t1");
            Assert.Equal("T2", storage.GetTransaction().receiptToken);
            storage.MarkTransactionComplete("T2");
            Assert.Equal("T1", storage.GetTransaction().receiptToken);
            storage.MarkTransactionComplete("T1");
            // Once both are marked complete, the queue is empty and returns null.
            Assert.Null(storage.GetTransaction());

            storage.AddTransaction(Json("{\"receiptToken\":\"T3\"}"));
            // Persist writes the queue into PlayerPrefs, so after a reload a new Storage finds T3.
            storage.Persist();
            PlayerPrefs.Reload();
            Assert.Equal("T3", NewStorage().GetTransaction().receiptToken);
        }

        [Fact]
        public void DispatcherRunsQueuedActionsOnTheNextFrame()
        {
            Engine.Reset();
            var dispatcher = new GameObject("Dispatcher").AddComponent<Dispatcher>();
            var order = new System.Collections.Generic.List<string>();
            // Invoke is called from a worker thread; it only queues the action.
            var worker = new Thread(() => dispatcher.Invoke(() =>
            {
                order.Add("first");
                Dispatcher.Instance.Invoke(() => order.Add("queued by first"));
            }));
            worker.Start();
            worker.Join();
            // Nothing ran during Invoke or on the worker thread.
            Assert.Empty(order);
            // One frame runs the queued action. The action it queues waits for the next frame
            // instead of running in the same pass.
            Engine.Step(Engine.FrameLength);
            Assert.Equal(new[] { "first" }, order);
            Engine.Step(Engine.FrameLength);
            Assert.Equal(new[] { "first", "queued by first" }, order);

            // An action that throws runs once, and the one queued after it still runs.
            dispatcher.Invoke(() => { throw new InvalidOperationException("queued action failed"); });
            dispatcher.Invoke(() => order.Add("after the failed one"));
            Engine.Step(Engine.FrameLength);
            Engine.Step(Engine.FrameLength);
            Assert.Equal(new[] { "first", "queued by first", "after the failed one" }, order);
        }

        [Fact]
        public void PomeloClientFramesRequestsAndMatchesRepliesOnTheMainThread()
        {
            Engine.Reset();
            new GameObject("Dispatcher").AddComponent<Dispatcher>();
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            string received = null;
            var server = new Thread(() =>
            {
                using (TcpClient peer = listener.AcceptTcpClient())
                {
                    NetworkStream s = peer.GetStream();
                    byte[] header = new byte[4];
                    // A frame starts with a four-byte big-endian length of the rest.
                    s.ReadExactly(header, 0, 4);
                    byte[] body = new byte[(header[0] << 24) | (header[1] << 16) | (header[2] << 8) | header[3]];
                    s.ReadExactly(body, 0, body.Length);
                    // The body holds the request id, the route length, the route and the JSON, as
                    // Protocol.encode lays them out.
                    received = Encoding.UTF8.GetString(body);
                    byte[] reply = Encoding.UTF8.GetBytes("{\"code\":200,\"echo\":\"ok\"}");
                    byte[] frame = new byte[8 + reply.Length];
                    // Only the low length byte is set, which is enough because 4 plus this reply's
                    // length is below 256.
                    frame[3] = (byte)(4 + reply.Length);
                    // Echoes the request's four id bytes so the client can match the reply to its
                    // callback.
                    Array.Copy(body, 0, frame, 4, 4);
                    Array.Copy(reply, 0, frame, 8, reply.Length);
                    s.Write(frame, 0, frame.Length);
                }
            });
            server.Start();

            var client = new PomeloClient();
            var events = new System.Collections.Generic.List<string>();
            JsonObject answer = null;
            // Records the open, error and close callbacks in order.
            client.SetAction(() => events.Add("open"), () => events.Add("error"), () => events.Add("close"));
            client.Connect("127.0.0.1:" + port, () =>
            {
                var msg = new JsonObject();
                msg["token"] = "t";
                // The request is sent from the connect callback, once the socket is open.
                client.request("connector.entryHandler.tokenLogin", msg, data => answer = data);
            });
            // WaitFor runs frames, so the reply reaches the callback through the Dispatcher on the
            // main thread.
            Assert.True(Host.Game.WaitFor(() => answer != null, 60f));
            Assert.Equal("ok", answer["echo"]);
            Assert.EndsWith("connector.entryHandler.tokenLogin{\"token\":\"t\"}", received);
            // The byte after the id is the route length: "connector.entryHandler.tokenLogin" has
            // 33 characters.
            Assert.Equal(33, received[4]);

            // The server going away without the client asking is an error.
            Assert.True(Host.Game.WaitFor(() => events.Contains("error"), 60f));
            Assert.False(client.IsConnected());
            // Exactly open then error, with no close event.
            Assert.Equal(new[] { "open", "error" }, events);
            listener.Stop();
        }
    }
}
