/*
 * Switches the tournament area between the live panel and the result screen. A completed
 * tournament moves it to results, and the end of the result countdown starts the next tournament
 * with the stored slot and bet.
 */
using System;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using UnityEngine;
using Object = System.Object;

public class TournamentManager : MonoBehaviour
{

    public TournamentInProgresManager InProgressManager;

    public TournamentResultManager ResultManager;

    public TournamentWinManager winManager;

    string slotId;
    long bet;

    /// <summary>
    /// Both children are activated, then StartTournament hides the result screen again and starts
    /// the live panel.
    /// </summary>
    public void InitTournament(string slotId, long bet) {
        this.slotId = slotId;
        this.bet = bet;
        InProgressManager.gameObject.SetActive (true);
        ResultManager.gameObject.SetActive (true);
        StartTournament ();
    }

    public void StartTournament() {
        InProgressManager.gameObject.SetActive (true);
        ResultManager.gameObject.SetActive (false);
        InProgressManager.InitTournament (slotId, bet);
    }

    /// <summary>
    /// Stored so that a tournament started later from the result screen uses the latest bet.
    /// </summary>
    public void UpdateBet(long bet) {
        this.bet = bet;
        InProgressManager.UpdateBet (bet);
    }

    public void PopupTournamentComplete(TournamentResult result, TournamentRank rank, int placing) {
        InProgressManager.gameObject.SetActive (false);
        ResultManager.gameObject.SetActive (true);
        // rank.award needs a non-null rank; placing is shown as 1st, 2nd and so on.
        ResultManager.ShowResult (result, placing, rank.award);
    }

    public void SetTournamentBet(long bet) {

    }

    // Use this for initialization
    void Start () {
        // The two children can call back into this class only after this wiring.
        InProgressManager.PopupTournamentComplete = PopupTournamentComplete;
        ResultManager.StartNewTournament = StartTournament;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
