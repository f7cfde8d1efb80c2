/*
 * Connects the game to its Pomelo server and sends requests over that connection. Login and
 * Reconnect both first run the HttpCall coroutine, which asks the HTTP gateway for a host and port
 * and stores them in ServerUrl. They then open the socket to that address and send a login request
 * whose reply registers the user. Execute and ExecuteConnect wrap PomeloClient requests. The
 * single instance is set in Start and kept across scene loads, so Instance is null until Start has
 * run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using SimpleJson;
using UnityEngine;

namespace Assets.Casino.Scripts.PomeloClient
{
    public class PomeloConnector : MonoBehaviour
    {
        private static PomeloConnector instance = null;
        /// <summary>
        /// Set to "ip:port" by HttpCall and read by each Connect call, so it must be filled before
        /// connecting.
        /// </summary>
        private string ServerUrl;
        private PomeloClient pclient;
        public static PomeloConnector Instance
        {
            get { return instance; }
        }

        void Awake()
        {
        }

        void Start()
        {
            pclient = PomeloClient.Instance;
            // Wires the socket events to ConnectionOpen, ConnectionError and ConnectionClosed
            // before anything can connect.
            pclient.SetAction(() => this.ConnectionOpen(), () => this.ConnectionError(), () => ConnectionClosed());
            instance = this;
            DontDestroyOnLoad(gameObject);
        }


        void Update()
        {
        }


        private string GetIP(string url)
        {
            url = url.Replace("http://", string.Empty);
            url = url.Replace("https://", string.Empty);
            Debug.Log("Get ip:" + url);
            if (url.StartsWith("192.168") || url.StartsWith("127.0.0.1") || url.StartsWith("10.0.0"))
            {
                return url;
            }
            try
            {
                var hostEntry = Dns.GetHostEntry(url);
                if (hostEntry.AddressList.Length > 0)
                {
                    return hostEntry.AddressList[0].ToString();
                }
            }
            catch
            {
                Debug.Log("Could not get IP for URL " + url);
            }
            return null;
        }

        private IEnumerator HttpCall(Action successCallback, Action failCallback)
        {
            string url = AppClient.HttpGatewayEndpoint + "?deviceId=" + UserController.Instance.DeviceId;
            Debug.Log(url);
            WWW request = new WWW(url);

            // The coroutine resumes here once the gateway request finishes. Its text is then
            // parsed as GatewayData, and a null result takes the failure path.
            yield return request;
            var respData = JsonHelper.DeserializeObject<GatewayData>(request.text);
            if (respData != null)
            {
                // When GetIP returns null, string concatenation treats it as empty, so ServerUrl
                // becomes just ":" followed by the port.
                ServerUrl = GetIP(respData.host) + ":" + respData.port;
                successCallback();
            }
            else
            {
                failCallback();
            }
        }

        public void InitSocketIo(System.Action callback, System.Action failedCallback)
        {
            StartCoroutine(HttpCall(callback, failedCallback));
        }

        public void Login(string facebookId, string deviceId, string facebookAccessToken)
        {
            MessageboxManager.Instance.connectToServerManager.Open("connecting to server....");
            InitSocketIo(() =>
            {
                pclient.Connect(ServerUrl, () =>
                {
                    var msg = new JsonObject();
                    msg["facebookId"] = facebookId;
                    // The device id is sent only for users without a Facebook id; otherwise that
                    // field is empty.
                    msg["deviceId"] = string.IsNullOrEmpty(facebookId) ? deviceId : string.Empty;
                    msg["facebookAccessToken"] = facebookAccessToken;

                    Debug.Log("Facebook id:" + facebookId);
                    Debug.Log("Device Id:" + deviceId);

                    // Logical-error replies reach this callback too, so RegisterUser and the lobby
                    // switch run for them as well as for OK replies.
                    ExecuteConnect(AppClient.ConnectorLoginRoute, msg, (data) =>
                    {
                        UserController.Instance.RegisterUser(data);
                        // Passes true when the registered user has a FacebookId.
                        AnalyticsManager.LogLogin(UserController.Instance.FacebookId != string.Empty);
                        SceneManager.Instance.EnterLobbyScene();
                    });
                    // Runs as soon as the request is sent, not when its reply comes back.
                    MessageboxManager.Instance.connectToServerManager.Close();
                });
            }, () =>
            {
                MessageboxManager.Instance.ShowGeneralError("Sorry, We are not able to connect to the server.");
            });
        }


        public void Reconnect(System.Action action = null)
        {
            MessageboxManager.Instance.connectToServerManager.Open("connecting to server....");
            // When already connected, the box closes, the action runs at once and no token login
            // is sent.
            if (pclient.IsConnected())
            {
                MessageboxManager.Instance.connectToServerManager.Close();
                if (action != null) action();
            }
            else
            {
                InitSocketIo(() =>
                {
                    Debug.Log("Start connecting to slot server");
                    pclient.Connect(ServerUrl, () =>
                    {
                        MessageboxManager.Instance.connectToServerManager.Close();
                        // Without a stored token there is nothing to log in with, so the player is
                        // sent back to the Login scene.
                        if (string.IsNullOrEmpty(UserController.Instance.Token))
                        {
                            SceneManager.Instance.EnterScene("Login");
                            MessageboxManager.Instance.Close();
                        }
                        else
                        {
                            var msg = new JsonObject();
                            msg["token"] = UserController.Instance.Token;
                            ExecuteConnect(AppClient.ConnectorTokenLoginRoute, msg, (data) =>
                            {
                                // An invalid token and any other non-OK reply are handled the same
                                // way: the stored user is cleared and the Login scene is loaded.
                                if (Code.GetCode(data) == (int)Code.LogicErrorCode.FA_TOKEN_INVALID)
                                {
                                    UserController.Instance.ClearUser();
                                    SceneManager.Instance.EnterScene("Login");
                                }
                                else if (!Code.IsOK(data))
                                {
                                    UserController.Instance.ClearUser();
                                    SceneManager.Instance.EnterScene("Login");
                                }
                                else
                                {
                                    UserController.Instance.RegisterUser(data);
                                    AnalyticsManager.LogLogin(UserController.Instance.FacebookId != string.Empty);
                                    // A given action takes priority. With none, the lobby is
                                    // entered only when the current level is Loading, so other
                                    // scenes stay as they are.
                                    if (action != null) action();
                                    else if (Application.loadedLevelName.Equals("Loading"))
                                    {
                                        SceneManager.Instance.EnterLobbyScene();
                                    }
                                }
                            });
                        }
                    });
                }, () =>
                {
                    Debug.Log("I should be handled here");
                    // Reached when the gateway reply cannot be parsed; this shows the reconnect
                    // prompt instead of the general error that Login uses.
                    MessageboxManager.Instance.ReconnectToServer();
                });
            }
        }

        public bool IsConnected()
        {
            return pclient.IsConnected();
        }

        public void Disconnect()
        {
            pclient.disconnect();
        }

        /// <summary>
        /// Called by Login and Reconnect right after Connect succeeds. It skips the connection
        /// check and shows no error, so replies that are neither OK nor a logical error are dropped
        /// without notice.
        /// </summary>
        public void ExecuteConnect(string route, JsonObject msg, Action<JsonObject> action)
        {
            pclient.request(route, msg, data =>
            {
                Debug.Log("Server returned data:" + data);
                if (Code.IsOK(data) || Code.IsLogicalError(data))
                {
                    action(data);
                }
            });
        }

        /// <summary>
        /// If the socket is down, no request is sent and the reconnect prompt appears; the callback
        /// then never runs.
        /// </summary>
        public void Execute(string route, JsonObject msg, Action<JsonObject> action)
        {
            if (!IsConnected())
            {
                MessageboxManager.Instance.ReconnectToServer();
                return;
            }
            pclient.request(route, msg, data =>
            {
                Debug.Log("Server returned data:" + data);
                if (Code.IsOK(data) || Code.IsLogicalError(data))
                {
                    action(data);
                }
                else
                {
                    // Any reply that is neither OK nor a logical error is shown to the player as
                    // raw text in a general error.
                    MessageboxManager.Instance.ShowGeneralError(data.ToString());
                }
            });
        }

        #region Socket handler
        public void ConnectionOpen()
        {
            Debug.Log("Pomelo connector client open");
        }

        public void ConnectionClosed()
        {
            Debug.Log("Pomelo connector client close");
            Disconnect();
        }

        /// <summary>
        /// Unlike ConnectionClosed, an error also shows the reconnect prompt after disconnecting.
        /// </summary>
        public void ConnectionError()
        {
            Debug.Log("Pomelo connector client has an error");
            Disconnect();
            MessageboxManager.Instance.ReconnectToServer();
        }
        #endregion


    }
}
