// Stand-in for DOTween's Tween, Tweener and Sequence: a timeline with delay, loops, ease and completion.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    public abstract class Tween
    {
        private const float Epsilon = 0.0001f;

        internal object target;
        internal Sequence owner;
        internal float delay;
        internal float duration;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool independentUpdate;
        internal bool active = true;
        internal bool playing = true;
        internal bool complete;
        internal int createdFrame;
        internal TweenCallback onComplete;
        internal bool rendered;
        internal int loop;
        internal float local;
        private float _position;
        private float _delayElapsed;

        // Elapsed time over all loops, delay excluded; setting it applies the value at that time.
        public float fullPosition
        {
            get { return _position; }
            set
            {
                if (active)
                {
                    _delayElapsed = delay;
                    Goto(value);
                }
            }
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : duration * loops; }
        }

        internal void Update(float dt)
        {
            if (_delayElapsed < delay)
            {
                _delayElapsed += dt;
                if (_delayElapsed < delay)
                {
                    return;
                }
                dt = _delayElapsed - delay;
                _delayElapsed = delay;
            }
            Goto(_position + dt);
        }

        internal void Goto(float pos)
        {
            float full = FullDuration;
            if (pos > full - Epsilon)
            {
                pos = full;
            }
            if (pos < 0)
            {
                pos = 0;
            }
            if (rendered && pos == _position)
            {
                return;
            }
            int prevLoop = loop;
            float prevLocal = local;
            bool first = !rendered;
            if (pos >= full)
            {
                loop = loops - 1;
                local = duration;
            }
            else if (duration <= 0)
            {
                loop = 0;
                local = 0;
            }
            else
            {
                loop = (int)(pos / duration);
                local = pos - loop * duration;
            }
            _position = pos;
            rendered = true;
            Render(first, prevLoop, prevLocal);
            if (pos < full)
            {
                complete = false;
            }
            else if (!complete)
            {
                complete = true;
                if (onComplete != null)
                {
                    onComplete();
                }
            }
        }

        internal abstract void Render(bool first, int prevLoop, float prevLocal);

        internal virtual void DoKill(bool andComplete)
        {
            if (!active)
            {
                return;
            }
            if (andComplete && loops >= 0)
            {
                fullPosition = FullDuration;
            }
            active = false;
        }
    }

    public class Tweener : Tween
    {
        private readonly Action _startup;
        private readonly Action<float> _apply;

        // startup reads the start value when the tween first plays; apply sets the value at an eased progress
        // (0 to 1 in a loop, plus the loops done for Incremental).
        internal Tweener(float duration, Action startup, Action<float> apply)
        {
            this.duration = duration;
            _startup = startup;
            _apply = apply;
        }

        internal override void Render(bool first, int prevLoop, float prevLocal)
        {
            if (first)
            {
                _startup();
            }
            float k = Eases.Evaluate(ease, duration > 0 ? local / duration : 1f);
            if (loopType == LoopType.Incremental)
            {
                k += loop;
            }
            _apply(k);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();
        private readonly List<float> _starts = new List<float>();
        private float _lastStart;

        internal Sequence()
        {
        }

        internal void Insert(float at, Tween t)
        {
            if (t == null || t.owner != null || !t.active)
            {
                return;
            }
            DOTween.Remove(t);
            t.owner = this;
            _children.Add(t);
            _starts.Add(at);
            _lastStart = at;
            duration = Math.Max(duration, at + t.delay + t.FullDuration);
        }

        internal void AddInterval(float interval)
        {
            _lastStart = duration;
            duration += interval;
        }

        internal float LastStart
        {
            get { return _lastStart; }
        }

        internal override void Render(bool first, int prevLoop, float prevLocal)
        {
            if (loop > prevLoop)
            {
                // A new loop: finish the old one, rewind every tween, then play up to now.
                RenderAt(duration, false);
                RenderAt(0, true);
                RenderAt(local, false);
            }
            else
            {
                RenderAt(local, loop < prevLoop || local < prevLocal);
            }
        }

        private void RenderAt(float time, bool backwards)
        {
            for (int n = 0; n < _children.Count; n++)
            {
                int i = backwards ? _children.Count - 1 - n : n;
                Tween t = _children[i];
                float at = time - _starts[i] - t.delay;
                // A tween not reached yet has not read its start value and stays untouched.
                if (t.rendered || at >= -t.delay)
                {
                    t.Goto(at);
                }
            }
        }

        internal override void DoKill(bool andComplete)
        {
            base.DoKill(andComplete);
            foreach (Tween t in _children)
            {
                t.active = false;
            }
        }
    }
}
