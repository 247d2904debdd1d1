// Stand-in for the DOTween tweening library (DG.Tweening): transform moves, eases, sequences and callbacks,
// advanced every frame by a hidden updater object; only the members that the game's scripts use.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public enum Ease { Linear, OutSine, OutBack }

    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal int loops = 1, loopsDone;
        internal bool started, complete, killed, autoKill = true;
        /// <summary>
        /// The default ease here is Linear, while DOTween's default ease is OutQuad unless changed
        /// in its settings.
        /// </summary>
        internal Ease ease = Ease.Linear;
        internal TweenCallback onComplete;

        /// <summary>Takes the start value, when the tween's turn comes.</summary>
        internal abstract void Begin();
        /// <summary>Sets the target at the eased fraction t of the way.</summary>
        internal abstract void Apply(float t);
        internal virtual bool TargetGone { get { return false; } }

        internal static float Eval(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutSine:
                    return (float)Math.Sin(t * Math.PI / 2);
                case Ease.OutBack:
                    const float c1 = 1.70158f;
                    return 1 + (c1 + 1) * (t - 1) * (t - 1) * (t - 1) + c1 * (t - 1) * (t - 1);
                default:
                    return t;
            }
        }

        internal void Advance(float dt)
        {
            if (complete) return;
            if (!started)
            {
                started = true;
                Begin();
            }
            elapsed += dt;
            Apply(duration <= 0 ? 1 : Math.Min(elapsed / duration, 1));
            if (elapsed < duration) return;
            loopsDone++;
            if (loops < 0 || loopsDone < loops)
            {
                elapsed -= duration;
                return;
            }
            complete = true;
            if (onComplete != null) onComplete();
            if (autoKill) killed = true;
        }
    }

    public class Tweener : Tween
    {
        internal Transform target;
        internal Func<Vector3> getter;
        internal Action<Vector3> setter;
        internal Vector3 from, to;
        /// <summary>-1 moves all axes, 0 only x, 1 only y.</summary>
        internal int axis = -1;

        internal override bool TargetGone { get { return !target; } }

        internal override void Begin() { from = getter(); }

        internal override void Apply(float t)
        {
            float e = Eval(ease, t);
            Vector3 v = axis < 0 ? from + (to - from) * e : getter();
            if (axis == 0) v.x = from.x + (to.x - from.x) * e;
            if (axis == 1) v.y = from.y + (to.y - from.y) * e;
            setter(v);
        }
    }

    public sealed class Sequence : Tween
    {
        internal readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal override void Begin() { }

        /// <summary>
        /// Tweens placed in a sequence are only positioned here: their own loops and OnComplete
        /// callbacks are never run, while DOTween fires the callbacks of nested tweens.
        /// </summary>
        internal override void Apply(float t)
        {
            float local = t * duration;
            foreach (KeyValuePair<float, Tween> item in items)
            {
                Tween tween = item.Value;
                if (local < item.Key) break;
                if (!tween.started)
                {
                    tween.started = true;
                    tween.Begin();
                }
                tween.Apply(tween.duration <= 0 ? 1 : Math.Min((local - item.Key) / tween.duration, 1));
            }
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() { return DOTweenComponent.Play(new Sequence()); }
    }

    /// <summary>The hidden updater object that advances every playing tween once a frame.</summary>
    class DOTweenComponent : MonoBehaviour
    {
        static DOTweenComponent instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static T Play<T>(T tween) where T : Tween
        {
            if (instance == null)
            {
                GameObject go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenComponent>();
            }
            if (!instance.tweens.Contains(tween)) instance.tweens.Add(tween);
            return tween;
        }

        internal static void Stop(Tween tween)
        {
            if (instance != null) instance.tweens.Remove(tween);
        }

        void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.killed && !t.TargetGone) t.Advance(Time.deltaTime);
                if (t.killed || t.TargetGone) tweens.Remove(t);
            }
        }
    }

    public static class ShortcutExtensions
    {
        static TweenerCore<Vector3, Vector3, VectorOptions> To(Transform target, bool local, Vector3 endValue, int axis, float duration)
        {
            TweenerCore<Vector3, Vector3, VectorOptions> t = new TweenerCore<Vector3, Vector3, VectorOptions>();
            t.target = target;
            t.getter = () => local ? target.localPosition : target.position;
            t.setter = v =>
            {
                if (local) target.localPosition = v; else target.position = v;
            };
            t.to = endValue;
            t.axis = axis;
            t.duration = duration;
            return DOTweenComponent.Play(t);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration) { return To(target, false, endValue, -1, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration) { return To(target, false, new Vector3(endValue, 0), 0, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration) { return To(target, false, new Vector3(0, endValue), 1, duration); }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration) { return To(target, true, new Vector3(0, endValue), 1, duration); }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            DOTweenComponent.Stop(t);
            s.items.Add(new KeyValuePair<float, Tween>(s.duration, t));
            s.duration += t.duration;
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            s.duration += interval;
            return s;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// The complete argument is ignored, so the tween stops where it is and OnComplete is not
        /// called; in DOTween, Kill(true) first jumps the tween to its end and completes it.
        /// </summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null) return;
            t.killed = true;
            DOTweenComponent.Stop(t);
        }

        public static bool IsPlaying(this Tween t) { return t != null && !t.killed && !t.complete; }

        /// <summary>Rewinds to the start values taken the first time and plays again.</summary>
        public static void Restart(this Tween t, bool includeDelay = true)
        {
            if (t == null || t.killed) return;
            t.elapsed = 0;
            t.loopsDone = 0;
            t.complete = false;
            DOTweenComponent.Play(t);
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>Present so that the namespace the scripts import exists; no path tweens are used.</summary>
    public class Path { }
}
