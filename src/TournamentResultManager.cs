/*
 * Shows the user's final placing as an ordinal and counts down 30 seconds, then calls
 * StartNewTournament. A placing of 3 or less also stops auto spin and opens the win panel.
 */
using System;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using UnityEngine;
using UnityEngine.UI;

public class TournamentResultManager : MonoBehaviour
{

    public Text NextInTimeText;

    public Text FinalRankText;

    /// <summary>
    /// Assigned by TournamentManager to its StartTournament.
    /// </summary>
    public Action StartNewTournament;

    private bool IsStart;

    private float mSecondsToStartTournament = 0;

    private DateTime nextStartTime = DateTime.UtcNow;

    public TournamentWinManager winManager;


    public void ShowResult(TournamentResult result, int rank, long award) {
        string desc = string.Empty;
        // Endings 11 to 13 always take "th": 1 gives "1st", 12 gives "12th", 22 gives "22nd" and
        // 113 gives "113th".
        bool isTeen = rank % 100 >= 11 && rank % 100 <= 13;
        if (!isTeen && rank % 10 == 1) {
            desc = rank + "st";
        } else if (!isTeen && rank % 10 == 2) {
            desc = rank + "nd";
        } else if (!isTeen && rank % 10 == 3) {
            desc = rank + "rd";
        } else {
            desc = rank + "th";
        }
        FinalRankText.text = desc;
        nextStartTime = DateTime.UtcNow.AddSeconds (30);
        mSecondsToStartTournament = 30;
        IsStart = true;

        if (rank <= 3) {
            SceneManager.Instance.StopAutoSpin ();
            winManager.Show (result, rank, award);
        }
    }

    // Use this for initialization
    void Start () {
	
	}

    // Update is called once per frame
    void Update () {
        UpdateNewTournamentCountDown ();
    }

    /// <summary>
    /// On resume, the remaining time is recomputed from the stored start time and clamped at zero.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if(!paused)
        {
            int seconds = (nextStartTime - DateTime.UtcNow).Seconds;
            mSecondsToStartTournament = seconds > 0 ? seconds : 0;
        }
    }

    /// <summary>
    /// Once the time drops below zero, IsStart is cleared so StartNewTournament, which must be
    /// assigned, fires once until ShowResult starts a new countdown.
    /// </summary>
    void UpdateNewTournamentCountDown() {
        if (IsStart && mSecondsToStartTournament >= 0) {
            mSecondsToStartTournament -= Time.deltaTime;
            if (mSecondsToStartTournament < 0) {
                IsStart = false;
                StartNewTournament ();
            } else {
                int mins = (int)(mSecondsToStartTournament / TimeUtility.SecondsToMinutes);
                int seconds = (int)(mSecondsToStartTournament % TimeUtility.SecondsToMinutes);
                NextInTimeText.text = mins.ToString ("00") + ":" + seconds.ToString ("00");
            }            
        }
    }
}
