using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Common;
using Assets.Casino.Scripts.Model;
using Assets.Casino.Scripts.PomeloClient;
using SimpleJson;

/// <summary>
/// A machine's progressive jackpot: the pool is the server's, growing from its last reply at the
/// slot's rate per second; it shows grey while the bet is below the qualifying bet, and a jackpot
/// win is counted up in its own panel.
/// </summary>
public class JackpotManager : MonoBehaviour
{
    public Text jackpotText;
    public GameObject winPanel;
    public Text winText;

    /// <summary>
    /// How long the win panel stays after its count ends.
    /// </summary>
    public float WinStayTime = 1f;

    private JackPot jackpot;
    private string slotId;
    private double pool;
    private Coroutine winCoroutine;

    /// <summary>
    /// A slot without an enabled jackpot hides it; one with it shows the default bonus until the
    /// server's pool comes.
    /// </summary>
    public void SetEconomy(SlotEconomy slotEconomy)
    {
        bool jackpotEnabled = slotEconomy != null && slotEconomy.EnableJackpot();
        jackpot = jackpotEnabled ? slotEconomy.jackpot : null;
        gameObject.SetActive(jackpotEnabled);
        if (jackpotEnabled)
        {
            slotId = slotEconomy.slotCode;
            pool = jackpot.defaultBonus;
            jackpotText.text = ((long)pool).ToString("#,##0");
            GetProgressiveBonus();
        }
    }

    private void GetProgressiveBonus()
    {
        var msg = new JsonObject();
        msg["slotId"] = slotId;
        PomeloConnector.Instance.Execute(AppClient.SlotGetProgressiveBonus, msg, data =>
        {
            var result = JsonHelper.DeserializeObject<ProgressiveResult>(data["result"]);
            if (result != null)
            {
                pool = result.bonus;
            }
        });
    }

    void Update()
    {
        if (jackpot != null)
        {
            pool += jackpot.progressiveRatePerSecond * Time.deltaTime;
            jackpotText.text = ((long)pool).ToString("#,##0");
        }
    }

    public void UpdateBet(long bet)
    {
        if (jackpot != null)
        {
            jackpotText.color = bet >= jackpot.qualifyBet ? Color.white : Color.grey;
        }
    }

    /// <summary>
    /// Counts win up over time; the pool starts again from what the server says.
    /// </summary>
    public void ShowJackPotWin(long win, float time)
    {
        CancelJackPotWinEffect();
        if (jackpot != null)
        {
            GetProgressiveBonus();
        }
        winText.text = "0";
        winPanel.SetActive(true);
        NumberCounter.Instance.SetTextCountTo(winText, win, time, "#,##0");
        winCoroutine = StartCoroutine(HideWinPanel(time + WinStayTime));
    }

    public void CancelJackPotWinEffect()
    {
        if (winCoroutine != null)
        {
            StopCoroutine(winCoroutine);
            winCoroutine = null;
        }
        NumberCounter.Instance.Stop(winText);
        winPanel.SetActive(false);
    }

    private IEnumerator HideWinPanel(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);
        winCoroutine = null;
        winPanel.SetActive(false);
    }
}
