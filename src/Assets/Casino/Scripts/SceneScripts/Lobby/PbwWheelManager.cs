/*
 * Runs a bonus wheel that goes with a bundle purchase. Open fills the wheel slices with
 * multipliers from the economy data and shows the bundle's price, base chips and VIP points, and
 * BuyBundle starts the store purchase for the bundle Open stored. SpinWheel takes a server result
 * and spins the wheel to the winning slice with DOTween. WheelStopped then shows the won amount,
 * counts the chips up and starts the coin effect, and HideAllEffect hides the popup. The bIsInSpin
 * flag is shared by SpinWheel, HideAllEffect and Close so that spins cannot overlap.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;

using Assets.Casino.Scripts.PomeloClient;

namespace Assets.Casino.Scripts.SceneScripts.Lobby
{
    public class PbwWheelManager : MonoBehaviour
    {
		/* Variables */
		public GameObject LuckyWheelRoll;

		public GameObject PbwWheelWindow;
		public FallDownImageEffect FallDownCoinEffect;
		public GameObject purchasePopup;

        public Text purchaseText;

        public TextMeshProUGUI PriceText;
        public TextMeshProUGUI WinChipText;
        public TextMeshProUGUI VipPointText;
        public TextMeshProUGUI CreditText;

        public Button Spin;

        public GameObject Mask;

        public AudioClip WheelTickAC;
        public AudioClip WheelCheerAC;

        public ImageAnimator EdgeLight;

        public GameObject EdgeCenter;

        private List<LuckyWheelItem> LuckyWheelItems = new List<LuckyWheelItem>();

        string bundleId = "Wheel_1999";

        private bool bBeginRotate = false;
        private int hitIndex;

        public long winChips;
        long totalChips;
        long chipPackage;
        long multiplier;

        /// <summary>
        /// Highest multiplier on the wheel, shown in CreditText as "Nx"; SetWheelItems sets it back
        /// to 1 before it scans the slices.
        /// </summary>
        long maxMultiplier = 1;

        string transactionId;
        string shopItemId;
        string price;

        bool isVipLevelup;

        bool bIsInSpin = false;

        float curOffsetAngle = 0;
        /// <summary>
        /// SpinWheel picks a random offset of up to ±15 degrees, which stays inside the 36-degree
        /// step Rotate uses per slice, so the wheel stops off-centre but still on the winning
        /// slice.
        /// </summary>
        const float halfArc = 15f;

        LuckyWheelResult result;

		/* Unity Runtime Functions */
		void Awake()
		{
            
        }

		void Start()
		{

		}

		void Update()
		{

		}

		/* Helper Functions */
		public void Open(string id, long winChips, float price, long vipPoint)
        {
            gameObject.SetActive(true);
            Mask.SetActive(true);
            purchasePopup.SetActive(false);
            EdgeLight.gameObject.SetActive(false);

            purchaseText.text = "0";

            this.winChips = winChips;

            // The slice multipliers come from the economy data loaded when Open is called, not
            // from the bundle arguments.
            PbwWheel data = EconomyController.Instance.Economy.pbwWheel;
            curOffsetAngle = 0;
            //Get all LuckyWheel data
            for (int i = 0; i < LuckyWheelRoll.transform.childCount; i++)
            {
                Transform child = LuckyWheelRoll.transform.GetChild(i);
                LuckyWheelItems.Add(child.GetComponent<LuckyWheelItem>());
            }
            SetWheelItems(data.wheel);

            // The multiplier shows as "?" until WheelStopped writes the real one from the spin
            // result.
            WinChipText.text = this.winChips.ToString("#,##0") + " x ?";
            CreditText.text = maxMultiplier + "x";
            VipPointText.text = vipPoint.ToString("#,##0");
            PriceText.text = "$" + price.ToString();

            // BuyBundle later uses this id for the store purchase.
            bundleId = id;
        }

        /// <summary>
        /// Multipliers of 10 or more get size 42 and exactly 5 gets 38; every other value, such as
        /// 2 or 7, gets 31.
        /// </summary>
        int GetFontSizeByMultiplier(int multiplier)
        {
            int fontSize = 31;

            if(multiplier >= 10)
            {
                fontSize = 42;
            }
            else if (multiplier == 5)
            {
                fontSize = 38;
            }
            else
            {
                fontSize = 31;
            }

            return fontSize;
        }

        Color GetFontColorByMultiplier(int multiplier)
        {
            Color fontColor = Color.white;

            if(multiplier >= 10)
            {
                fontColor = Color.red;
            }

            return fontColor;
        }

        public void SetWheelItems(List<LuckyWheelSlice> wheels)
        {
            maxMultiplier = 1;

            // Walks only the shorter of the two lists, so any extra items or slices are left as
            // they were.
            for (int i = 0; i < LuckyWheelItems.Count && i < wheels.Count; i++)
            {
                LuckyWheelItems[i].FontColor = GetFontColorByMultiplier(wheels[i].multiplier);
                LuckyWheelItems[i].SetMultiplierText(wheels[i].multiplier, GetFontSizeByMultiplier(wheels[i].multiplier));

                if (wheels[i].multiplier > maxMultiplier)
                {
                    maxMultiplier = wheels[i].multiplier;
                }
            }
        }

        public void Close()
        {
            FallDownCoinEffect.StopToFall();
            Mask.SetActive(false);
            purchasePopup.SetActive(false);
            purchaseText.text = "0";
            // Deactivating stops HideAllEffect, so the spin flag is cleared here as well.
            bIsInSpin = false;
            gameObject.SetActive(false);
        }

        public bool IsOpen()
        {
            return gameObject.activeSelf;
        }

        public void BuyBundle()
        {
            // The purchase starts only while the game server connection is up; otherwise the
            // player sees a network error and nothing else changes.
            if (PomeloConnector.Instance.IsConnected())
            {
                Debug.Log("Bundle ID:" + bundleId);
                WinChipText.text = winChips.ToString("#,##0") + " x ?";
                PurchaseManager.Instance.BuyConsumable(bundleId);
            }
            else
            {
                MessageboxManager.Instance.ShowNetworkError("Waiting for network ...");
            }
        }

        public void SpinWheel(LuckyWheelResult result)
        {
            // A call that arrives while a spin is still running is ignored, together with its
            // result.
            if (!bIsInSpin)
            {
                curOffsetAngle = UnityEngine.Random.Range(-halfArc, halfArc);

                EdgeLight.gameObject.SetActive(false);
                FallDownCoinEffect.StopToFall();

                this.result = result;
                // Slice ids start at 1 and child indexes start at 0, so slice id 3 gives hitIndex
                // 2.
                hitIndex = result.slice.id - 1;
                Debug.Log("Hit Index is:" + hitIndex);

                // Blocks further spins until HideAllEffect clears the flag, 6 s after the result
                // popup opens, or Close does.
                bIsInSpin = true;
                Rotate();
            }
        }

        private void Rotate()
        {
            AudioManager.Instance.PlaySoundEffect(WheelTickAC, false);
            // The cheer always plays 6 s after the spin starts, which is before the rotation ends
            // for any hitIndex above 0.
            StartCoroutine(PlayCheerACAfter(6f));
            // The target is six full turns plus 36 degrees per slice, with the random offset
            // added. For example, hitIndex 2 with offset 5 gives -2160 - 72 + 5 = -2227 degrees
            // over 7 s. FastBeyond360 makes the wheel make every full turn instead of taking the
            // short way.
            LuckyWheelRoll.transform.DORotate(new Vector3(0f, 0f, -360 * 6 - 36 * hitIndex + curOffsetAngle), 6f + 0.5f * hitIndex, RotateMode.FastBeyond360).SetEase(Ease.OutCubic).OnComplete(OnWheelOutBackEnd);
        }

        IEnumerator PlayCheerACAfter(float time)
        {
            yield return new WaitForSeconds(time);
            AudioManager.Instance.PlaySoundEffect(WheelCheerAC, false);
        }

        void OnWheelOutBackEnd()
        {
            float delayTime = 0.5f;
            // The pause is 3 - 0.5·hitIndex, which cancels the extra 0.5 s per slice in the
            // rotation, so for hitIndex 0 to 5 the result always appears 9 s after the spin
            // starts. From 6 on the pause is a flat 0.5 s.
            if (hitIndex < 6)
            {
                delayTime = 3f - 0.5f * hitIndex;
            }
            StartCoroutine(WheelStopped(delayTime));
        }

        IEnumerator WheelStopped(float delayTime)
        {
            EdgeLight.gameObject.SetActive(true);
            EdgeLight.Play();
            // Turns the edge light by the same offset as the wheel so it lines up with where the
            // wheel stopped.
            EdgeCenter.transform.rotation = Quaternion.AngleAxis(curOffsetAngle, Vector3.forward);
            yield return new WaitForSeconds(delayTime);

            AudioManager.Instance.StopSoundEffect(WheelTickAC);
            AudioManager.Instance.StopSoundEffect(WheelCheerAC);
            
            purchasePopup.SetActive(true);
            WinChipText.text = winChips.ToString("#,##0") + " x " + result.slice.multiplier;

            FallDownCoinEffect.StartToFall();

            float updateCostTime = 5f;
            // Counts the popup figure up to the won chips over 5 s while the gold sound, the
            // player chip label and the purchase popup run for the same length of time.
            NumberCounter.Instance.SetTextCountTo(purchaseText, result.chips, updateCostTime, "#,##0", null);
            SceneManager.Instance.GeneralGoldIncreaseSound((int)updateCostTime);
            PlayerDataManager.Instance.UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, updateCostTime, true);

            PlayerDataManager.Instance.DisplayPurchasePopup(result.chips, updateCostTime);

            StartCoroutine(HideAllEffect());
        }

        IEnumerator HideAllEffect()
        {
            // Waits 6 s, longer than the 5 s count-up, so the figure reaches its final value
            // before the popup is hidden and a new spin is allowed.
            yield return new WaitForSeconds(6f);
            purchasePopup.SetActive(false);

            purchaseText.text = "0";

            bIsInSpin = false;
        }
    }
}
