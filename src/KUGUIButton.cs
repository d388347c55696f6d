/*
 * Reports whether the pointer is held on this UI element. pressing turns true on pointer down and
 * false on pointer up or when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Weltavex {
    public class KUGUIButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {
        bool _pressing;

        public bool pressing {
            get { return _pressing; }
        }

        public void OnPointerDown(PointerEventData eventData) {
            _pressing = true;
        }

        public void OnPointerUp(PointerEventData eventData) {
            _pressing = false;
        }

        public void OnPointerExit(PointerEventData eventData) {
            _pressing = false;
        }
    }
}
