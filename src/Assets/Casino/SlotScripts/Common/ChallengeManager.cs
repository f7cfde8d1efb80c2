/*
 * Shows one slot's challenge progress. InitChallenge stores the slotId, asks the server for that
 * slot's challenge and passes a non-null reply to UpdatePanel. UpdateChallenge takes results from
 * callers and passes them to UpdatePanel the same way. UpdatePanel fills the goal, level,
 * spin-count and description texts and a progress slider. When a result's points reach its goal,
 * the win panel shows with sound and a coin flight, hides after three seconds, and the challenge
 * is fetched again, so InitChallenge must run first to set slotId.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Casino.SlotScripts.Common
{
    public class ChallengeManager : MonoBehaviour
    {
        public TextMeshProUGUI goalText;
        public TextMeshProUGUI spinCountText;
        public TextMeshProUGUI levelText;

        public TextMeshProUGUI awardText;
        public TextMeshProUGUI awardLevelText;

        public GameObject winPanel;

        public GameObject descriptionPanel;
        public TextMeshProUGUI descriptionGoalText;
        public TextMeshProUGUI descriptionAwardText;
        public TextMeshProUGUI descriptionSpinCountText;

        public AudioSource awardAudio;

        public Slider pointSlider;

        public RectTransform CoinTrans;

        public Image challengeLeftPanelBG;

        /// <summary>
        /// Set by InitChallenge and reused by UpdateChallenge to fetch the next challenge after a
        /// win.
        /// </summary>
        private string slotId;

        // Use this for initialization
        public void Start()
        {
            
        }

        // Update is called once per frame
        public void Update()
        {
            
        }

        /// <summary>
        /// enableBG only toggles the left-panel background; the texts change later, when the
        /// server's reply reaches the callback.
        /// </summary>
        public void InitChallenge(string slotId, bool enableBG = false)
        {
            if (enableBG)
            {
                challengeLeftPanelBG.gameObject.SetActive(true);
            }
            else
            {
                challengeLeftPanelBG.gameObject.SetActive(false);
            }
            this.slotId = slotId;
            var msgInfo = new JsonObject();
            msgInfo["slotId"] = slotId;

            PomeloConnector.Instance.Execute(AppClient.SlotGetChallengeRoute, msgInfo, data =>
            {
                var result = JsonHelper.DeserializeObject<ChallengeResult>(data["result"]);
                // A reply that deserializes to null leaves the panel as it was.
                if (result != null) {
                    UpdatePanel(result);
                }
            });
        }

        private void UpdatePanel(ChallengeResult result) {
            goalText.text = longToString(result.goal);
            levelText.text = result.level.ToString();
            spinCountText.text = result.count + "/" + result.total;

            // A goal of 0 shows an empty slider instead of a ratio.
            if (result.goal != 0)
            {
                Debug.Log("Slider value should be:" + result.points / result.goal);
                // The ratio is taken in double and capped at 1: points 750 of goal 500 fill the
                // slider, and 250 of 500 give 0.5.
                pointSlider.value = (float)((double)result.points / result.goal >= 1 ? 1 : (double)result.points / result.goal);
            }
            else
            {
                pointSlider.value = 0;
            }
            // The description shows the full goal with thousands separators, while goalText shows
            // the form shortened by longToString.
            descriptionGoalText.text = result.goal.ToString("#,##0");
            descriptionAwardText.text = "+ " + result.award.ToString("#,##0");
            descriptionSpinCountText.text = result.count + "/" + result.total;
        }

        public void OpenDescriptionPanel()
        {
            descriptionPanel.SetActive(true);
        }

        public void CloseDescriptionPanel()
        {
            descriptionPanel.SetActive(false);
        }

        public void UpdateChallenge(ChallengeResult result)
        {
            if (result != null) {
                UpdatePanel(result);
            }
            // Reaching the goal exactly also counts as a win; a null result does neither.
            if (result != null && result.points >= result.goal)
            {
                winPanel.SetActive(true);
                awardAudio.Play();
                awardLevelText.text = result.level.ToString();
                awardText.text = "+ " + result.award.ToString("#,##0");
                FlyImageEffect.Instance.FlyToTopCoin(CoinTrans, OnFlyCoinMoveEnd);
                StartCoroutine(DelayHideAwardPanel(3.0f));
                // Passing false also hides the left-panel background for the new challenge.
                InitChallenge(slotId, false);
            }
        }

        IEnumerator DelayHideAwardPanel(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            winPanel.SetActive(false);
        }

        public void OnFlyCoinMoveEnd()
        {

        }

        /// <summary>
        /// Shortens by the largest unit the number strictly exceeds and drops the remainder:
        /// 2,750,000 gives "2M" and 999 stays "999". Exactly 1,000,000 is not above the M step, so
        /// it gives "1000K". Negative numbers print in full.
        /// </summary>
        private String longToString(long number)
        {
            if (number > 1000000000)
            {
                return ((long)(Math.Floor((double)number / 1000000000))).ToString() + "B";
            }
            else if (number > 1000000)
            {
                return ((long)(Math.Floor((double)number / 1000000))).ToString() + "M";
            }
            else if (number > 1000)
            {
                return ((long)(Math.Floor((double)number / 1000))).ToString() + "K";
            }
            else
            {
                return number.ToString();
            }
        }
    }
}
