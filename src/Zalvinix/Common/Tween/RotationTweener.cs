/*
 * Turns a Transform by setting its local rotation to each applied quaternion; while Target is
 * null, each step does nothing.
 */
using UnityEngine;

namespace Zalvinix.Common.Tween
{
    public class RotationTweener : TweenerBase<RotationTweener, Quaternion, QuaternionTween>
    {
        public Transform Target { get; set; }

        protected override void OnApply(Quaternion value)
        {
            if (Target != null)
            {
                Target.localRotation = value;
            }
        }

        protected override void OnClear()
        {
            Target = null;
        }
    }
}
