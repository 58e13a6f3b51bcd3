// Replacement for DOTween: linear float tweens, stepped each frame by a hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease
    {
        Linear
    }

    public static class DOTween
    {
        static TweenRunner runner;

        public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
        {
            if (runner == null)
            {
                runner = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            var tween = new Tweener { getter = getter, setter = setter, endValue = endValue, duration = duration };
            runner.tweens.Add(tween);
            return tween;
        }
    }

    public class Tweener
    {
        internal Func<float> getter;
        internal Action<float> setter;
        internal float endValue, duration;
        float startValue, elapsed;
        bool started, independentUpdate;
        Action onStart, onComplete;

        /// <summary>
        /// The ease is ignored and every tween is linear, unlike DOTween, which applies the chosen
        /// ease.
        /// </summary>
        public Tweener SetEase(Ease ease) => this;

        public Tweener SetUpdate(bool isIndependentUpdate)
        {
            independentUpdate = isIndependentUpdate;
            return this;
        }

        public Tweener OnStart(Action action)
        {
            onStart = action;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        internal bool Step()
        {
            if (!started)
            {
                started = true;
                startValue = getter();
                onStart?.Invoke();
            }
            elapsed += independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime;
            setter(startValue + (endValue - startValue) * Math.Min(1, elapsed / duration));
            if (elapsed < duration)
            {
                return true;
            }
            onComplete?.Invoke();
            return false;
        }
    }

    class TweenRunner : MonoBehaviour
    {
        internal readonly List<Tweener> tweens = new List<Tweener>();

        void Update()
        {
            foreach (var tween in tweens.ToArray())
            {
                if (!tween.Step())
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
