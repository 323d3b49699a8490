/*
 * The tweens an object plays, set in the inspector: each entry tweens one property of one target
 * (its own object when none is set) from `from` to `to` over its duration, after its delay, with
 * its loop type. Vectors and Euler angles use x, y and z of from and to, alphas use x, colours use
 * all four as r, g, b and a. PlayTween and StopTween answer false when there is no entry at the
 * index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Zalvinix.Common.Tween
{
    /// <summary>
    /// Each entry is played by its index in _tweens, and at most one tweener runs per index at a
    /// time.
    /// </summary>
    public class TweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Unity saves enum fields as their numbers, so reordering these values changes the type of
        /// every saved entry.
        /// </summary>
        public enum eTweenType
        {
            Position,
            Scale,
            Rotation,
            RotationEuler,
            GraphicAlpha,
            GraphicColor,
            CanvasGroupAlpha,
        }

        [Serializable]
        public class TweenData
        {
            public eTweenType type;
            public GameObject target;
            public Vector4 from;
            public Vector4 to;
            public float duration = 1f;
            /// <summary>
            /// This delay is added to the one passed to PlayTween.
            /// </summary>
            public float delay;
            public eLoopType loopType;
        }

        [SerializeField]
        private List<TweenData> _tweens = new List<TweenData>();

        /// <summary>
        /// Maps an index to the Stop of the tweener now playing it. An entry lives only while that
        /// tween plays and is removed when it finishes or is stopped.
        /// </summary>
        private Dictionary<int, Action> mStops = new Dictionary<int, Action>();

        public bool PlayTween(int index, Action onFinished = null)
        {
            return PlayTween(index, 0f, onFinished);
        }

        public bool PlayTween(int index, float delay, Action onFinished)
        {
            if (index < 0 || index >= _tweens.Count)
            {
                return false;
            }
            // The earlier tweener for this index is stopped first. Without this, two tweeners
            // would drive the same property and the first one's Stop would be lost from mStops.
            StopTween(index, false);
            mStops[index] = Run(_tweens[index], false, delay, () =>
            {
                // The entry is removed before onFinished runs, so onFinished may play the same
                // index again without that new entry being removed.
                mStops.Remove(index);
                onFinished?.Invoke();
            });
            return true;
        }

        public bool StopTween(int index, bool reset)
        {
            if (index < 0 || index >= _tweens.Count)
            {
                return false;
            }
            if (mStops.TryGetValue(index, out var stop))
            {
                // The entry is removed before stop() runs, so the map never holds a stopped
                // tweener.
                mStops.Remove(index);
                stop();
            }
            if (reset)
            {
                // Reset takes a fresh tweener, sets the target to `from` and returns that tweener
                // at once. This happens whether or not the index was playing.
                Run(_tweens[index], true, 0f, null);
            }
            return true;
        }

        /// <summary>
        /// Plays the entry through the tweener of its type and returns how to stop it; with
        /// resetOnly it only puts the target back to `from`.
        /// </summary>
        private Action Run(TweenData data, bool resetOnly, float delay, Action onFinished)
        {
            // With no target set, the tween acts on this component's own object.
            GameObject go = data.target != null ? data.target : gameObject;
            Vector3 from = new Vector3(data.from.x, data.from.y, data.from.z);
            Vector3 to = new Vector3(data.to.x, data.to.y, data.to.z);
            switch (data.type)
            {
                case eTweenType.Position:
                    {
                        var tweener = PositionTweener.Get();
                        tweener.Target = go.transform;
                        return Run(tweener, from, to, data, resetOnly, delay, onFinished);
                    }
                case eTweenType.Scale:
                    {
                        var tweener = ScaleTweener.Get();
                        tweener.Target = go.transform;
                        return Run(tweener, from, to, data, resetOnly, delay, onFinished);
                    }
                case eTweenType.Rotation:
                    {
                        var tweener = RotationTweener.Get();
                        tweener.Target = go.transform;
                        // Rotation turns the Euler angles into quaternions before playing, while
                        // RotationEuler hands the three angles on as a Vector3.
                        return Run(tweener, Quaternion.Euler(from), Quaternion.Euler(to), data, resetOnly, delay, onFinished);
                    }
                case eTweenType.RotationEuler:
                    {
                        var tweener = RotationEulerTweener.Get();
                        tweener.Target = go.transform;
                        return Run(tweener, from, to, data, resetOnly, delay, onFinished);
                    }
                case eTweenType.GraphicAlpha:
                    {
                        var tweener = GraphicAlphaTweener.Get();
                        // If the object has no Graphic, GetComponent gives null and that becomes
                        // the tweener's target.
                        tweener.Target = go.GetComponent<Graphic>();
                        return Run(tweener, data.from.x, data.to.x, data, resetOnly, delay, onFinished);
                    }
                case eTweenType.GraphicColor:
                    {
                        var tweener = GraphicColorTweener.Get();
                        tweener.Target = go.GetComponent<Graphic>();
                        Color fromColor = new Color(data.from.x, data.from.y, data.from.z, data.from.w);
                        Color toColor = new Color(data.to.x, data.to.y, data.to.z, data.to.w);
                        return Run(tweener, fromColor, toColor, data, resetOnly, delay, onFinished);
                    }
                // The default case handles CanvasGroupAlpha and any value not listed above.
                default:
                    {
                        var tweener = CanvasGroupAlphaTweener.Get();
                        tweener.Target = go.GetComponent<CanvasGroup>();
                        return Run(tweener, data.from.x, data.to.x, data, resetOnly, delay, onFinished);
                    }
            }
        }

        /// <summary>
        /// TSelf and TTween are only needed to name the tweener's type, so a single helper serves
        /// every tweener.
        /// </summary>
        private static Action Run<TSelf, TValue, TTween>(TweenerBase<TSelf, TValue, TTween> tweener, TValue from, TValue to, TweenData data, bool resetOnly, float delay, Action onFinished)
            where TSelf : TweenerBase<TSelf, TValue, TTween>, new()
            where TTween : PropTween<TValue>, new()
        {
            // The resetOnly path applies `from` and puts the tweener straight back in the pool. It
            // returns null, which StopTween ignores.
            if (resetOnly)
            {
                tweener.Apply(from);
                tweener.Release();
                return null;
            }
            // The waits add up: an entry delay of 0.5 with a PlayTween delay of 0.25 starts the
            // tween at `from` after 0.75 seconds.
            tweener.Play(from, to, data.duration, data.loopType, data.delay + delay, onFinished);
            return tweener.Stop;
        }
    }
}
