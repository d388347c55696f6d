using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Weltavex
{
    /// <summary>
    /// Delayed and repeated callbacks. The manager runs on a component it makes on first use and
    /// keeps across scenes; when that component is gone (the world was torn down) the next
    /// AddTimer starts again with no timers.
    /// </summary>
    public class WTimerManager : MonoBehaviour
    {
        public class Timer
        {
            private float _duration;
            private Action<WSimpleBundle> _callback;
            private Object _owner;
            private bool _realTimeFlag;
            private int _count;
            private WSimpleBundle _bundle;
            private Action<WSimpleBundle> _endCallback;
            private float _fireTime;
            private bool _removed;

            internal Timer(float duration, Action<WSimpleBundle> callback, Object owner, bool realTimeFlag, int count,
                WSimpleBundle bundle, Action<WSimpleBundle> endCallback)
            {
                _duration = duration;
                _callback = callback;
                _owner = owner;
                _realTimeFlag = realTimeFlag;
                _count = count;
                _bundle = bundle;
                _endCallback = endCallback;
                _fireTime = Now + duration;
            }

            private float Now
            {
                get { return _realTimeFlag ? Time.unscaledTime : Time.time; }
            }

            // A destroyed owner compares equal to null; a timer given no owner has none to lose.
            private bool OwnerGone
            {
                get { return !ReferenceEquals(_owner, null) && _owner == null; }
            }

            internal void Remove()
            {
                _removed = true;
            }

            /// <summary>
            /// Fires every call that is due (several in one frame when the duration is shorter
            /// than the frame); false once the timer is done.
            /// </summary>
            internal bool Tick()
            {
                while (!_removed && _count > 0 && !OwnerGone && Now >= _fireTime)
                {
                    _count--;
                    _fireTime += _duration;
                    if (_callback != null)
                    {
                        _callback(_bundle);
                    }
                    if (_count == 0 && _endCallback != null && !_removed)
                    {
                        _endCallback(_bundle);
                    }
                }
                return !_removed && _count > 0 && !OwnerGone;
            }
        }

        private static WTimerManager _Driver;
        private static List<Timer> _Timers = new List<Timer>();
        private static List<Timer> _TempTimers = new List<Timer>();

        /// <summary>
        /// Calls callback with bundle after duration seconds, count times in all, one duration
        /// apart; on scaled time unless realTimeFlag. Stops when owner is destroyed. endCallback
        /// follows the last call.
        /// </summary>
        public static Timer AddTimer(float duration, Action<WSimpleBundle> callback, Object owner, bool realTimeFlag = false,
            int count = 1, WSimpleBundle bundle = null, Action<WSimpleBundle> endCallback = null)
        {
            if (_Driver == null)
            {
                _Timers.Clear();
                GameObject go = new GameObject("WTimerManager");
                DontDestroyOnLoad(go);
                _Driver = go.AddComponent<WTimerManager>();
            }
            Timer timer = new Timer(duration, callback, owner, realTimeFlag, count, bundle, endCallback);
            _Timers.Add(timer);
            return timer;
        }

        /// <summary>
        /// Cancels the timer, if any, and clears the reference.
        /// </summary>
        public static void RemoveTimer(ref Timer timer)
        {
            if (timer != null)
            {
                timer.Remove();
                _Timers.Remove(timer);
                timer = null;
            }
        }

        private void Update()
        {
            if (_Driver != this)
            {
                return;
            }
            // A copy, as callbacks add and remove timers.
            _TempTimers.Clear();
            _TempTimers.AddRange(_Timers);
            for (int i = 0; i < _TempTimers.Count; i++)
            {
                if (!_TempTimers[i].Tick())
                {
                    _Timers.Remove(_TempTimers[i]);
                }
            }
            _TempTimers.Clear();
        }
    }
}
