using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.Scripts.Global;
using Assets.Casino.Scripts.Model;

/// <summary>
/// The player bar kept across levels: chips, level and its progress, the home button, and the
/// pop-ups about the player's chips (purchase, level up, rating, big win wheel, out of credit).
/// </summary>
public class PlayerDataManager : MonoBehaviour
{
    public static PlayerDataManager Instance { get; private set; }

    public Text chipsText;
    public Text levelText;
    /// <summary>
    /// Filled from 0 to 1 across the current level.
    /// </summary>
    public Image levelBar;
    public Button homeButton;

    public GameObject levelUpWindow;
    public Text levelUpLevelText;
    public Text levelUpBonusText;

    public GameObject purchasePopup;
    public Text purchasePopupText;

    public RatingManager ratingManager;
    public BigWinWheelManager bigWinWheelManager;
    public OutOfCreditManager outOfCreditManager;

    /// <summary>
    /// How long the level-up window and the purchase pop-up stay after their count ends.
    /// </summary>
    public float PopupStayTime = 2f;

    private Coroutine levelUpCoroutine;
    private Coroutine purchaseCoroutine;

    void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Shows the player's chips and level as they are now, with the home button on.
    /// </summary>
    public void InitPlayerBar()
    {
        UpdatePlayerChipsText(UserController.Instance.User.player.chips, false);
        UpdateLevelBarProgress();
        SetHomeButtonActive(true);
    }

    public void SetHomeButtonActive(bool active)
    {
        homeButton.interactable = active;
    }

    /// <summary>
    /// Experience is counted from the start of the game: the bar shows how far the player is from
    /// the current level's threshold to the next one's.
    /// </summary>
    public void UpdateLevelBarProgress()
    {
        Player player = UserController.Instance.User.player;
        long levelExp = EconomyController.Instance.GetLevelEconomy(player.level).exp;
        long nextLevelExp = EconomyController.Instance.GetLevelEconomy(player.level + 1).exp;
        levelText.text = player.level.ToString();
        levelBar.fillAmount = nextLevelExp > levelExp ? Mathf.Clamp01((float)(player.exp - levelExp) / (nextLevelExp - levelExp)) : 1f;
    }

    /// <summary>
    /// Only a spin that reached a new level carries a bonus; the new level goes to analytics, and the
    /// window shows it and counts the bonus up, with the bar counting up to the user's chips.
    /// </summary>
    public void ShowLevelUpWindow(LevelUpBonus levelUpBonus)
    {
        if (levelUpBonus == null || levelUpBonus.bonus <= 0)
        {
            return;
        }
        AnalyticsManager.LogLevelUp(levelUpBonus.level);
        levelUpLevelText.text = levelUpBonus.level.ToString();
        levelUpBonusText.text = "0";
        levelUpCoroutine = ShowPopup(levelUpWindow, levelUpBonusText, levelUpBonus.bonus, 1f, levelUpCoroutine);
        UpdatePlayerChipsText(UserController.Instance.User.player.chips, true, 1f);
    }

    /// <summary>
    /// Counts the chips label to chips over time, or sets it at once; bPlaySound adds the gold
    /// count sound for as long.
    /// </summary>
    public void UpdatePlayerChipsText(long chips, bool bCountUp, float time = 2f, bool bPlaySound = false)
    {
        if (bCountUp)
        {
            NumberCounter.Instance.SetTextCountTo(chipsText, chips, time, "#,##0");
        }
        else
        {
            NumberCounter.Instance.Stop(chipsText);
            chipsText.text = chips.ToString("#,##0");
        }
        if (bPlaySound && SceneManager.Instance != null)
        {
            SceneManager.Instance.GeneralGoldIncreaseSound((int)time);
        }
    }

    /// <summary>
    /// The pop-up for chips the player was given, counting them up over time.
    /// </summary>
    public void DisplayPurchasePopup(long chips, float time)
    {
        purchasePopupText.text = "0";
        purchaseCoroutine = ShowPopup(purchasePopup, purchasePopupText, chips, time, purchaseCoroutine);
    }

    private Coroutine ShowPopup(GameObject popup, Text numberText, long number, float time, Coroutine running)
    {
        if (running != null)
        {
            StopCoroutine(running);
        }
        popup.SetActive(true);
        NumberCounter.Instance.SetTextCountTo(numberText, number, time, "#,##0");
        return StartCoroutine(HideAfter(popup, time + PopupStayTime));
    }

    private IEnumerator HideAfter(GameObject popup, float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        popup.SetActive(false);
    }
}
