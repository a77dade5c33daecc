/*
 * Stand-in for DOTween (DG.Tweening), a Unity tween library that no registry serves; see README.
 * DOAnchorPos and DOScale move the value to its target over the duration, frame by frame, as the
 * engine stand-in's frame loop advances them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static void DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = target.anchoredPosition;
            Tweens.Start(target, duration, t => target.anchoredPosition = new Vector2(from.x + (endValue.x - from.x) * t, from.y + (endValue.y - from.y) * t));
        }

        public static void DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = target.localScale;
            Tweens.Start(target, duration, t => target.localScale = new Vector3(from.x + (endValue.x - from.x) * t, from.y + (endValue.y - from.y) * t, from.z + (endValue.z - from.z) * t));
        }
    }

    internal static class Tweens
    {
        internal class Tween
        {
            internal Transform target;
            internal float duration, elapsed;
            internal Action<float> apply;
        }

        internal static readonly List<Tween> active = new List<Tween>();

        internal static void Start(Transform target, float duration, Action<float> apply)
        {
            active.Add(new Tween { target = target, duration = duration, apply = apply });
        }

        /// <summary>Advances every tween by one frame, linearly, and drops the finished ones.</summary>
        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in active.ToArray())
            {
                tween.elapsed += deltaTime;
                bool done = tween.elapsed >= tween.duration || tween.target == null;
                if (tween.target != null) tween.apply(done ? 1 : tween.elapsed / tween.duration);
                if (done) active.Remove(tween);
            }
        }
    }
}
