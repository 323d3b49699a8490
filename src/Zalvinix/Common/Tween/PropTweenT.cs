/*
 * A value going from `from` to `to`, either over a fixed duration or at a speed. The loop type
 * decides what happens at `to`: Once stops there, Back returns to `from` and stops, Loop starts
 * again from `from`, PingPong turns back and forth. Update answers Finished once a Once or Back
 * tween ends, NoUpdate while nothing plays.
 */
namespace Zalvinix.Common.Tween
{
    public abstract class PropTween<T> : PropTween
    {
        public T from { get; private set; }
        public T to { get; private set; }
        public T value { get; private set; }
        private ePropTweenState mState;
        private eLoopType mLoopType;

        private float mDuration;
        private float mSpeed;
        private float mTime;
        private bool mBackward;

        public void SetDuration(T from, T to, float duration, eLoopType loop)
        {
            Set(from, to, loop, ePropTweenState.FixedDuration);
            // A zero duration still needs a step, or the loop types would never leave the first frame.
            mDuration = duration > 0.0001f ? duration : 0.0001f;
        }

        public void SetSpeed(T from, T to, float speed, eLoopType loop)
        {
            Set(from, to, loop, ePropTweenState.SpeedControl);
            mSpeed = speed;
        }

        private void Set(T from, T to, eLoopType loop, ePropTweenState state)
        {
            this.from = from;
            this.to = to;
            this.value = from;
            mLoopType = loop;
            mState = state;
            mTime = 0f;
            mBackward = false;
        }

        public override eUpdateReturn Update(float deltaTime)
        {
            if (mState == ePropTweenState.FixedDuration)
            {
                mTime += deltaTime;
                while (mTime >= mDuration)
                {
                    mTime -= mDuration;
                    if (EndLeg())
                    {
                        return eUpdateReturn.Finished;
                    }
                }
                value = mBackward ? Lerp(to, from, mTime / mDuration) : Lerp(from, to, mTime / mDuration);
                return eUpdateReturn.Update;
            }
            if (mState == ePropTweenState.SpeedControl)
            {
                T val;
                bool arrived = SpeedEvaluate(value, mBackward ? from : to, mSpeed * deltaTime, out val);
                value = val;
                if (arrived && EndLeg())
                {
                    return eUpdateReturn.Finished;
                }
                return eUpdateReturn.Update;
            }
            return eUpdateReturn.NoUpdate;
        }

        /// <summary>
        /// Called when a leg reaches its end; true when the tween is over.
        /// </summary>
        private bool EndLeg()
        {
            switch (mLoopType)
            {
                case eLoopType.Back:
                    if (!mBackward)
                    {
                        mBackward = true;
                        value = to;
                        return false;
                    }
                    break;
                case eLoopType.Loop:
                    value = from;
                    return false;
                case eLoopType.PingPong:
                    mBackward = !mBackward;
                    value = mBackward ? to : from;
                    return false;
            }
            value = mBackward ? from : to;
            mState = ePropTweenState.None;
            return true;
        }

        protected abstract T Lerp(T from, T to, float t);

        /// <summary>
        /// Without a distance between two values, speed control reaches its end at once.
        /// </summary>
        protected virtual float GetDistance(T from, T to)
        {
            return 0f;
        }

        protected virtual bool SpeedEvaluate(T current, T to, float delta, out T val)
        {
            float distance = GetDistance(current, to);
            if (distance <= delta)
            {
                val = to;
                return true;
            }
            val = Lerp(current, to, delta / distance);
            return false;
        }
    }
}
