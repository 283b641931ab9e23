// Stand-in for DOTween (DG.Tweening), a Unity plug-in no registry serves: tweens of a Transform's local
// position, moved once a frame by the player loop (PlayerLoop.Tick, Time.deltaTime) along their ease
// after their delay, calling OnComplete at their end and removed then, or when killed or their object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad }

    public abstract class Tween
    {
        static readonly List<Tween> running = new List<Tween>();

        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal float delay;
        readonly float duration;
        float elapsed;
        bool started;
        bool killed;

        protected Tween(float duration)
        {
            this.duration = duration;
            running.Add(this);
            // Idempotent, so the subscription survives a PlayerLoop.Reset that clears Tick.
            PlayerLoop.Tick -= Update;
            PlayerLoop.Tick += Update;
        }

        static void Update()
        {
            foreach (var t in running.ToArray())
                if (!t.killed) t.Step(Time.deltaTime);
        }

        /// <summary>The target (a Unity object, null once destroyed).</summary>
        protected abstract UnityEngine.Object Target { get; }
        /// <summary>Reads the start value when the tween starts.</summary>
        protected abstract void Begin();
        /// <summary>Applies the value at eased progress p (0..1).</summary>
        protected abstract void Apply(float p);

        void Step(float delta)
        {
            if (Target == null) { Stop(); return; }
            if (delay > 0) { delay -= delta; return; }
            if (!started) { started = true; Begin(); }
            elapsed += delta;
            if (elapsed < duration) { Apply(Eased(elapsed / duration)); return; }
            Finish();
        }

        void Finish()
        {
            if (!started) { started = true; Begin(); }
            Apply(1f);
            Stop();
            onComplete?.Invoke();
        }

        void Stop()
        {
            killed = true;
            running.Remove(this);
        }

        float Eased(float t)
        {
            return ease == Ease.OutQuad ? t * (2 - t) : t;
        }

        /// <summary>Stops the tween where it is, or at its end (calling OnComplete) when complete is true.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && Target != null) Finish(); else Stop();
        }
    }

    public abstract class Tweener : Tween
    {
        protected Tweener(float duration) : base(duration) { }
    }

    /// <summary>A Transform's local position tween, on all three axes or on one (axis 0, 1, 2).</summary>
    sealed class LocalMoveTweener : Tweener
    {
        readonly Transform target;
        readonly Vector3 end;
        readonly int axis;
        Vector3 start;

        internal LocalMoveTweener(Transform target, Vector3 end, int axis, float duration) : base(duration)
        {
            this.target = target;
            this.end = end;
            this.axis = axis;
        }

        protected override UnityEngine.Object Target => target;
        protected override void Begin() => start = target.localPosition;

        protected override void Apply(float p)
        {
            var v = target.localPosition;
            var at = start + (end - start) * p;
            if (axis < 0) v = at;
            else if (axis == 0) v.x = at.x;
            else if (axis == 1) v.y = at.y;
            else v.z = at.z;
            target.localPosition = v;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration) =>
            new LocalMoveTweener(target, endValue, -1, duration);
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration) =>
            new LocalMoveTweener(target, new Vector3(endValue, 0, 0), 0, duration);
        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            new LocalMoveTweener(target, new Vector3(0, endValue, 0), 1, duration);
        public static Tweener DOLocalMoveZ(this Transform target, float endValue, float duration) =>
            new LocalMoveTweener(target, new Vector3(0, 0, endValue), 2, duration);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
