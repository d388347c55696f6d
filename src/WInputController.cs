using System.Collections.Generic;
using UnityEngine;

namespace Weltavex
{
    /// <summary>
    /// Reads the touches every frame (the mouse as one touch when there are none) into a
    /// WInputData per input, then runs the registered recognizers. It runs on a component it makes
    /// when the first recognizer registers and keeps across scenes; when that component is gone
    /// (the world was torn down) the next registration starts again with no recognizers and no
    /// inputs.
    /// </summary>
    public class WInputController : MonoBehaviour
    {
        public enum Direction4Enum
        {
            LEFT,
            RIGHT,
            UP,
            DOWN
        }

        private const int MouseId = -1;

        private static WInputController _Driver;
        private static List<WRecognizer> _Recognizers = new List<WRecognizer>();
        private static List<WRecognizer> _TempRecognizers = new List<WRecognizer>();
        // The held inputs in the order they went down, and their finger ids.
        private static List<WInputData> _Inputs = new List<WInputData>();
        private static List<int> _FingerIds = new List<int>();
        private static List<int> _SeenIds = new List<int>();

        /// <summary>
        /// Inputs held this frame, counting those that lift this frame.
        /// </summary>
        public static int InputCount
        {
            get { return _Inputs.Count; }
        }

        /// <summary>
        /// The id is the input's place among those held, 0 for the first down; null when there
        /// is none.
        /// </summary>
        public static WInputData GetInputById(int id)
        {
            if (id < 0 || id >= _Inputs.Count)
            {
                return null;
            }
            return _Inputs[id];
        }

        public static void RemoveRecognizer(WRecognizer recognizer)
        {
            _Recognizers.Remove(recognizer);
        }

        internal static void AddRecognizer(WRecognizer recognizer)
        {
            if (_Driver == null)
            {
                _Recognizers.Clear();
                _Inputs.Clear();
                _FingerIds.Clear();
                GameObject go = new GameObject("WInputController");
                DontDestroyOnLoad(go);
                _Driver = go.AddComponent<WInputController>();
            }
            if (!_Recognizers.Contains(recognizer))
            {
                _Recognizers.Add(recognizer);
            }
        }

        private static void ReadInputs()
        {
            // An input reported as ended or cancelled last frame is gone.
            for (int i = _Inputs.Count - 1; i >= 0; i--)
            {
                if (_Inputs[i].statu == TouchPhase.Ended || _Inputs[i].statu == TouchPhase.Canceled)
                {
                    _Inputs.RemoveAt(i);
                    _FingerIds.RemoveAt(i);
                }
            }

            _SeenIds.Clear();
            if (Input.touchCount > 0)
            {
                for (int i = 0; i < Input.touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    _SeenIds.Add(touch.fingerId);
                    UpdateInput(touch.fingerId, touch.position, touch.phase);
                }
            }
            else if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
            {
                Vector2 pos = Input.mousePosition;
                int index = _FingerIds.IndexOf(MouseId);
                TouchPhase phase;
                if (!Input.GetMouseButton(0))
                {
                    phase = TouchPhase.Ended;
                }
                else if (index < 0)
                {
                    phase = TouchPhase.Began;
                }
                else
                {
                    phase = _Inputs[index].pos == pos ? TouchPhase.Stationary : TouchPhase.Moved;
                }
                _SeenIds.Add(MouseId);
                UpdateInput(MouseId, pos, phase);
            }

            // An input no longer reported at all has lifted without an end phase.
            for (int i = _Inputs.Count - 1; i >= 0; i--)
            {
                if (!_SeenIds.Contains(_FingerIds[i]))
                {
                    _Inputs.RemoveAt(i);
                    _FingerIds.RemoveAt(i);
                }
            }
        }

        private static void UpdateInput(int fingerId, Vector2 pos, TouchPhase phase)
        {
            float now = Time.realtimeSinceStartup;
            int index = _FingerIds.IndexOf(fingerId);
            WInputData data;
            if (index < 0)
            {
                // The end of an input not held is one already removed, still reported.
                if (phase == TouchPhase.Ended || phase == TouchPhase.Canceled)
                {
                    return;
                }
                data = new WInputData();
                data.startPos = pos;
                data.startTime = now;
                data.pos = pos;
                _Inputs.Add(data);
                _FingerIds.Add(fingerId);
            }
            else
            {
                data = _Inputs[index];
            }
            data.deltaPos = pos - data.pos;
            data.pos = pos;
            data.duration = now - data.startTime;
            data.statu = phase;
        }

        private void Update()
        {
            if (_Driver != this)
            {
                return;
            }
            ReadInputs();
            // A copy, as callbacks register and remove recognizers.
            _TempRecognizers.Clear();
            _TempRecognizers.AddRange(_Recognizers);
            for (int i = 0; i < _TempRecognizers.Count; i++)
            {
                if (_Recognizers.Contains(_TempRecognizers[i]))
                {
                    _TempRecognizers[i].Recognize();
                }
            }
            _TempRecognizers.Clear();
        }
    }
}
