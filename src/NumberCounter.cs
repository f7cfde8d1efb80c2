/*
 * Counts a UI Text's shown number up or down to a target over a set time. SetTextCountTo reads the
 * Text's current number and ends any count already on that Text. It then records the new count in
 * NumUpdateMap, keyed by the Text, and runs CountTo as a coroutine on the shared instance. A count
 * that finishes or is stopped writes the exact target, calls its callback and drops its map entry,
 * so each Text has at most one entry at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class NumberCounter : MonoBehaviour
{
    static NumberCounter _instance;

    /// <summary>
    /// A struct, so the map, the coroutine and each local hold separate copies; a change to one
    /// copy is not seen through the others.
    /// </summary>
    private struct NumUpdateData
    {
        public Text CurNumText;
        public float Duration;
        public long StartNum;
        public long TargetNum;
        public bool Stop;
        public string TextFormat;
        public Coroutine CoroutineHandler;
        public Action OnUpdateEnd;
    }

    private Dictionary<Text, NumUpdateData> NumUpdateMap = new Dictionary<Text, NumUpdateData>();


    /// attach this script to a game object
    public static NumberCounter Instance
    {
        get
        {
            // Created with its own GameObject on the first read while no instance is set.
            if (_instance == null)
            {
                GameObject go = new GameObject("NumberCounter");
                _instance = go.AddComponent<NumberCounter>();
            }
            return _instance;
        }
    }

    void Start()
    {
    }

    void Update()
    {

    }

    /// <summary>
    /// Does nothing for a Text with no entry. Otherwise it halts the coroutine, jumps straight to
    /// the target and calls the callback.
    /// </summary>
    public void Stop(Text inNumText)
    {
        if (NumUpdateMap.ContainsKey(inNumText))
        {
            var nud = NumUpdateMap[inNumText];
            nud.Stop = true;

            if (nud.CoroutineHandler != null)
            {
                StopCoroutine(nud.CoroutineHandler);
            }

            SetNumUpdateToEnd(nud);
        }
    }

    NumUpdateData GetNumUpdateDataFromMap(Text inNumText)
    {
        NumUpdateData nud;
        if (NumUpdateMap.ContainsKey(inNumText))
        {
            nud = NumUpdateMap[inNumText];
        }
        else
        {
            nud = new NumUpdateData();
        }
        return nud;
    }

    /// <summary>
    /// The Text must already hold a number, with commas allowed: "1,234" starts the count at 1234,
    /// empty text starts at 0, and "12.7" is truncated to 12.
    /// </summary>
    public void SetTextCountTo(Text inNumText, long nTarget, float fDuration, string textFormat = "",Action onUpdateEnd = null)
    {
        Debug.Log("Start Num:" + inNumText.text + "; Target Num:" + nTarget);

        Stop(inNumText);

        var nud = new NumUpdateData();
        nud.Stop = false;

        string curNumText = inNumText.text.Replace(",", string.Empty);
        curNumText.Trim();
        if (string.IsNullOrEmpty(curNumText))
        {
            curNumText = "0";
        }
        nud.StartNum = (long)Convert.ToDouble(curNumText);
        // When the Text is already at the target, nothing is changed, stored or called, not even
        // onUpdateEnd.
        if (nud.StartNum == nTarget)
        {
            return;
        }

        nud.CurNumText = inNumText;
        nud.TargetNum = nTarget;
        nud.Duration = fDuration;
        nud.TextFormat = textFormat;
        if (onUpdateEnd != null)
        {
            nud.OnUpdateEnd = onUpdateEnd;
        }
        Debug.Log("Start Num:" + nud.StartNum + "; Target Num:" + nud.TargetNum);

        // Stop has already removed the entry, so this is normally true. The entry is added before
        // the coroutine starts, as a count of no duration ends and removes it at once.
        if (!NumUpdateMap.ContainsKey(inNumText))
        {
            NumUpdateMap.Add(inNumText, nud);
            nud.CoroutineHandler = StartCoroutine(CountTo(nud));
            // The stored copy was made before the coroutine handle existed. This writes the handle
            // in so Stop can halt the count, unless the count already ended and removed itself.
            if (NumUpdateMap.ContainsKey(inNumText))
            {
                NumUpdateMap[inNumText] = nud;
            }
        }
    }

    private void SetTextByFormat(Text inNumText, long nNum,string textFormat)
    {
        if (string.IsNullOrEmpty(textFormat))
        {
            inNumText.text = string.Empty + nNum;
        }
        else
        {
            inNumText.text = nNum.ToString(textFormat);
        }
    }

    private IEnumerator CountTo(NumUpdateData nud)
    {
        if (nud.CurNumText == null)
        {
            yield return true;
        }
        float timer = 0.0f;
        while (timer < nud.Duration && !nud.Stop)
        {
            // Example: start 0, target 1000, duration 2 seconds. After 0.5 seconds progress is
            // 0.25 and the text shows 250; the loop exits once timer reaches the duration.
            float progress = timer / nud.Duration;
            SetTextByFormat(nud.CurNumText, (long)Mathf.Lerp(nud.StartNum, nud.TargetNum, progress), nud.TextFormat);

            yield return null;
            timer += Time.deltaTime;
        }
        SetNumUpdateToEnd(nud);
    }

    private void SetNumUpdateToEnd(NumUpdateData nud)
    {
        SetTextByFormat(nud.CurNumText, nud.TargetNum, nud.TextFormat);
        if (nud.OnUpdateEnd != null)
        {
            nud.OnUpdateEnd();
        }
        NumUpdateMap.Remove(nud.CurNumText);
    }
}
