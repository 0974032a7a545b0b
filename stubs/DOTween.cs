// Stand-in for DOTween (DG.Tweening), not the real library: tweens are ticked by the engine loop; a tween whose
// target has been destroyed is killed, as DOTween's safe mode does.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { OutQuad, Linear, InOutCirc }

    public delegate void TweenCallback();

    public class Tween
    {
        internal static readonly List<Tween> running = new();
        public TweenCallback onComplete;
        internal UnityEngine.Object target;
        internal Ease ease;
        float duration, elapsed;
        Action<float> apply;

        public void Kill() => running.Remove(this);

        internal static T Run<T>(T tween, UnityEngine.Object target, float duration, Action<float> apply) where T : Tween
        {
            tween.target = target;
            tween.duration = duration;
            tween.apply = apply;
            running.Add(tween);
            return tween;
        }

        internal static void Tick(float deltaTime)
        {
            foreach (var tween in running.ToList())
            {
                if (!running.Contains(tween)) continue;
                if (tween.target is { } target && !target)
                {
                    tween.Kill();
                    continue;
                }
                tween.elapsed += deltaTime;
                var t = tween.duration > 0 ? Mathf.Min(1, tween.elapsed / tween.duration) : 1;
                tween.apply(tween.ease switch
                {
                    Ease.Linear => t,
                    Ease.InOutCirc => t < .5f ? (1 - Mathf.Sqrt(1 - 4 * t * t)) / 2 : (Mathf.Sqrt(1 - (2 * t - 2) * (2 * t - 2)) + 1) / 2,
                    _ => 1 - (1 - t) * (1 - t),
                });
                if (t < 1) continue;
                tween.Kill();
                tween.onComplete?.Invoke();
            }
        }
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        public static TweenerCore<Color, Color, ColorOptions> To(Func<Color> getter, Action<Color> setter, Color endValue, float duration)
        {
            var start = getter();
            return Tween.Run(new TweenerCore<Color, Color, ColorOptions>(), null, duration, t => setter(Color.Lerp(start, endValue, t)));
        }
    }

    public static class ShortcutExtensions
    {
        public static int DOKill(this Component target) =>
            Tween.running.RemoveAll(tween => tween.target == target);

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.position;
            return Tween.Run(new Tweener(), target, duration, t => target.position = Vector3.Lerp(start, endValue, t));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            var start = target.position.y;
            return Tween.Run(new Tweener(), target, duration, t =>
            {
                var position = target.position;
                position.y = Mathf.Lerp(start, endValue, t);
                target.position = position;
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            var start = target.color.a;
            return Tween.Run(new Tweener(), target, duration, t =>
            {
                var color = target.color;
                color.a = Mathf.Lerp(start, endValue, t);
                target.color = color;
            });
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetTarget<T>(this T tween, object target) where T : Tween
        {
            // A target that is not a UnityEngine.Object is stored as null in this stub, so DOKill
            // cannot reach that tween and it is never killed for a destroyed target, unlike
            // DOTween, which keeps any object as the target.
            tween.target = target as UnityEngine.Object;
            return tween;
        }
    }
}

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener { }
}

namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions { }
}
