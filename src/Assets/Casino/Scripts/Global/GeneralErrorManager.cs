/*
 * Shows an error panel over a mask, then closes it after three seconds and leaves the current
 * scene. Open starts the timer coroutine. While the panel is active, Update hides
 * MessageboxManager's connecting panel every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Casino.Scripts.Global
{
    public class GeneralErrorManager : MonoBehaviour
    {
        public Text ErrorMessage;
        public GameObject Mask;

        public void Open(string message)
        {
            ErrorMessage.text = message;
            gameObject.SetActive(true);
            Mask.SetActive(true);
            // The panel does not wait for a click: this coroutine closes it after the delay
            // regardless.
            StartCoroutine(OnClickOK());
        }

        public void Update()
        {
            if (MessageboxManager.Instance.connectToServerManager.gameObject.activeSelf)
            {
                MessageboxManager.Instance.connectToServerManager.Close();
            }
        }

        public void Close()
        {
            gameObject.SetActive(false);
            Mask.SetActive(false);
        }

        public IEnumerator OnClickOK()
        {
            Debug.Log("I am clicked");
            yield return new WaitForSeconds(3);
            // Clearing this lets MessageboxManager.ReconnectToServer start a new attempt.
            MessageboxManager.Instance.isReconnect = false;
            Close();
            // On Login nothing further happens. Lobby or Loading go back to Login. Any other scene
            // re-enters the lobby with token login.
            if (Application.loadedLevelName.Equals("Login"))
            {
                
            }
            else if(Application.loadedLevelName.Equals("Lobby") || Application.loadedLevelName.Equals("Loading"))
            {
                SceneManager.Instance.EnterScene("Login");
            }
            else
            {
                SceneManager.Instance.EnterLobbySceneWithTokenLogin();
            }
        }
    }
}
