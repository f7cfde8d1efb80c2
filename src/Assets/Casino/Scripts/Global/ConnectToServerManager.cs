using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.PomeloClient;
using DG.Tweening;
using Assets.Casino.Scripts.Controller;

namespace Assets.Casino.Scripts.Global
{
    public class ConnectToServerManager : MonoBehaviour
    {
        public Text ErrorMessage;
        public Image Loading;
        public GameObject Mask;
        public float speed = 60f;

        public void Open(string message = "")
        {
            // The message is replaced on every Open; calling Open without an argument clears the
            // previous error text.
            ErrorMessage.text = message;
            this.gameObject.SetActive(true);
        }

        void Update()
        {
            // Turns clockwise about Z at speed degrees per second, independent of frame rate: at
            // 60 fps each frame turns 1 degree, at 30 fps 2 degrees.
            Loading.transform.Rotate(new Vector3(0, 0, -1f), speed * Time.deltaTime);
        }

        public void Close()
        {
            this.gameObject.SetActive(false);
        }


    }
}
