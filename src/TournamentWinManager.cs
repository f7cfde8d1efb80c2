/*
 * Shows a prize panel for a top-three finish. On collect, it claims the award from the server,
 * updates the chip display, optionally shares on Facebook and may open the rating prompt. Sprite
 * names come from a small dictionary built by InitPanel, which Show runs itself if Start has not
 * yet done so.
 */
using System;
using System.Collections.Generic;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using Facebook.Unity;
using SimpleJson;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWinManager : MonoBehaviour
{

    public Image prizeImage;

    public Image checkBox;

    public Text prizeText;

    public AudioSource TournamentWinSound;

    public Transform winPanel;

    private bool shareToFacebook = false;

    private TournamentResult result;

    private long win;


    /// <summary>
    /// Keys 1 to 3 are the placing badges; 4 and 5 are the unticked and ticked checkbox.
    /// </summary>
    private Dictionary<int, string> spriteNames;

    private bool bInited = false;

    // Use this for initialization
    void Start () {
        InitPanel();
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void InitPanel()
    {
        winPanel.localPosition = Vector3.zero;
        winPanel.gameObject.SetActive(true);
        // Sharing is reset to off, and the checkbox is redrawn to match once the names are in
        // place.
        shareToFacebook = false;
        this.spriteNames = new Dictionary<int, string>();
        this.spriteNames[1] = "TournamentResult-first";
        this.spriteNames[2] = "TournamentResult-second";
        this.spriteNames[3] = "TournamentResult-third";
        this.spriteNames[4] = "tick-box";
        this.spriteNames[5] = "tick-mark";
        UpdateCheckBox();

        bInited = true;
        Debug.Log("Init win panel dict"); 
    }
        

    /// <summary>
    /// rank must be 1, 2 or 3, the only placing keys in spriteNames. The result is kept for
    /// Collect, so Show must run before Collect.
    /// </summary>
    public void Show(TournamentResult result, int rank, long win) {

        if(!bInited)
            InitPanel();

        TournamentWinSound.Play ();
        Debug.Log("Dict:" + this.spriteNames);
        Debug.Log("Rank:" + rank);
        prizeImage.sprite = Resources.Load<Sprite>(spriteNames[rank]);
        prizeText.text = win.ToString("#,##0");
        this.win = win;
        winPanel.localPosition = Vector3.zero;
        this.result = result;
    }

    public void Collect() {
        // Moves the panel 800 units up, away from the zero position where Show places it.
        winPanel.localPosition = Vector3.up * 800;
        JsonObject json = new JsonObject ();
        json["tournamentId"] = result.id;
        json ["awardChips"] = win;

        Debug.Log ("Tournament ID is:" + result.id);
        // The reply is read as an HourlyAward. Its chips drive the popup, and its user replaces
        // the stored user before the chip text is refreshed from that user.
        PomeloConnector.Instance.Execute(AppClient.TournamentCompleteRoute, json, data => {
            HourlyAward hourlyAward = JsonHelper.DeserializeObject<HourlyAward>(data);
            PlayerDataManager.Instance.DisplayPurchasePopup (hourlyAward.awardChips, 2f);
            UserController.Instance.UpdateUser (hourlyAward.user);
            PlayerDataManager.Instance.UpdatePlayerChipsText (UserController.Instance.User.player.chips, true, 2f, true);
        });

        if (shareToFacebook) {
            Debug.Log ("I should share to facebook");
            Promote promote = EconomyController.Instance.GetPromote ();
            Debug.Log (promote.fbUrl);
            Debug.Log (promote.fbImg);
            Debug.Log (promote.storeUrl);

            // Without an initialized SDK the share is skipped; the rate-app prompt below still
            // follows.
            if (FB.IsInitialized) {
                string prizeWinText = "I win tournament prize of " + win.ToString("#,##0");
                FB.ShareLink(
                    new Uri(promote.fbUrl),
                    "Come play Slots Red Hot 777- Free Vegas Jackpot Slot Machines!",
                    prizeWinText,
                    new Uri(promote.fbImg),
                    callback: null
                );
            }
        }

        // Runs whether or not a share happened.
        if(UserController.Instance.CanRateApp())
        {
            PlayerDataManager.Instance.ratingManager.Open ();
        }
    }

    public void ClickCheckbox() {
        shareToFacebook = !shareToFacebook;
        UpdateCheckBox ();
    }

    /// <summary>
    /// Uses key 5 when sharing is on and key 4 when it is off.
    /// </summary>
    private void UpdateCheckBox() {
        if (shareToFacebook) {
            checkBox.sprite = Resources.Load<Sprite> (spriteNames [5]);
        } else {
            checkBox.sprite = Resources.Load<Sprite> (spriteNames [4]);
        }
    }
}
