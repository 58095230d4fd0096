// Small working replacement for DOTween (DG.Tweening), which no registry serves here: tweens and
// sequences that move values over the engine loop's frame time, with only the members the game calls.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InExpo, OutExpo }

    public enum LoopType { Restart, Yoyo }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal Ease ease;
        internal int loops = 1;
        internal LoopType loopType;
        internal bool autoKill = true, playing = true, backwards, killed;
        internal float elapsed;

        internal abstract float Duration { get; }

        /// <summary>Puts the tween at a position of one loop, from 0 to Duration.</summary>
        internal abstract void Goto(float position);

        internal virtual void Rewind() { }

        internal void Advance(float dt)
        {
            if (!playing || killed) return;
            var duration = Duration;
            elapsed += backwards ? -dt : dt;
            var total = loops < 0 ? float.MaxValue : duration * loops;
            if (elapsed <= 0 && backwards)
            {
                elapsed = 0;
                playing = false;
            }
            else if (elapsed >= total)
            {
                elapsed = total;
                playing = false;
            }
            if (duration <= 0)
            {
                Goto(0);
            }
            else
            {
                var loop = Math.Min((int)(elapsed / duration), loops < 0 ? int.MaxValue : loops - 1);
                var position = elapsed - loop * duration;
                Goto(loopType == LoopType.Yoyo && loop % 2 == 1 ? duration - position : position);
            }
            if (!playing && !backwards && autoKill) Kill();
        }

        internal float Eased(float t)
        {
            t = Mathf.Clamp01(t);
            switch (ease)
            {
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return t * (2 - t);
                case Ease.InOutQuad: return t < 0.5f ? 2 * t * t : 1 - 2 * (1 - t) * (1 - t);
                case Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case Ease.OutExpo: return t >= 1 ? 1 : 1 - (float)Math.Pow(2, -10 * t);
                default: return t;
            }
        }

        public void Kill()
        {
            killed = true;
            DOTween.Running.Remove(this);
        }
    }

    /// <summary>Moves one value from where it is when the tween starts to its end value.</summary>
    public class Tweener : Tween
    {
        private readonly Func<Action<float>> _startup;
        private readonly float _duration;
        private Action<float> _apply;

        internal Tweener(Func<Action<float>> startup, float duration)
        {
            _startup = startup;
            _duration = duration;
            ease = Ease.OutQuad;
        }

        internal override float Duration => _duration;

        internal override void Goto(float position)
        {
            _apply ??= _startup();
            _apply(Eased(_duration <= 0 ? 1 : position / _duration));
        }

        internal static Tweener Create<T>(Func<T> get, Action<T> set, T end, float duration, Func<T, T, float, T> lerp) =>
            DOTween.Add(new Tweener(() =>
            {
                var start = get();
                return t => set(lerp(start, end, t));
            }, duration));
    }

    public class Sequence : Tween
    {
        private readonly List<(float start, Tween tween)> _tweens = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private float _duration, _lastStart, _position = -1;

        internal Sequence() { ease = Ease.Linear; }

        internal override float Duration => _duration;

        private Sequence Insert(float start, Tween tween)
        {
            DOTween.Running.Remove(tween);
            _tweens.Add((start, tween));
            _lastStart = start;
            _duration = Math.Max(_duration, start + tween.Duration);
            return this;
        }

        public Sequence Append(Tween tween) => Insert(_duration, tween);
        public Sequence Join(Tween tween) => Insert(_lastStart, tween);

        public Sequence AppendInterval(float interval)
        {
            _lastStart = _duration;
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _callbacks.Add((_duration, callback));
            return this;
        }

        internal override void Rewind() => _position = -1;

        internal override void Goto(float position)
        {
            var at = _duration <= 0 ? 0 : _duration * Eased(position / _duration);
            foreach (var (start, tween) in _tweens)
                if (at >= start) tween.Goto(Math.Min(at - start, tween.Duration));
            foreach (var (time, callback) in _callbacks.ToList())
                if (_position < time && time <= at) callback();
            _position = at;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();
        private static Runner _runner;

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(Action<float> setter, float startValue, float endValue, float duration) =>
            Add(new Tweener(() => t => setter(startValue + (endValue - startValue) * t), duration));

        public static void SetTweensCapacity(int tweeners, int sequences) { }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (!_runner)
            {
                Running.Clear();
                _runner = new GameObject("[DOTween]").AddComponent<Runner>();
            }
            Running.Add(tween);
            return tween;
        }

        private class Runner : MonoBehaviour
        {
            private void Update()
            {
                foreach (var tween in Running.ToList()) tween.Advance(Time.deltaTime);
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops;
            t.loopType = loopType;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKill) where T : Tween
        {
            t.autoKill = autoKill;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            t.playing = true;
            return t;
        }

        public static void PlayForward(this Tween t) => Resume(t, false);
        public static void PlayBackwards(this Tween t) => Resume(t, true);

        public static void Restart(this Tween t)
        {
            t.elapsed = 0;
            t.Rewind();
            t.Goto(0);
            Resume(t, false);
        }

        private static void Resume(Tween t, bool backwards)
        {
            if (t.killed) return;
            t.backwards = backwards;
            t.playing = true;
            if (!DOTween.Running.Contains(t)) DOTween.Running.Add(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 end, float duration) =>
            Tweener.Create(() => target.position, v => target.position = v, end, duration, Vector3.Lerp);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion end, float duration) =>
            Tweener.Create(() => target.rotation, v => target.rotation = v, end, duration, Quaternion.Slerp);

        public static Tweener DOFieldOfView(this Camera target, float end, float duration) =>
            Tweener.Create(() => target.fieldOfView, v => target.fieldOfView = v, end, duration, (a, b, t) => a + (b - a) * t);

        public static Tweener DOColor(this Graphic target, Color end, float duration) =>
            Tweener.Create(() => target.color, v => target.color = v, end, duration, Color.Lerp);

        public static Tweener DOFillAmount(this Image target, float end, float duration) =>
            Tweener.Create(() => target.fillAmount, v => target.fillAmount = v, end, duration, (a, b, t) => a + (b - a) * t);
    }
}
