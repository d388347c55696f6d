/*
 * Per-input state: touch phase, start position and time, duration, movement delta, position,
 * raycast hit and selected object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Weltavex {
    public class WInputData {
        public TouchPhase statu;

        public Vector2 startPos;
        public float startTime;
        public float duration;

        public Vector2 deltaPos;

        public Vector2 pos;

        public RaycastHit hit;
        public GameObject selection;
    }
}
