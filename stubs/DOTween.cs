// Small replacement for DOTween: the tweens the game's scripts start, run frame by frame by EngineLoop.
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum ScrambleMode { None, Numerals }

    public class Tween
    {
        readonly float duration;
        readonly Action<float> apply;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
        }

        /// <summary>
        /// Nothing runs until Play in this stub, unlike DOTween, which plays tweens on creation by
        /// default; progress here is also linear, without DOTween's default OutQuad easing.
        /// </summary>
        public Tween Play()
        {
            EngineLoop.StartCoroutine(Run());
            return this;
        }

        IEnumerator Run()
        {
            for (float start = Time.time; Time.time - start < duration; )
            {
                apply((Time.time - start) / duration);
                yield return null;
            }
            apply(1);
        }
    }

    public static class ShortcutExtensions
    {
        static readonly System.Random random = new System.Random();

        /// <summary>
        /// Reveals endValue from the left; with Numerals the rest shows random digits meanwhile.
        /// </summary>
        public static Tween DOText(this Text target, string endValue, float duration, bool richTextEnabled, ScrambleMode scrambleMode)
        {
            // richTextEnabled is ignored here; DOTween treats rich text tags as markup when it is
            // set.
            return new Tween(duration, t =>
            {
                int shown = (int)(t * endValue.Length);
                var rest = scrambleMode == ScrambleMode.Numerals ? string.Concat(Enumerable.Range(shown, endValue.Length - shown).Select(_ => random.Next(10))) : "";
                target.text = endValue.Substring(0, shown) + rest;
            });
        }

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration)
        {
            var start = target.localScale;
            return new Tween(duration, t => target.localScale = start + (endValue - start) * t);
        }

        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato) => Oscillate(target, punch, duration, vibrato);

        public static Tween DOShakeScale(this Transform target, float duration, float strength, int vibrato) => Oscillate(target, Vector3.one * strength, duration, vibrato);

        /// <summary>
        /// Swings the scale around its start, dying out so that it ends where it started.
        /// </summary>
        static Tween Oscillate(Transform target, Vector3 amplitude, float duration, int vibrato)
        {
            var start = target.localScale;
            return new Tween(duration, t => target.localScale = start + amplitude * (Mathf.Sin(t * vibrato * Mathf.PI) * (1 - t)));
        }
    }
}
