/*
 * Gesture recognizers built on WRecognizer. Continuous ones fire on each successful step; when the
 * active input count stops matching inputCount, they send one closing callback with inputEnd set.
 * Discrete ones fire once a set number of consecutive eligible passes falls within a time window.
 * The drag recognizer is continuous, and with rayFlag it fires only while the first input has a
 * selection.
 */
using UnityEngine;

namespace Weltavex {
    public class WContinuousData : WInputsData {
        /// <summary>
        /// Set only on the data that CallbackEnd sends after a continuous gesture stops.
        /// </summary>
        public bool inputEnd;
    }

    public class WContinuousRecognizer<T> : WRecognizer<T> where T : WContinuousData, new() {
        protected bool _recognizeSucc;

        public override bool Recognize() {
            if (base.Recognize()) {
                // A change in touch count ends the gesture: RecognizeEnd closes it if a step
                // succeeded, and returning false keeps subclasses from firing.
                if (WInputController.InputCount != inputCount) {
                    RecognizeEnd();
                    return false;
                }

                return true;
            }

            return false;
        }

        protected override void InvokeCallback() {
            base.InvokeCallback();
            _recognizeSucc = true;
        }

        protected void CallbackEnd() {
            T data = new T();
            data.inputEnd = true;
            Callback(data);
        }

        protected void RecognizeEnd() {
            // The flag allows one closing callback per run of successes, and none when nothing was
            // recognized.
            if (_recognizeSucc) {
                CallbackEnd();
                _recognizeSucc = false;
            }
        }
    }

    public class WDiscreteData : WInputsData {
    }

    public class WDiscreteRecognizer<T> : WRecognizer<T> where T : WDiscreteData, new() {
        private int _currTime;
        private float _firstRecognizeTime;

        private int _time = 1;
        private float minInterval;
        private float maxInterval;

        private int time {
            get { return _time; }

            set {
                if (value < 1)
                    Debug.LogWarning("time is illegal");
                else
                    _time = value;
            }
        }

        protected void Init(RecognizeCallback cb, int time = 1, float minInterval = 0, float maxInterval = float.MaxValue,
            int inputCount = 1, bool rayFlag = false) {
            base.Init(cb, inputCount, rayFlag);
            _time = time;
            this.minInterval = minInterval;
            this.maxInterval = maxInterval;
        }

        public override bool Recognize() {
            if (base.Recognize()) {
                if (WInputController.InputCount == 0 || WInputController.InputCount != inputCount) {
                    _currTime = 0;
                    return false;
                }

                // Counts the inputs that fail IsEligible. The base IsEligible always returns
                // false, so a subclass must override it for this recognizer to fire.
                var dontFitInputNum = inputCount;
                for (var i = 0; i < inputCount; i++) {
                    if (IsEligible(i)) {
                        dontFitInputNum--;
                    }
                }

                if (dontFitInputNum == 0) {
                    // With time 2, the first eligible pass stores the start time and sets
                    // _currTime to 1. The next eligible pass fires only if the elapsed interval
                    // lies strictly between minInterval and maxInterval. Either way the count
                    // restarts at 0.
                    if (_currTime < time - 1) {
                        if (_currTime == 0) {
                            _firstRecognizeTime = Time.realtimeSinceStartup;
                        }

                        _currTime++;
                    } else {
                        var curInterval = Time.realtimeSinceStartup - _firstRecognizeTime;
                        if (curInterval > minInterval && curInterval < maxInterval) {
                            InvokeCallback();
                        }

                        _currTime = 0;
                    }
                }

                return true;
            }

            return false;
        }

        protected virtual bool IsEligible(int id) {
            return false;
        }
    }

    public class WDragData : WContinuousData {
    }

    public class WDragRecognizer<T> : WContinuousRecognizer<WDragData> {
        /// <summary>
        /// Returns false in every case, including after invoking the callback.
        /// </summary>
        public override bool Recognize() {
            if (base.Recognize()) {
                if (rayFlag) {
                    var input = WInputController.GetInputById(0);
                    if (input != null && input.selection != null) {
                        InvokeCallback();
                    }
                } else {
                    InvokeCallback();
                }
            }

            return false;
        }

        /// <summary>
        /// Builds and initialises a drag recognizer from a callback, touch count and ray
        /// requirement.
        /// </summary>
        public static WDragRecognizer<T> Register(RecognizeCallback cb, int inputCount = 1, bool rayFlag = false) {
            var res = new WDragRecognizer<T>();
            res.Init(cb, inputCount, rayFlag);
            return res;
        }
    }
}
