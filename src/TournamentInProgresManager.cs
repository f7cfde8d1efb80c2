/*
 * Runs the live tournament panel for one slot and bet level. A bet selects a tournament group,
 * whose Tournament is cached by group id; the server is then asked either to start it or for its
 * current rank. Every server result goes through UpdateTournamentPanel, which refreshes the prize
 * pool, the countdown and a three-row ranking view around the user. Once no time is left and the
 * result is complete, it reports the user's placing through PopupTournamentComplete. Ranks are
 * polled every 8 seconds and again when the app resumes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

public class TournamentInProgresManager : MonoBehaviour
{
    public Text BetRangeText;

    public Text PricePoolText;

    public Text TimeLeftText;

    public Text MessageText;

    public GameObject TournamentPanelObject;

    public GameObject TournamentMessageObject;

    public TournamentRankItem rank1;

    public TournamentRankItem rank2;

    public TournamentRankItem rank3;

    public ImageAnimator[] RankChangeEffectArray;

    private Tournament currentTournament;

    /// <summary>
    /// Keyed by tournament group id, so switching back to an earlier bet reuses its Tournament. It
    /// is cleared when a tournament completes, so the next bet builds a fresh entry.
    /// </summary>
    private Dictionary<int, Tournament> tournamentDict;

    /// <summary>
    /// Invoked without a null check, so it must be assigned before a completed result arrives.
    /// </summary>
    public Action<TournamentResult, TournamentRank, int> PopupTournamentComplete;

    private string slotCodeName;

    /// <summary>
    /// Seconds left. Reset from the server's left time on each result and counted down locally in
    /// between.
    /// </summary>
    private float mSecondsToEndTournament = 0;
    private int retry = 3;

    /// <summary>
    /// Starts with a default Tournament so the countdown and the resume handler have an object
    /// before any bet is set.
    /// </summary>
    private void Awake() {
        currentTournament = new Tournament ();
        tournamentDict = new Dictionary<int, Tournament> ();
        DisplayMessage ("CONNECTING...");
    }

    /// <summary>
    /// The message and the panel are shown alternately. While the message is up, UpdateRankingPanel
    /// leaves the rows untouched.
    /// </summary>
    private void DisplayMessage(string message) {
        MessageText.text = message;
        TournamentMessageObject.SetActive (true);
        TournamentPanelObject.SetActive (false);
    }

    private void DisplayPanel() {
        TournamentPanelObject.SetActive (true);
        TournamentMessageObject.SetActive (false);
    }

    private void Update() {
        UpdateTournamentTimeCountDown ();
    }

    /// <summary>
    /// On resume it refetches the rank, which resets the countdown from the server's left time.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if(!paused)
        {
            CurrentRank (currentTournament.TournamentId);
        }
    }

    /// <summary>
    /// Counts only while the tournament is started and not completed. Whole minutes and leftover
    /// seconds are both truncated and zero-padded to two digits.
    /// </summary>
    private void UpdateTournamentTimeCountDown() {
        if (currentTournament != null && currentTournament.IsStart && !currentTournament.IsCompleted) {
            mSecondsToEndTournament -= Time.deltaTime;
            if (mSecondsToEndTournament < 0) {
            } else {
                int mins = (int)(mSecondsToEndTournament / TimeUtility.SecondsToMinutes);
                int seconds = (int)(mSecondsToEndTournament % TimeUtility.SecondsToMinutes);
                TimeLeftText.text = mins.ToString ("00") + ":" + seconds.ToString ("00");
            }
        }
    }

    /// <summary>
    /// The first poll comes 8 seconds after start. Polling goes on while time remains or the result
    /// is not yet complete.
    /// </summary>
    public IEnumerator TournamentInprogress() {
        yield return new WaitForSeconds(8);
        while (mSecondsToEndTournament > 0 || !currentTournament.IsCompleted) {
            CurrentRank (currentTournament.TournamentId);
            yield return new WaitForSeconds(8);
        }
    }

    /// <summary>
    /// The slot code must be stored before UpdateBet, which uses it to look up the group.
    /// </summary>
    public void InitTournament(string slotCodeName, long bet) {
        this.slotCodeName = slotCodeName;
        UpdateBet (bet);
    }

    public void UpdateBet(long bet) {
        // Does nothing while the object is inactive.
        if (gameObject.activeSelf) {
            Debug.Log ("Bet is updated");
            TournamentGroup tournamentGroup = EconomyController.Instance.GetTournamentGroup (slotCodeName, bet);
            int id = tournamentGroup.id;
            Tournament tournament = null;
            bool exists = tournamentDict.TryGetValue (id, out tournament);
            if (!exists) {
                tournamentDict [id] = new Tournament (slotCodeName, tournamentGroup);
            }
            currentTournament = tournamentDict [id];
            // A started tournament only needs its current rank; otherwise the server has to start
            // it first.
            if (currentTournament.IsStart) {
                CurrentRank (currentTournament.TournamentId);
            } else {
                StartCoroutine(StartTournament (bet)); 
            }
        }
    }

    private IEnumerator StartTournament(long bet) {
        DisplayMessage ("CONNECTING...");
        // Shows the connecting message for half a second. If the object was deactivated in the
        // meantime, nothing is sent.
        yield return new WaitForSeconds(0.5f);
        Debug.Log ("Starting tournament:" + bet);
        if (!gameObject.activeSelf) {
            yield break;
        }

        JsonObject jsonObject = new JsonObject ();
        jsonObject ["slotId"] = currentTournament.SlotCode;
        jsonObject ["betLevel"] = bet;

        // The panel is shown before the update so UpdateRankingPanel, which skips an inactive
        // panel, fills the rows.
        PomeloConnector.Instance.Execute (AppClient.TournamentStartRoute, jsonObject, (data) => {
            DisplayPanel();
            Debug.Log ("Tournament start:" + data);
            TournamentResult result = JsonHelper.DeserializeObject<TournamentResult>(data["result"]);
            UpdateTournamentPanel (result);
            StartCoroutine (TournamentInprogress());
        });
    }

    private void UpdateTournamentPanel(TournamentResult result) {
        currentTournament.UpdateFromTournamentResult (result);
        BetRangeText.text = currentTournament.TournamentGroup.description; 
        PricePoolText.text = currentTournament.totalPrize.ToString ("#,##0"); 
        // Negative left times are clamped to zero, so the end check below treats them as finished.
        mSecondsToEndTournament = currentTournament.tournamentLeftTime <= 0 ? 0 : currentTournament.tournamentLeftTime;
        Debug.Log ("EndTime Utc:" + currentTournament.EndTime + "; Current Utc:" + DateTime.UtcNow);
        UpdateRankingPanel (result);
        // At zero time, an incomplete result shows a calculating message. Later polls fetch the
        // result again until it is complete.
        if (mSecondsToEndTournament <= 0) {
            if (result.complete) {
                DisplayPanel();
                List<TournamentRank> ranks = result.ranks;
                // Default placing is ranks.Count, with an empty entry (no award), if the user is
                // not in the list.
                int rank = ranks.Count;
                TournamentRank tournamentRank = new TournamentRank();
                for (int i=0;i<ranks.Count;i++) {
                    if (ranks[i].user_id == result.user_Id) {
                        rank = ranks[i].rank;
                        tournamentRank = ranks[i];
                        break;
                    }
                }
                tournamentDict.Clear();
                Debug.Log("rank is:" + rank +"; award is:" + tournamentRank.award);
                PopupTournamentComplete (result, tournamentRank, rank);
            } else {
                DisplayMessage ("CALCULATING RESULT...");
            }
        }
    }

    /// <summary>
    /// Finds the user in the ranks list and changes nothing if the user is absent.
    /// </summary>
    private void UpdateRankingPanel(TournamentResult result) {
        if (!TournamentPanelObject.activeSelf) {
            return;
        }

        List<TournamentRank> ranks = result.ranks;
        for (int i = 0; i < ranks.Count; i++) {

            if (ranks [i].user_id == result.user_Id) {

                // A user with zero chips gets no rank-change effect, though the rank is still
                // stored below. A larger rank number than before plays the down effect, and a
                // smaller one the up effect.
                if (ranks[i].chips == 0) {

                } else if (currentTournament.UserRank < ranks [i].rank) { 
                    Debug.Log ("User rank is " + currentTournament.UserRank + "; new rank is:" +  ranks[i].rank);
                    StartCoroutine (ShowRankChangeEffect (RankChangeType.RCT_DOWN));
                } else if(currentTournament.UserRank > ranks [i].rank) {
                    Debug.Log ("User rank is " + currentTournament.UserRank + "; new rank is:" +  ranks[i].rank);
                    StartCoroutine (ShowRankChangeEffect (RankChangeType.RCT_UP));
                }
                currentTournament.UserRank = ranks [i].rank;
                // Three rows centred on the user: top of list shows user plus two below, bottom
                // shows two above plus user, otherwise one either side. With fewer than three
                // ranks the rows past the list's end are hidden.
                rank2.gameObject.SetActive (ranks.Count > 1);
                rank3.gameObject.SetActive (ranks.Count > 2);
                // With five ranks, a user at index 0 fills the rows from indices 0, 1 and 2. At
                // index 4 the rows come from 2, 3 and 4, and at index 2 from 1, 2 and 3.
                if (i == 0) {
                    int rankIndex = i;

                    rank1.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, true);

                    rankIndex = rankIndex + 1;

                    if (rankIndex < ranks.Count) {
                        rank2.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, false);
                    }

                    rankIndex = rankIndex + 1;

                    if (rankIndex < ranks.Count) {
                        rank3.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, false);
                    }

                } else if(i == ranks.Count - 1 && i >= 2) {
                    int rankIndex = i - 2;

                    rank1.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, false);

                    rankIndex = rankIndex + 1;

                    rank2.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, false);

                    rankIndex = rankIndex + 1;

                    rank3.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, true);

                } else {
                    int rankIndex = i - 1;

                    rank1.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, false);

                    rankIndex = rankIndex + 1;

                    rank2.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, true);

                    rankIndex = rankIndex + 1;

                    if (rankIndex < ranks.Count) {
                        rank3.SetRank (ranks [rankIndex].rank, ranks [rankIndex].chips, ranks[rankIndex].user_id, ranks[rankIndex].facebookId, false);
                    }

                }

                break;
            }
        }
    }

    /// <param name="tournamentId">Tournament identifier.</param>
    public void CurrentRank(string tournamentId)
    {
        // Null or empty ids send no request.
        if (string.IsNullOrEmpty (tournamentId)) {
            return;
        }

        JsonObject jsonObject = new JsonObject();
        jsonObject["tournamentId"] = tournamentId;
        
        PomeloConnector.Instance.Execute(AppClient.TournamentCurrentRankByIdRoute, jsonObject, data =>
        {
            // A current rank not found is logged and the panel left unchanged.
            if (Code.GetCode(data) == (int)Code.LogicErrorCode.T_CURRENT_RANK_NOT_FOUND)
            {
                Debug.Log ("This is an error when fetching current rank!");
                return;
            }

            // Follows the same path as the start response, so a fetched rank can also finish the
            // tournament.
            TournamentResult result = JsonHelper.DeserializeObject<TournamentResult>(data["result"]);
            UpdateTournamentPanel (result);
        });
    }

    /// <summary>
    /// The enum value indexes RankChangeEffectArray, so RCT_UP uses element 0 and RCT_DOWN element
    /// 1. The effect stays visible for one second.
    /// </summary>
    public IEnumerator ShowRankChangeEffect(RankChangeType type) {
        RankChangeEffectArray [(int)type].gameObject.SetActive (true);
        yield return new WaitForSeconds (1);
        RankChangeEffectArray [(int)type].gameObject.SetActive (false);
    }

    public enum RankChangeType {
        RCT_UP,
        RCT_DOWN
    }
}
