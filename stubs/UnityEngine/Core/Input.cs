// Stand-in for UnityEngine.Input: axes, keys, touches, mouse and gyroscope, all set by the host.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public float updateInterval { get; set; }
        /// <summary>
        /// Settable here; in Unity attitude is read-only and comes from the device sensor.
        /// </summary>
        public Quaternion attitude { get; set; }

        internal Gyroscope()
        {
            attitude = Quaternion.identity;
        }
    }

    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        S = 115,
        W = 119,
        UpArrow = 273,
        DownArrow = 274,
        RightArrow = 275,
        LeftArrow = 276,
        Menu = 319,
        Mouse0 = 323
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> _Axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> _KeysDown = new HashSet<KeyCode>();
        private static Touch[] _Touches = new Touch[0];
        private static Vector3 _MousePosition;
        private static bool _MouseHeld;
        private static bool _MouseUp;
        private static Gyroscope _Gyro = new Gyroscope();

        public static void SetAxis(string name, float value)
        {
            _Axes[name] = value;
        }

        /// <summary>
        /// An axis never set gives 0 here, where Unity throws for an axis not defined in the Input
        /// Manager.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            float v;
            return _Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static void PressKey(KeyCode key)
        {
            _KeysDown.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _KeysDown.Contains(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            _Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone();
        }

        public static int touchCount
        {
            get { return _Touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return _Touches[index];
        }

        public static void SetMouse(Vector3 position, bool down)
        {
            _MousePosition = position;
            if (!down && _MouseHeld)
            {
                _MouseUp = true;
            }
            _MouseHeld = down;
        }

        public static Vector3 mousePosition
        {
            get { return _MousePosition; }
        }

        /// <summary>
        /// Only the left button (0) is tracked, so other buttons always read false, unlike Unity.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return button == 0 && _MouseHeld;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && _MouseUp;
        }

        public static Gyroscope gyro
        {
            get { return _Gyro; }
        }

        // End of a frame: one-frame input is over.
        internal static void EndFrame()
        {
            _KeysDown.Clear();
            _MouseUp = false;
        }

        internal static void Reset()
        {
            _Axes.Clear();
            EndFrame();
            _Touches = new Touch[0];
            _MousePosition = Vector3.zero;
            _MouseHeld = false;
            _Gyro = new Gyroscope();
        }
    }
}
