/*
 * Draws a smoothed frame time and frames-per-second label in the top-left corner. Update keeps a
 * running average of frame time, and OnGUI turns it into text each GUI pass.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    float deltaTime = 0.0f;

    // Use this for initialization
   void Awake()
    {
        // Requests 60 frames per second when the component wakes.
        Application.targetFrameRate = 60;
    }

	// Update is called once per frame
	void Update ()
    {
        // Exponential moving average with weight 0.1: from 0.0167 s, a 0.0333 s frame moves it to
        // about 0.0184 s.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    void OnGUI()
    {
        int w = Screen.width, h = Screen.height;

        GUIStyle style = new GUIStyle();

        // Integer math on screen height: at 1080 pixels the rect is 21 pixels tall and the font
        // size is 43.
        Rect rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 2 / 50;
        style.normal.textColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        // FPS comes from the averaged frame time, so a single slow frame shifts it only gradually.
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
