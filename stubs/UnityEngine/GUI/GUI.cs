// Stand-in for the engine's immediate-mode GUI: nothing is drawn; the labels OnGUI draws in a frame are listed for the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class GUI
    {
        public delegate void WindowFunction(int id);

        public static Color color = Color.white;

        // Host: the texts of the labels drawn by OnGUI this frame.
        public static readonly List<string> Drawn = new List<string>();

        // Called by the frame loop before OnGUI.
        public static void BeginFrame()
        {
            Drawn.Clear();
        }

        public static void Label(Rect position, string text, GUIStyle style)
        {
            Drawn.Add(text);
        }

        // The window's contents are drawn at once; with no pointer dragging it, it stays where it is.
        public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
        {
            func(id);
            return clientRect;
        }

        public static void DragWindow(Rect position)
        {
        }
    }

    public class GUIStyle
    {
    }
}
