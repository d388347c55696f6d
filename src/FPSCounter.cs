/*
 * Shows a frames-per-second readout in a draggable on-screen window. Update averages frames over
 * each sampling period and caches the text and colour, and OnGUI only draws them.
 */
using UnityEngine;

[AddComponentMenu("Utilities/HUDFPS")]
public class FPSCounter : MonoBehaviour
{
    public Rect startRect;
    private float accum = 0;
    private int frames = 0;
    private Color color = UnityEngine.Color.white;
    private string sFPS = string.Empty;
    private GUIStyle style;
    public bool updateColor = true;
    public bool allowDrag = true;
    public float frequency = 0.5F;
    public int nbDecimal = 1;

    void Update()
    {
        accum += Time.unscaledDeltaTime;
        ++frames;
        // Each period's rate is frames over elapsed time: with frequency 0.5, 30 frames in 0.5 s
        // gives 60 FPS. Unscaled time keeps the reading correct when timeScale changes.
        if (accum >= frequency)
        {
            float fps = frames / accum;
            sFPS = fps.ToString("f" + Mathf.Clamp(nbDecimal, 0, 10));
            if (updateColor)
            {
                color = fps >= 30 ? UnityEngine.Color.green : (fps > 10 ? UnityEngine.Color.yellow : UnityEngine.Color.red);
            }
            accum = 0;
            frames = 0;
        }
    }

    void OnGUI()
    {
        if (style == null)
        {
            style = new GUIStyle();
        }
        GUI.color = color;
        // Storing the returned rect keeps the window's dragged position across frames.
        startRect = GUI.Window(0, startRect, DoWindow, string.Empty);
    }

    void DoWindow(int windowID)
    {
        GUI.Label(new Rect(0, 0, startRect.width, startRect.height), sFPS + " FPS", style);
        if (allowDrag)
        {
            // The drag area covers the whole screen, so any point of the window starts a drag.
            GUI.DragWindow(new Rect(0, 0, Screen.width, Screen.height));
        }
    }
}
