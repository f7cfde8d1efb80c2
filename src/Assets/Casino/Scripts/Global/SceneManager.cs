/*
 * Persistent scene router and sound helper for the app. On the first Update it sends the user to
 * Login when UserController has no token, otherwise it reconnects, fetches the economy and moves
 * to Lobby. EnterSceneAsync either starts an asset bundle download for a remote scene not yet
 * downloaded, or shows the Loading scene and runs the loadAsync coroutine, which loads the target
 * from a bundle or locally while publishing progress in loadProgress and bundleDownloadProgress.
 * Bundle names are the scene name lowercased. When loading ends, background music plays in Lobby
 * and Login and stops elsewhere.
 */
using AssetBundles;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Casino.Scripts.Global {
    public class SceneManager : MonoBehaviour {
        public AudioClip bgm;
        public AudioSource GoldIncreaseSound;
        public AudioSource GoldIncreaseEndSound;
        public AudioSource ClickButtonSound;
        /// <summary>
        /// Reset to 0 by each EnterSceneAsync, then raised while loadAsync runs.
        /// </summary>
        public float loadProgress;
        public float bundleDownloadProgress;
        private System.DateTime pauseTime = System.DateTime.UtcNow;
        private int allowPauseInMinutes = 120;

        private static OneSignal.NotificationOpened ld;

        private static SceneManager instance = null;
        private bool RunAtFirstFrame = true;
        public static SceneManager Instance {
            get {
                return instance;
            }
        }

        private void Awake() {
            instance = this;

            // Keeps this object and its coroutines alive across the scene loads it triggers.
            DontDestroyOnLoad(this);
            Debug.Log("Init completed!");
            LocalNotification.ClearNotifications();
        }

        /// <summary>
        /// The bundle source URL must be set before AssetBundleManager.Initialize; a null request
        /// leaves nothing to wait for.
        /// </summary>
        IEnumerator Initialize() {
            AssetBundleManager.SetSourceAssetBundleURL(AppClient.AssetBundleURI);
            AssetBundleLoadManifestOperation request = AssetBundleManager.Initialize();
            if (request != null) {
                yield return StartCoroutine(request);
            }
        }
        // Use this for initialization
        void Start() {
            OneSignal.StartInit("YOUR_ONESIGNAL_APP_ID", null).
                HandleNotificationOpened(HandleNotificationOpened).
                EndInit();

            // Notifications that arrive while the app is in focus are still shown as
            // notifications.
            OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;
            StartCoroutine(Initialize());
        }
        private static void HandleNotificationOpened(OSNotificationOpenedResult result) {
            
        }

        // Update is called once per frame
        void Update() {
            // Routes the user once: no token goes to Login, a token goes through reconnect and
            // economy fetch to Lobby.
            if (RunAtFirstFrame) {
                Debug.Log("Token present:" + !string.IsNullOrEmpty(UserController.Instance.Token));
                AnalyticsManager.LogLogin(!string.IsNullOrEmpty(UserController.Instance.FacebookId));
                if (string.IsNullOrEmpty(UserController.Instance.Token)) {
                    EnterScene("Login");
                }
                else {
                    EnterLobbySceneWithTokenLogin();
                }
            }

            // Cleared after the check so the routing never repeats.
            RunAtFirstFrame = false;
        }

        /// <summary>
        /// Order matters: the economy request is sent only after Reconnect calls back, and Lobby is
        /// entered only after the economy is registered.
        /// </summary>
        public void EnterLobbySceneWithTokenLogin() {
            PomeloConnector.Instance.Reconnect(() => {
                PomeloConnector.Instance.Execute(AppClient.GetEconomyRoute, new JsonObject(), economy => {
                    EconomyController.Instance.RegisterEconomy(economy);
                    EnterSceneAsync("Lobby");
                });
            });
        }

        /// <summary>
        /// Switches to Loading at once, then fetches and registers the economy before loading Lobby
        /// asynchronously.
        /// </summary>
        public void EnterLobbyScene() {
            EnterScene("Loading");
            PomeloConnector.Instance.Execute(AppClient.GetEconomyRoute, new JsonObject(), data => {
                EconomyController.Instance.RegisterEconomy(data);
                EnterSceneAsync("Lobby");
            });
        }

        /// <summary>
        /// Does nothing when sceneName is already loaded; entering Login also starts bgm.
        /// </summary>
        public void EnterScene(string sceneName) {
            if (!Application.loadedLevelName.Equals(sceneName)) {
                if (sceneName.Equals("Login")) {
                    AudioManager.Instance.PlayBG(bgm);
                }
                Application.LoadLevel(sceneName);
            }
        }

        public bool IsRemoteResource(string sceneName) {
            return remoteSceneMap.ContainsKey(sceneName);
        }

        public bool IsDownloaded(string sceneName) {
            return AssetBundleManager.IsDownloaded(sceneName.ToLower());
        }

        public void DownloadAsset(string sceneName) {
            AssetBundleManager.LoadAssetBundle(sceneName.ToLower(), false);
        }

        public float GetDownloadProgress(string sceneName) {
            return AssetBundleManager.GetProgress(sceneName.ToLower());
        }

        /// <summary>
        /// Scenes served from asset bundles; only key membership is checked, and each bundle name
        /// is the key lowercased, e.g. "LightningLink" becomes "lightninglink".
        /// </summary>
        public Dictionary<string, bool> remoteSceneMap = new Dictionary<string, bool>() {
            {"DavinciDiamond3", true },
            {"LightningLinkBigWheel", true },
            {"LightningLink", true }
        };

        /// <summary>
        /// For a remote scene not yet downloaded this only starts the download and returns; the
        /// scene is not entered by this call.
        /// </summary>
        public void EnterSceneAsync(string sceneName) {
            loadProgress = 0;
            bundleDownloadProgress = 0;
            if (remoteSceneMap.ContainsKey(sceneName) && !IsDownloaded(sceneName)) {
                DownloadAsset(sceneName);
            }
            else {
                Application.LoadLevel("Loading");

                Debug.Log("Enter scene:" + sceneName);
                // Entering any scene other than these four counts as a slot entry and decrements
                // EnterSlotCount, which SlotEconomy.GetBetTier reads.
                if (sceneName.Equals("Loading")
                    || sceneName.Equals("Lobby")
                    || sceneName.Equals("Login")
                    || sceneName.Equals("Init")) {

                }
                else {
                    Debug.Log("Reduce 1");
                    UserController.Instance.EnterSlotCount--;
                }

                StartCoroutine(loadAsync(sceneName));
            }
        }

        /// <summary>
        /// When the bundle reports progress (0 or more), download progress is mirrored and
        /// loadProgress becomes 90% of it, e.g. 0.5 gives 0.45; otherwise loadProgress only takes
        /// progress if it is not lower, so it never moves backward.
        /// </summary>
        void SetDownloadProgress(string assetBundleName, float progress) {
            float currentProgress = AssetBundleManager.GetProgress(assetBundleName);
            if (currentProgress >= 0) {
                this.bundleDownloadProgress = currentProgress;
                this.loadProgress = currentProgress * 0.9f;
            }
            else {
                this.loadProgress = (progress >= this.loadProgress) ? progress : this.loadProgress;
            }
        }

        IEnumerator loadAsync(string levelName) {
            // Wait to make sure we don't override Starting
            yield return new WaitForSeconds(0.5f);

            // Remote scenes load through their bundle; a null request falls back to
            // EnterLobbyScene and ends the coroutine.
            if (remoteSceneMap.ContainsKey(levelName)) {
                AssetBundleLoadOperation request = AssetBundleManager.LoadLevelAsync(levelName.ToLower(), levelName, false);
                if (request == null) {
                    Debug.Log("Failed to load remote resource, enter lobby:" + levelName);
                    EnterLobbyScene();
                    yield break;
                }
                while (!request.IsDone()) {
                    // Yielding a bool waits one frame, so progress is sampled once per frame until
                    // the request is done.
                    yield return request.IsDone();
                    SetDownloadProgress(levelName.ToLower(), request.Progress());
                    Debug.Log("loading progress: " + request.Progress());
                }

                // Then if the operation was not an error, start to load the level
                yield return StartCoroutine(request);
            }
            else {
                // Local scenes use Unity's LoadLevelAsync, copying its progress into loadProgress
                // each frame.
                var operation = Application.LoadLevelAsync(levelName);
                while (!operation.isDone) {
                    yield return operation.isDone;
                    loadProgress = operation.progress;
                }
            }

            Debug.Log("Load scene:" + levelName + " completed!");
            // Music is started only if not already playing, after clearing sound effects; any
            // other scene stops it.
            if (levelName.Equals("Lobby") || levelName.Equals("Login")) {
                if (!AudioManager.Instance.IsBGPlaying()) {
                    Debug.Log("Play background music");
                    AudioManager.Instance.ClearAllSoundEffect();
                    AudioManager.Instance.PlayBG(bgm);
                }
            }
            else {
                AudioManager.Instance.StopBG();
            }
        }

        void OnApplicationPause(bool paused) {
            if (!paused) {
                AnalyticsManager.LogUnpauseApp();
            }
        }

        public void StopAutoSpin() {
            // Acts only when exactly one DoubleDiamond exists; zero or several leave auto-spin
            // alone.
            DoubleDiamond[] doubleDiamonds = FindObjectsOfType(typeof(DoubleDiamond)) as DoubleDiamond[];
            if (doubleDiamonds.Length == 1) {
                doubleDiamonds[0].StopAutoSpin();
            }
        }

        public void GeneralClickButtonSound() {
            ClickButtonSound.Play();
        }

        /// <summary>
        /// Plays the increase sound, then after time seconds stops it and plays the end sound; time
        /// defaults to 2.
        /// </summary>
        public void GeneralGoldIncreaseSound(int time = 2) {
            GoldIncreaseSound.Play();
            StartCoroutine(EndGoldIncreaseSound(time));
        }

        IEnumerator EndGoldIncreaseSound(int seconds) {
            yield return new WaitForSeconds(seconds);
            GoldIncreaseSound.Stop();
            GoldIncreaseEndSound.Play();
        }
    }
}
