// Stand-in for DOTween (DG.Tweening): tweens and callback sequences advanced each frame by a hidden updater, linear ease.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has only Linear; DOTween itself has many eases.
    /// </summary>
    public enum Ease { Linear }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, delay, position;
        internal bool playing = true, backwards, autoKill = true, active = true;

        internal abstract void apply();

        internal void tick(float dt)
        {
            if (!playing) return;
            if (delay > 0)
            {
                delay -= dt;
                if (delay > 0) return;
                dt = -delay;
                delay = 0;
            }
            position = Math.Clamp(position + (backwards ? -dt : dt), 0, duration);
            apply();
            if (backwards ? position <= 0 : position >= duration)
            {
                playing = false;
                if (!backwards && autoKill) this.Kill();
            }
        }
    }

    public class Tweener : Tween
    {
        internal Action<float> setter;
        internal float from, to;
        internal override void apply() => setter(duration > 0 ? from + (to - from) * position / duration : to);
    }

    public class Sequence : Tween
    {
        internal List<TweenCallback> callbacks = new List<TweenCallback>();
        // Callbacks only, so the sequence lasts no time: they fire when it completes forward.
        internal override void apply()
        {
            if (!backwards) foreach (var c in callbacks) c();
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> live = new List<Tween>();
        static Updater updater;

        class Updater : MonoBehaviour
        {
            void Update()
            {
                foreach (var t in live.ToArray()) t.tick(Time.deltaTime);
            }
        }

        static T add<T>(T t) where T : Tween
        {
            if (updater == null)
            {
                live.Clear();
                updater = new GameObject("[DOTween]").AddComponent<Updater>();
            }
            live.Add(t);
            return t;
        }

        internal static void remove(Tween t) => live.Remove(t);

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration) =>
            add(new Tweener { setter = setter, from = startValue, to = endValue, duration = duration });

        public static Sequence Sequence() => add(new Sequence());
    }

    public static class TweenExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        /// <summary>
        /// This stub ignores the ease, so every tween here is linear, whereas DOTween applies the
        /// chosen ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween { t.autoKill = autoKill; return t; }
        public static T Pause<T>(this T t) where T : Tween { t.playing = false; return t; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.callbacks.Add(callback); return s; }
        public static void PlayForward(this Tween t) { t.backwards = false; t.playing = t.active; }
        public static void PlayBackwards(this Tween t) { t.backwards = true; t.playing = t.active; }
        public static bool IsPlaying(this Tween t) => t.playing;
        public static void Kill(this Tween t) { t.active = t.playing = false; DOTween.remove(t); }
    }
}
