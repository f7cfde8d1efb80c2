/*
 * Shows given text in a message box and hides it on request, through a static instance kept across
 * scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class PopupUIManager : MonoBehaviour
{
    private static PopupUIManager _instance;

    public GameObject MessageBoxObj;
    public Text MessageBoxText;

    public static PopupUIManager Instance { get { return _instance; } }

    void Start()
    {
        // Instance is set in Start, not Awake, so it is still null for code that runs before this
        // Start.
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void ShowMessageBox(String text)
    {
        MessageBoxText.text = text;
        MessageBoxObj.SetActive(true);
    }

    public void HideMessageBox()
    {
        MessageBoxObj.SetActive(false);
    }
}
