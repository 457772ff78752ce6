/*
 * Draws a blue frame-time and FPS readout in the top-left corner through OnGUI, using a smoothed
 * frame time.
 */
using UnityEngine;

public class FPSDisplay : MonoBehaviour
{
    
    float deltaTime = 0.0f;

    private void Update()
    {
        // Exponential moving average that moves 10% toward each unscaled frame time, so a value of
        // 0.016 followed by a 0.026 frame gives 0.017.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }
	
    private void OnGUI()
    {
        var w = Screen.width;
        var h = Screen.height;
        
        var style = new GUIStyle();
        
        var rect = new Rect(0, 0, w, h * 2 / 100);
        style.alignment = TextAnchor.UpperLeft;
        style.fontSize = h * 3 / 100;
        style.normal.textColor = new Color (0.0f, 0.0f, 1.0f, 1.0f);
        float msec = deltaTime * 1000.0f;
        float fps = 1.0f / deltaTime;
        string text = string.Format("{0:0.0} ms ({1:0.} fps)", msec, fps);
        GUI.Label(rect, text, style);
    }
}
