// Stand-in for DOTween (DG.Tweening): tweens that really move values over time, ticked once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo }

    public enum Ease { Linear, OutQuart }

    public class Tween
    {
        static readonly List<Tween> active = new List<Tween>();

        static Tween()
        {
            Engine.BeforeUpdate += () =>
            {
                foreach (var t in active.ToArray())
                {
                    t.Tick(Time.deltaTime);
                }
                active.RemoveAll(t => t.killed);
            };
            Engine.Resetting += () => active.Clear();
        }

        internal readonly Object target;
        readonly float duration;
        readonly Func<Action<float>> setup; // captures the start value when the tween starts, returns the setter
        Action<float> apply;
        float delay, elapsed;
        int loops = 1;
        LoopType loopType;
        /// <summary>
        /// A tween whose ease is not set here runs Linear, unlike DOTween, whose default ease is
        /// OutQuad.
        /// </summary>
        Ease ease;
        TweenCallback onComplete;
        bool killed;

        internal Tween(Object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
            active.Add(this);
        }

        public Tween SetDelay(float delay)
        {
            this.delay = delay;
            return this;
        }

        // loops -1 = forever
        public Tween SetLoops(int loops, LoopType loopType = LoopType.Restart)
        {
            this.loops = loops;
            this.loopType = loopType;
            return this;
        }

        public Tween SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        float Eval(float t)
        {
            return ease == Ease.OutQuart ? 1 - Mathf.Pow(1 - t, 4) : t;
        }

        void Tick(float dt)
        {
            if (killed)
            {
                return;
            }
            if (target == null)
            {
                killed = true;
                return;
            }
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0)
                {
                    return;
                }
                dt = -delay;
                delay = 0;
            }
            if (apply == null)
            {
                apply = setup();
            }
            elapsed += dt;
            int done = duration > 0 ? (int)(elapsed / duration) : int.MaxValue;
            if (duration <= 0 || loops >= 0 && done >= Math.Max(loops, 1))
            {
                Kill(true);
                return;
            }
            float p = elapsed / duration - done;
            apply(Eval(loopType == LoopType.Yoyo && done % 2 == 1 ? 1 - p : p));
        }

        internal void Kill(bool complete)
        {
            if (killed)
            {
                return;
            }
            killed = true;
            if (complete)
            {
                (apply ??= setup())(Eval(loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0 ? 0 : 1));
                onComplete?.Invoke();
            }
        }

        internal static int KillAll(Object target, bool complete)
        {
            int n = 0;
            foreach (var t in active.ToArray())
            {
                if (!t.killed && ReferenceEquals(t.target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }
    }
}
