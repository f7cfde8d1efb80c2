using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Assets.Casino.Scripts.Controller;
using Assets.Casino.SlotScripts.Common;

/// <summary>
/// Base of every slot machine script: the state machine (Idle, SpinOnce, AutoSpin, …) the spin
/// button drives, the bet and its tiers, the labels and the panels a machine's scene wires, and the
/// timed helpers the reels run on. Each machine adds its own Start, Update and spin.
/// </summary>
public class SlotMachine : SlotMachineStateManager
{
    public enum SpinButtonStateType
    {
        SBST_NORMAL = 0,
        SBST_AUTOSPIN,
        SBST_DISABLE
    }

    /// <summary>
    /// The slot's code in the economy, e.g. "DoubleDiamond"; sent with every spin.
    /// </summary>
    public string SlotID;

    public TournamentManager tournamentManager;
    public ChallengeManager challengeManager;
    public JackpotManager jackpotManager;

    public GameObject cellItemPrefab;
    public GameObject winPopupbox;
    public Text winPopupLabel;
    public FallDownImageEffect FallDownCoinEffect;

    public AudioClip SpinSoundClip;
    public AudioClip StopSoundClip;

    public Button BetUpButton;
    public Button BetDownButton;
    public Button BuyCreditButton;

    public Transform canvasTrans;

    /// <summary>
    /// Corners of the reel area; the reels are laid out from their positions.
    /// </summary>
    public Transform LeftTopLocPos;
    public Transform BottomRightLocPos;

    public Text betLabel;
    public Text winLabel;
    public Transform PayTableRoot;

    /// <summary>
    /// Pay lines the total bet is spread over; a one-line machine bets its total on its line.
    /// </summary>
    public int lineCount = 1;

    [HideInInspector]
    public long mTotalBetAmount;
    [HideInInspector]
    public long mPerLineBetAmount;
    /// <summary>
    /// 0-based index into the slot's bet tiers; the economy numbers the tiers from 1.
    /// </summary>
    [HideInInspector]
    public int betTierIndex;

    /// <summary>
    /// Seconds the spin button is held in Idle before auto spin starts.
    /// </summary>
    public float HoldToAutoSpinTime = 1f;

    [HideInInspector]
    public bool bSpinButtonPressed = false;
    [HideInInspector]
    public bool bNeedRespin = false;

    public SpinButtonStateType CurSpinButtonState { get; private set; }

    /// <summary>
    /// Awake runs once the level's fields are wired (a scene loads wired), so a machine's scene
    /// pieces are looked up before its Start reads them.
    /// </summary>
    void Awake()
    {
        InitBotData();
    }

    /// <summary>
    /// Looks up what the machine takes from its scene rather than from wired fields; a machine
    /// adds its own pieces after calling this. The canvas is the scene's "Canvas" unless wired.
    /// </summary>
    protected virtual void InitBotData()
    {
        if (canvasTrans == null)
        {
            GameObject canvas = GameObject.Find("Canvas");
            if (canvas != null)
            {
                canvasTrans = canvas.transform;
            }
        }
    }

    public void SetSpinButtonState(SpinButtonStateType state)
    {
        CurSpinButtonState = state;
    }

    /// <summary>
    /// Forwards to the current state; only the auto states act on it.
    /// </summary>
    public void StopAutoSpin()
    {
        if (GetCurState() != null)
        {
            GetCurState().StopAutoSpin();
        }
    }

    public void ClosePayTable()
    {
        PayTableRoot.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts at the tier the player's chips afford, as the economy picks it.
    /// </summary>
    public void InitBet()
    {
        var tier = EconomyController.Instance.GetBetTier(SlotID, UserController.Instance.User.player.chips);
        betTierIndex = tier.Key - 1;
        ShowBet(tier.Value);
    }

    /// <summary>
    /// Takes the bet of the tier at betTierIndex and tells the tournament, unless the machine has
    /// turned it off (a slot with challenges shows the challenge instead).
    /// </summary>
    public virtual void SetBet()
    {
        ShowBet(EconomyController.Instance.GetSlotEconomy(SlotID).GetBet(betTierIndex + 1));
        if (tournamentManager != null && tournamentManager.gameObject.activeSelf)
        {
            tournamentManager.UpdateBet(mTotalBetAmount);
        }
    }

    void ShowBet(long totalBet)
    {
        mTotalBetAmount = totalBet;
        mPerLineBetAmount = mTotalBetAmount / lineCount;
        betLabel.text = mTotalBetAmount.ToString("#,##0");
        if (jackpotManager != null)
        {
            jackpotManager.UpdateBet(mTotalBetAmount);
        }
    }

    /// <summary>
    /// The bet up button: the next tier, if there is one.
    /// </summary>
    public void PlusBet()
    {
        if (betTierIndex + 1 < EconomyController.Instance.GetSlotEconomy(SlotID).betTier.Count)
        {
            betTierIndex++;
            SetBet();
        }
    }

    /// <summary>
    /// The bet down button: the tier before, if there is one.
    /// </summary>
    public void MinusBet()
    {
        if (betTierIndex > 0)
        {
            betTierIndex--;
            SetBet();
        }
    }

    public void InitJackpotManager(long bet)
    {
        if (jackpotManager != null)
        {
            jackpotManager.SetEconomy(EconomyController.Instance.GetSlotEconomy(SlotID));
            jackpotManager.UpdateBet(bet);
        }
    }

    public IEnumerator DelayAction(float delayTime, Action callback)
    {
        yield return new WaitForSeconds(delayTime);
        callback();
    }

    /// <summary>
    /// The same, handing arg to the callback.
    /// </summary>
    public IEnumerator DelayAction<T>(float delayTime, T arg, Action<T> callback)
    {
        yield return new WaitForSeconds(delayTime);
        callback(arg);
    }

    /// <summary>
    /// Counts down from count to 1: each step above 1 calls onStep and waits interval; the last
    /// step, 1, calls onLastBegin and then onLast. For example count 3 gives onStep(3), wait,
    /// onStep(2), wait, onLastBegin(1), onLast(1). A count below 1 calls nothing.
    /// </summary>
    public IEnumerator RepeatAction(float interval, int count, Action<int> onStep, Action<int> onLastBegin, Action<int> onLast)
    {
        if (count < 1)
        {
            yield break;
        }
        for (int left = count; left > 1; left--)
        {
            onStep(left);
            yield return new WaitForSeconds(interval);
        }
        onLastBegin(1);
        onLast(1);
    }

    public virtual void DoSpin()
    {
    }

    /// <summary>
    /// Plays a pending respin; a machine without one of its own has nothing to replay, so the
    /// respin is dropped and the spin ends.
    /// </summary>
    public virtual void DoRespinRoll()
    {
        bNeedRespin = false;
        GetCurState().OnSpinEnd();
    }

    /// <summary>
    /// Called by the Idle state on entry, so the machine is ready for the next spin.
    /// </summary>
    public virtual void InitIdle()
    {
    }

    /// <summary>
    /// The spin button's press and release, as the scene wires them; a machine hands them to its
    /// current state and keeps bSpinButtonPressed for the hold to auto spin.
    /// </summary>
    public virtual void OnSpinButtonPressed()
    {
    }

    public virtual void OnSpinButtonReleased()
    {
    }

    /// <summary>
    /// A reel's last tile has come to rest; lineIdx is the reel.
    /// </summary>
    public virtual void OnLineStopped(int lineIdx)
    {
    }
}
