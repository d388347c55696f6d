using UnityEngine;

/// <summary>
/// Lists the component as Utilities/HUDFPS in the Add Component menu.
/// </summary>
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
}
