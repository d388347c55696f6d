// Stand-in for UnityEngine.UI's controls (Selectable, Button, Toggle, ToggleGroup, Slider); the host taps them.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        // Host: taps the control (a button clicks, a toggle flips). The tap reaches it (true) only when it is active,
        // enabled and interactable, and every CanvasGroup above it is interactable and lets raycasts through.
        public bool Tap()
        {
            if (!isActiveAndEnabled || !interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && (!group.interactable || !group.blocksRaycasts))
                {
                    return false;
                }
            }
            OnTap();
            return true;
        }

        protected virtual void OnTap()
        {
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        protected override void OnTap()
        {
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        private bool _isOn;

        // Raises onValueChanged only on a change. Turned on, it turns off the others of its active group;
        // the last one on in a group stays on.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                bool grouped = group != null && group.isActiveAndEnabled;
                if (!value && grouped && !group.Others(this).Exists(t => t.isOn))
                {
                    return;
                }
                _isOn = value;
                if (value && grouped)
                {
                    foreach (Toggle t in group.Others(this))
                    {
                        t.isOn = false;
                    }
                }
                onValueChanged.Invoke(value);
            }
        }

        protected override void OnTap()
        {
            isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        // The scene's other toggles in this group.
        internal List<Toggle> Others(Toggle toggle)
        {
            List<Toggle> others = new List<Toggle>();
            foreach (GameObject go in EngineHost.LiveSceneObjects())
            {
                Toggle t = go.GetComponent<Toggle>();
                if (t != null && t != toggle && t.group == this)
                {
                    others.Add(t);
                }
            }
            return others;
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float>
        {
        }

        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue;
        public float maxValue = 1f;
        private float _value;

        // Clamped to minValue..maxValue; onValueChanged only on a change.
        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == _value)
                {
                    return;
                }
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }
}
