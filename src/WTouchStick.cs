using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Weltavex
{
    /// <summary>
    /// An on-screen stick: while it is held, every frame raises StickAction with the pointer's
    /// offset from the stick's centre in radii (length at most 1); letting go raises a zero
    /// position once.
    /// </summary>
    public class WTouchStick : MonoBehaviour, IPointerDownHandler, IDragHandler, IPointerUpHandler
    {
        public enum posTypeEnum
        {
            Left,
            Right
        }

        public static Action<posTypeEnum, Vector2> StickAction;

        public posTypeEnum posType;
        /// <summary>
        /// The knob, moved with the pointer; may be left empty.
        /// </summary>
        public RectTransform knob;
        /// <summary>
        /// How far the knob may go from the centre, in the stick's own units.
        /// </summary>
        public float radius = 100f;

        private RectTransform _rectTrans;
        private bool _holdFlag;
        private Vector2 _pos;

        public void OnPointerDown(PointerEventData eventData)
        {
            _holdFlag = true;
            SetPos(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            SetPos(eventData);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            _holdFlag = false;
            _pos = Vector2.zero;
            if (knob != null)
            {
                knob.anchoredPosition = Vector2.zero;
            }
            if (StickAction != null)
            {
                StickAction(posType, _pos);
            }
        }

        private void SetPos(PointerEventData eventData)
        {
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTrans, eventData.position,
                eventData.enterEventCamera, out local))
            {
                return;
            }
            _pos = Vector2.ClampMagnitude(local / radius, 1f);
            if (knob != null)
            {
                knob.anchoredPosition = _pos * radius;
            }
        }

        private void Awake()
        {
            _rectTrans = GetComponent<RectTransform>();
        }

        private void Update()
        {
            if (_holdFlag && StickAction != null)
            {
                StickAction(posType, _pos);
            }
        }

        private void OnDisable()
        {
            // A stick hidden while held lets go.
            if (_holdFlag)
            {
                OnPointerUp(null);
            }
        }
    }
}
