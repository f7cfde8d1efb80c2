/*
 * Keeps a scene-persistent hub for two panels: a connecting panel and a general error panel.
 * ReconnectToServer opens the connecting panel and starts one Reconnect coroutine, guarded by
 * isReconnect, which polls PomeloConnector. On success that panel closes. After four failures
 * ShowGeneralError takes over, and GeneralErrorManager's timer later clears isReconnect and
 * changes scene. Each Show method closes the other panel first, so they appear one at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.PomeloClient;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Casino.Scripts.Global
{
    public class MessageboxManager : MonoBehaviour
    {
        public GeneralErrorManager generalErrorManager;
        public ConnectToServerManager connectToServerManager;
        public bool isReconnect;

        public static MessageboxManager Instance
        {
            get { return instance; }
        }

        private static MessageboxManager instance = null;

        private void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }

        void Start()
        {
            isReconnect = false;
        }

        void Update()
        {

        }

        public void ShowNetworkError(string message = "Waiting for network ...")
        {
            generalErrorManager.Close();
            connectToServerManager.Open(message);
        }

        public void ReconnectToServer()
        {
            // While a coroutine runs or the error panel is counting down, isReconnect stays true,
            // so repeated calls start no second coroutine.
            if (!isReconnect)
            {
                connectToServerManager.Open("connecting to server....");
                isReconnect = true;
                StartCoroutine(Reconnect());
            }
        }

        /// <summary>
        /// Tries up to 4 times, 2 seconds apart, until connected. Once connected the connecting
        /// panel closes and isReconnect is cleared; four failures mean about 6 seconds of waiting,
        /// then the general error, whose timer clears isReconnect again.
        /// </summary>
        private IEnumerator Reconnect()
        {
            Debug.Log("Start reconnecting...");
            int period = 2;
            int count = 0;
            // The check comes before each attempt, so if already connected no attempt is made,
            // count stays 0 and the panel closes at once.
            while (!PomeloConnector.Instance.IsConnected())
            {
                Debug.Log("Reconnect count is:" + count);
                PomeloConnector.Instance.Reconnect(null);
                count++;
                if (count >= 4)
                {
                    ShowGeneralError();
                    break;
                }
                yield return new WaitForSeconds(period);
            }
            // Only a connected exit leaves count below 4. After the fourth failure count is
            // exactly 4, and isReconnect stays set until the error timer clears it.
            if (count < 4)
            {
                connectToServerManager.Close();
                isReconnect = false;
            }
            yield return null;
        }

        public void ShowGeneralError(string message = "Sorry, We are not able to connect to the server.")
        {
            connectToServerManager.Close();
            generalErrorManager.Open(message);
        }

        /// <summary>
        /// Hides both panels without touching isReconnect.
        /// </summary>
        public void Close()
        {
            generalErrorManager.Close();
            connectToServerManager.Close();
        }
    }
}
