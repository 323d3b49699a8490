/*
 * Plays one PropTween on a target: each frame, through GameUpdater, it advances the tween and
 * hands the new value to OnApply, and when a Once or Back tween ends it runs the finish callback.
 * Tweeners are pooled per type: Get takes one, and it goes back (after OnClear) when it finishes
 * or is stopped.
 */
using System;
using System.Collections.Generic;
using Zalvinix.Utils;

namespace Zalvinix.Common.Tween
{
    public abstract class TweenerBase<TSelf, TValue, TTween>
        where TSelf : TweenerBase<TSelf, TValue, TTween>, new()
        where TTween : PropTween<TValue>, new()
    {
        private static Stack<TSelf> s_Pool = new Stack<TSelf>();

        private TTween mTween = new TTween();
        private float mDelay;
        private Action mOnFinished;
        private GameUpdater.UpdateDelegate mOnUpdate;

        private bool mPlaying;

        public static TSelf Get()
        {
            return s_Pool.Count > 0 ? s_Pool.Pop() : new TSelf();
        }

        /// <summary>
        /// Starts from `from` after the delay and reaches `to` in duration seconds.
        /// </summary>
        public void Play(TValue from, TValue to, float duration, eLoopType loop, float delay, Action onFinished)
        {
            mTween.SetDuration(from, to, duration, loop);
            mDelay = delay;
            mOnFinished = onFinished;
            if (delay <= 0f)
            {
                OnApply(from);
            }
            if (mOnUpdate == null)
            {
                mOnUpdate = OnUpdate;
            }
            GameUpdater.Add(mOnUpdate);
            mPlaying = true;
        }

        /// <summary>
        /// Sets the target to a value at once, without playing.
        /// </summary>
        public void Apply(TValue value)
        {
            OnApply(value);
        }

        public void Stop()
        {
            if (mPlaying)
            {
                Release();
            }
        }

        /// <summary>
        /// Clears the tweener and puts it back in the pool; it must not be used after this.
        /// </summary>
        public void Release()
        {
            if (mOnUpdate != null)
            {
                GameUpdater.Remove(mOnUpdate);
            }
            mPlaying = false;
            mOnFinished = null;
            OnClear();
            s_Pool.Push((TSelf)this);
        }

        private void OnUpdate(float deltaTime)
        {
            if (mDelay > 0f)
            {
                mDelay -= deltaTime;
                if (mDelay > 0f)
                {
                    return;
                }
                OnApply(mTween.from);
                deltaTime = -mDelay;
            }
            var result = mTween.Update(deltaTime);
            if (result != eUpdateReturn.NoUpdate)
            {
                OnApply(mTween.value);
            }
            if (result == eUpdateReturn.Finished)
            {
                var onFinished = mOnFinished;
                Release();
                onFinished?.Invoke();
            }
        }

        protected abstract void OnApply(TValue value);

        protected abstract void OnClear();
    }
}
